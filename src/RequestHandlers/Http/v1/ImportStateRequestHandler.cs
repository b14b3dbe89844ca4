/*
 * Creates a new state from a multipart form upload. The form fields are collected into a map, and
 * the distribution and architecture strings are matched to enum members through their EnumMember
 * values. The name, optional description and file go to the facade's import, and the new ID is
 * read back through GetState to build the response. Missing fields and unmatched enum strings are
 * reported as InvalidArgumentException.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.Serialization;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Core;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Http;
using NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http;
using NationalInstruments.Skyline.SystemsStateManager.SaltState;
using NationalInstruments.Skyline.SystemsStateManager.States;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
    internal static class ImportStateRequestHandler
    {
        internal static StateResponse Handle(IHttpRequest request, ISystemsStateManagerFacade facade)
        {
            // The named fields read below come only from multipart form data, so any other body
            // type is rejected before parsing.
            if (request.RequestDataType != RequestDataType.FormData)
            {
                throw new InvalidArgumentException();
            }

            var argumentsMap = RequestHelpers.ExtractArgumentsFromParts(request.RequestDataParts);
            try
            {
                // A missing field throws KeyNotFoundException. An unmatched or ambiguous enum
                // string throws InvalidOperationException from Single. Both are caught below.
                var distribution =
                    HttpToModelHelpers.HttpToModelStateDistribution(
                        GetEnumWhereAttributeIs<StateDistribution>(argumentsMap[StateConstants.MultiformDataDistributionKey]));
                var architecture =
                    HttpToModelHelpers.HttpToModelStateArchitecture(
                        GetEnumWhereAttributeIs<StateArchitecture>(argumentsMap[StateConstants.MultiformDataArchitectureKey]));
                // Description is optional and stays null when absent; name and file are required.
                argumentsMap.TryGetValue(StateConstants.MultiformDataDescriptionKey, out var description);

                var name = argumentsMap[StateConstants.MultiformDataNameKey];
                var file = argumentsMap[StateConstants.MultiformDataFileKey];
                string id = facade.ImportState(name, description, distribution, architecture, file);
                // The response comes from reading the state back by its new ID, not from the
                // submitted fields.
                return ModelToHttpHelpers.ToHttpState(facade.GetState(id, null), id);
            }
            catch (KeyNotFoundException)
            {
                throw new InvalidArgumentException();
            }
            catch (ArgumentException)
            {
                throw new InvalidArgumentException();
            }
            catch (InvalidOperationException)
            {
                throw new InvalidArgumentException();
            }
        }

        /// <summary>
        /// Finds the member whose EnumMember attribute Value equals the string, then returns the
        /// enum value with that member's name. Example: if member Foo carries EnumMember(Value =
        /// "foo"), then "foo" yields T.Foo, while "Foo" throws because only attribute values are
        /// compared. Single throws InvalidOperationException when no member or more than one member
        /// matches.
        /// </summary>
        private static T GetEnumWhereAttributeIs<T>(string value)
        {
            MemberInfo enumMember = typeof(T).GetMembers().ToList().Single(member =>
                    member.GetCustomAttributes(typeof(EnumMemberAttribute), false)
                        .OfType<EnumMemberAttribute>().ToList().Any(attribute => attribute.Value == value));
            // The member name is mapped back to a value by comparing ToString output, which for a
            // named enum value is its member name.
            return typeof(T).GetEnumValues()
                .OfType<T>()
                .Single(enumValue => enumValue.ToString() == enumMember.Name);
        }
    }
}
