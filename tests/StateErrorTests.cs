/*
 * Tests of the error answers of the state service over HTTP, driven through the Get, Post and
 * PostForm helpers of a RunningService host. Each test starts its own service, creates the states
 * it needs, and checks status code and error name with RunningService.AssertError. Many tests then
 * read GetStates to confirm that a rejected request created or removed nothing. The last tests
 * cover a configuration without the service's section, and how a rename interacts with history,
 * revert and export.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus;
using Xunit;

namespace SystemsStateManager.Tests
{
    public class StateErrorTests
    {
        /// <summary>
        /// Form fields for ImportState. ARM with NI_LINUXRT is the pair the other tests accept, so
        /// only the name changes unless a caller passes X86.
        /// </summary>
        private static Dictionary<string, string> ImportFields(string name, string architecture = "ARM") => new Dictionary<string, string>
        {
            ["name"] = name,
            ["distribution"] = "NI_LINUXRT",
            ["architecture"] = architecture
        };

        [Fact]
        public async Task UnknownStateAnswersNotFoundOrConflict()
        {
            using var service = new RunningService();
            var id = await service.CreateState("known");
            // Lookups by id answer NotFound with this name, while ReplaceContent and
            // RevertStateToVersion below answer Conflict with StateNotFound.
            const string NotFound = "SystemsStateManager.StateRouteNotFound";

            // No state is ever created with this all-zero id, so every read, update or export that
            // uses it must fail with the same route error.
            await RunningService.AssertError(await service.Get("GetState?id=000000000000000000000000"), HttpStatusCode.NotFound, NotFound);
            await RunningService.AssertError(await service.Get("GetStateHistory?id=000000000000000000000000"), HttpStatusCode.NotFound, NotFound);
            // Here the state exists and only the version is unknown, yet the answer is the same
            // NotFound route error.
            await RunningService.AssertError(await service.Get($"GetStateVersion?id={id}&version=0123456789012345678901234567890123456789"), HttpStatusCode.NotFound, NotFound);
            await RunningService.AssertError(await service.Post("UpdateState?id=000000000000000000000000", new { description = "x" }), HttpStatusCode.NotFound, NotFound);
            await RunningService.AssertError(await service.Post("ExportState", new { state = new { stateID = "000000000000000000000000" } }), HttpStatusCode.NotFound, NotFound);
            // The empty string is the uploaded file's content; the unknown id is what causes the
            // Conflict.
            await RunningService.AssertError(await service.PostForm("ReplaceContent", new Dictionary<string, string> { ["id"] = "000000000000000000000000" }, ""), HttpStatusCode.Conflict, "SystemsStateManager.StateNotFound");
            // A revert of an existing state to a version it does not have also answers
            // StateNotFound.
            await RunningService.AssertError(await service.Post("RevertStateToVersion", new { id, version = "0123456789012345678901234567890123456789" }), HttpStatusCode.Conflict, "SystemsStateManager.StateNotFound");
        }

        [Fact]
        public async Task DuplicateNameAnswersConflict()
        {
            using var service = new RunningService();
            await service.CreateState("taken");
            var other = await service.CreateState("other");
            const string Duplicate = "SystemsStateManager.StateFileNameAlreadyExists";

            // Creating a second state named taken collides with the file name taken.sls.
            var create = await service.Post("CreateState", new { name = "taken", distribution = "NI_LINUXRT", architecture = "ARM" });
            await RunningService.AssertError(create, HttpStatusCode.Conflict, Duplicate);
            // The first error argument is the file name derived from the name, taken.sls, not the
            // raw name.
            Assert.Equal("taken.sls", (string)(await RunningService.Json(create))["error"]["args"][0]);
            await RunningService.AssertError(await service.PostForm("ImportState", ImportFields("taken"), ""), HttpStatusCode.Conflict, Duplicate);
            // Renaming a different state to taken collides in the same way.
            await RunningService.AssertError(await service.Post("UpdateState?id=" + other, new { name = "taken" }), HttpStatusCode.Conflict, Duplicate);
            // Only the two states created at the start exist, so none of the rejected requests
            // created or renamed anything.
            Assert.Equal(2, (int)(await RunningService.Json(await service.Get("GetStates")))["totalCount"]);
        }

        [Fact]
        public async Task LinuxRtOnX86AnswersBadRequest()
        {
            using var service = new RunningService();
            var id = await service.CreateState("arm");
            const string Invalid = "SystemsStateManager.InvalidDistributionAndArchitecture";

            // NI_LINUXRT with X86 is rejected by create and import alike.
            await RunningService.AssertError(await service.Post("CreateState", new { name = "x86", distribution = "NI_LINUXRT", architecture = "X86" }), HttpStatusCode.BadRequest, Invalid);
            await RunningService.AssertError(await service.PostForm("ImportState", ImportFields("x86", "X86"), ""), HttpStatusCode.BadRequest, Invalid);
            // An update that sets only the architecture is checked too.
            await RunningService.AssertError(await service.Post("UpdateState?id=" + id, new { architecture = "X86" }), HttpStatusCode.BadRequest, Invalid);
        }

        [Fact]
        public async Task InvalidStateFileAnswersBadRequest()
        {
            using var service = new RunningService();
            var id = await service.CreateState("valid");
            const string Invalid = "SystemsStateManager.InvalidStateFile";

            // a: [b is an unclosed flow sequence, so the upload cannot be parsed, whether it
            // arrives through import or through replace.
            await RunningService.AssertError(await service.PostForm("ImportState", ImportFields("broken"), "a: [b\n"), HttpStatusCode.BadRequest, Invalid);
            await RunningService.AssertError(await service.PostForm("ReplaceContent", new Dictionary<string, string> { ["id"] = id }, "a: [b\n"), HttpStatusCode.BadRequest, Invalid);
            // The failed import left no state behind; only valid remains.
            Assert.Equal(1, (int)(await RunningService.Json(await service.Get("GetStates")))["totalCount"]);
        }

        [Fact]
        public async Task MissingArgumentsAnswerInvalidArgument()
        {
            using var service = new RunningService();
            const string Invalid = "SystemsStateManager.InvalidArgument";

            // An empty name is rejected even though distribution and architecture are valid.
            await RunningService.AssertError(await service.Post("CreateState", new { name = "", distribution = "NI_LINUXRT", architecture = "ARM" }), HttpStatusCode.BadRequest, Invalid);
            // ImportState sent as a JSON body rather than as a form is rejected.
            await RunningService.AssertError(await service.Post("ImportState", new { name = "json" }), HttpStatusCode.BadRequest, Invalid);
            // An empty file body is accepted elsewhere in these tests, so what is missing here are
            // the distribution and architecture fields.
            await RunningService.AssertError(await service.PostForm("ImportState", new Dictionary<string, string> { ["name"] = "nofile" }, ""), HttpStatusCode.BadRequest, Invalid);
            // UpdateState without an id in the query string is rejected.
            await RunningService.AssertError(await service.Post("UpdateState", new { description = "no id" }), HttpStatusCode.BadRequest, Invalid);
            // An empty id inside the DeleteStates list is rejected.
            await RunningService.AssertError(await service.Post("DeleteStates", new[] { "" }), HttpStatusCode.BadRequest, Invalid);
        }

        [Fact]
        public async Task DeleteStatesReportsEachUnknownId()
        {
            using var service = new RunningService();
            var id = await service.CreateState("deleted");

            // One id that exists and one that does not: the request still answers 200, and the
            // known state is deleted.
            var response = await service.Post("DeleteStates", new[] { id, "000000000000000000000000" });
            var error = (await RunningService.Json(response))["error"];

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Skyline.OneOrMoreErrorsOccurred", (string)error["name"]);
            // Only the unknown id produces an inner error, and that error names the id and the
            // resource type.
            var inner = error["innerErrors"].Single();
            Assert.Equal("SystemsStateManager.StateDeleteFailed", (string)inner["name"]);
            Assert.Equal("000000000000000000000000", (string)inner["resourceId"]);
            Assert.Equal("SystemState", (string)inner["resourceType"]);
            // The known state was deleted even though the other id failed.
            Assert.Equal(0, (int)(await RunningService.Json(await service.Get("GetStates")))["totalCount"]);
        }

        [Fact]
        public async Task ConfigurationWithoutSectionServesNothing()
        {
            // The configuration has no section for this service, so startup logs a hint, leaves
            // the service Faulted and opens no endpoint; requests then fail at the connection
            // level instead of getting an HTTP error.
            using var service = new RunningService("{ \"Other\": {} }");

            Assert.Contains("Please check SystemsStateManager.json", service.Log);
            Assert.Equal(ServiceState.Faulted, service.Service.CurrentState);
            await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => service.Get("GetStates"));
        }

        [Fact]
        public async Task RenameKeepsHistoryAndRevertRestoresOldFileName()
        {
            using var service = new RunningService();
            var id = await service.CreateState("before", new[] { new { name = "vim", version = "8.0" } });
            // Right after creation the history holds one version, the creation, so versions[0] is
            // that version.
            var created = (string)(await RunningService.Json(await service.Get("GetStateHistory?id=" + id)))["versions"][0]["version"];

            // One update both renames the state and empties its package list.
            var renamed = await RunningService.Json(await service.Post("UpdateState?id=" + id, new { name = "after", packages = new object[0], changeDescription = "emptied" }));
            var history = await RunningService.Json(await service.Get("GetStateHistory?id=" + id));
            var old = await RunningService.Json(await service.Get($"GetStateVersion?id={id}&version={created}"));

            Assert.Equal("after.sls", (string)renamed["fileName"]);
            // History is newest first, and the change is recorded as two versions: the given
            // change description, then a rename entry, then the creation entry.
            Assert.Equal(new[] { "emptied", "State before.sls renamed to after.sls", "State before.sls was created" }, history["versions"].Select(version => (string)version["description"]));
            // The old version still reports its own file name and package list.
            Assert.Equal("before.sls", (string)old["fileName"]);
            Assert.Equal("vim", (string)old["packages"].Single()["name"]);

            // Reverting to the creation version restores both the file name and the packages.
            await service.Post("RevertStateToVersion", new { id, version = created });
            var reverted = await RunningService.Json(await service.Get("GetState?id=" + id));
            var export = await service.Post("ExportState", new { state = new { stateID = id } });

            Assert.Equal("before.sls", (string)reverted["fileName"]);
            Assert.Equal("vim", (string)reverted["packages"].Single()["name"]);
            // The header's file name may arrive quoted, so the quotes are trimmed before
            // comparing.
            Assert.Equal("before.sls", export.Content.Headers.ContentDisposition.FileName.Trim('"'));
        }
    }
}
