/*
 * Collects the fields of a multipart request into a map of field name to text, and writes a string
 * back to the client as a UTF-8 body, either as an attachment or inline. The import and replace
 * handlers look up their fields in that map. The export handlers stream their serialized state
 * through the writer and then return null.
 */
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http
{
    internal static class RequestHelpers
    {
        internal static Dictionary<string, string> ExtractArgumentsFromParts(IReadOnlyList<IHttpRequestPart> requestDataParts)
        {
            // Dictionary.Add throws ArgumentException on a repeated field name. A part without a
            // field name is rejected before that, so every key is non-null.
            var arguments = new Dictionary<string, string>();
            foreach (var requestPart in requestDataParts)
            {
                if (requestPart.Metadata.FieldName == null)
                {
                    throw new InvalidArgumentException();
                }

                arguments.Add(requestPart.Metadata.FieldName, requestPart.BufferUtf8Data());
            }

            return arguments;
        }

        internal static void ExportFileContent(IHttpRequest request, string name, bool? inline, string content)
        {
            // Only an explicit true gives an inline response; both null and false give an
            // attachment. Example: inline null and name "s1" produce "attachment;
            // filename=\"s1\"".
            var attachment = inline != true;
            var encodedText = Encoding.UTF8.GetBytes(content);

            var headers = new Dictionary<string, string>
            {
                ["Content-Disposition"] =
                    (attachment ? "attachment" : "inline") + "; filename=\"" + name + "\"",
                ["Content-Length"] = encodedText.Length.ToString(CultureInfo.InvariantCulture)
            };

            // A content type is passed only for attachments. Content-Length is the UTF-8 byte
            // count, so "é" counts as 2. Disposing the BinaryWriter also closes the response
            // stream.
            using (var responseStream =
                 new BinaryWriter(
                     request.StreamResponse(
                         HttpStatusCode.OK,
                         attachment ? "text/x-yaml; charset=UTF-8" : null,
                         headers)))
            {
                responseStream.Write(encodedText);
            }
        }
    }
}
