/*
 * End-to-end tests of each state operation on a RunningService host: create, import, get after a
 * restart, version lookup, paging, update, content replacement, revert, export, delete, version
 * info, file-server refresh and shutdown. States are usually created with the Vim package list and
 * later replaced with GccFile, so the package name shows which version of a state is being read.
 * History lists versions newest first, so versions[0] read right after creation is the creation
 * version.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus;
using Xunit;

namespace SystemsStateManager.Tests
{
    public class StateJobsTests
    {
        /// <summary>
        /// Package list passed to CreateState: vim at version 8.0.
        /// </summary>
        private static readonly object Vim = new[] { new { name = "vim", version = "8.0" } };
        /// <summary>
        /// State YAML with one pkg.installed list that holds gcc at the quoted string version 9;
        /// ReplaceContent uses it as a second version that is easy to tell apart from Vim.
        /// </summary>
        private const string GccFile = "packages:\n  pkg.installed:\n  - pkgs:\n    - gcc: \"9\"\n";

        [Fact]
        public async Task CreateState()
        {
            using var service = new RunningService();

            // The dot in base.image checks file-name conversion, and ni-package-manager checks the
            // minimum-version rewrite.
            var response = await service.Post("CreateState", new
            {
                name = "base.image",
                distribution = "NI_LINUXRT",
                architecture = "ARM",
                feeds = new[] { new { name = "ni", url = "https://feeds.example/ni" } },
                packages = new[] { new { name = "ni-package-manager", version = "20.5" } }
            });
            var state = await RunningService.Json(response);

            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            // The dot becomes an underscore and .sls is appended.
            Assert.Equal("base_image.sls", (string)state["fileName"]);
            // The package manager's 20.5 comes back as >=20.5.
            Assert.Equal(">=20.5", (string)state["packages"][0]["version"]);
            Assert.Equal("https://feeds.example/ni", (string)state["feeds"][0]["url"]);
        }

        [Fact]
        public async Task ImportState()
        {
            using var service = new RunningService();

            // The uploaded file has the gcc section, a cmd.run reboot, a key with no value, and a
            // second pkg.installed section with vim at 1.2.3.
            var response = await service.PostForm("ImportState", new Dictionary<string, string>
            {
                ["name"] = "imported",
                ["description"] = "from a file",
                ["distribution"] = "NI_LINUXRT_NXG",
                ["architecture"] = "X64"
            }, GccFile + "reboot:\n  cmd.run:\n  - name: reboot\nempty:\nextra:\n  pkg.installed:\n  - pkgs:\n    - vim: 1.2.3\n");
            var state = await RunningService.Json(response);

            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            Assert.Equal("NI_LINUXRT_NXG", (string)state["distribution"]);
            // Packages from both pkg.installed sections are collected in file order, gcc first,
            // then vim.
            Assert.Equal("gcc", (string)state["packages"][0]["name"]);
            // The unquoted 1.2.3 is kept as string text.
            Assert.Equal("1.2.3", (string)state["packages"][1]["version"]);
            // The cmd.run section and the empty key do not map to feeds or packages, so the state
            // reports extra operations.
            Assert.True((bool)state["containsExtraOperations"]);
        }

        [Fact]
        public async Task GetStateAfterRestart()
        {
            using var service = new RunningService();
            var id = await service.CreateState("kept", Vim);

            // After a restart the state must still be readable by the same id.
            service.Restart();
            var state = await RunningService.Json(await service.Get("GetState?id=" + id));

            Assert.Equal("kept", (string)state["name"]);
            Assert.Equal("vim", (string)state["packages"][0]["name"]);
        }

        [Fact]
        public async Task GetStateVersion()
        {
            using var service = new RunningService();
            var id = await service.CreateState("versioned", Vim);
            var first = (string)(await RunningService.Json(await service.Get("GetStateHistory?id=" + id)))["versions"][0]["version"];
            // Replacing the content adds a second version with gcc.
            await service.PostForm("ReplaceContent", new Dictionary<string, string> { ["id"] = id }, GccFile);

            // The creation version still holds vim after the replacement.
            var state = await RunningService.Json(await service.Get($"GetStateVersion?id={id}&version={first}"));

            Assert.Equal("vim", (string)state["packages"][0]["name"]);
        }

        [Fact]
        public async Task GetStatesPagesWithTotal()
        {
            using var service = new RunningService();
            foreach (var name in new[] { "one", "two", "three" })
            {
                await service.CreateState(name);
            }

            // Skipping one and taking one returns the second state created, while totalCount still
            // counts all three.
            var page = await RunningService.Json(await service.Get("GetStates?skip=1&take=1"));

            Assert.Equal(3, (int)page["totalCount"]);
            Assert.Equal("two", (string)page["states"].Single()["name"]);
        }

        [Fact]
        public async Task GetStateHistoryPagesNewestFirst()
        {
            using var service = new RunningService();
            var id = await service.CreateState("history", Vim);
            await service.PostForm("ReplaceContent", new Dictionary<string, string> { ["id"] = id, ["changeDescription"] = "gcc" }, GccFile);

            // Of the two versions, skip=1 leaves only the older one, the creation entry.
            var history = await RunningService.Json(await service.Get($"GetStateHistory?id={id}&skip=1&take=5"));

            Assert.Equal(2, (int)history["totalCount"]);
            Assert.Equal("State history.sls was created", (string)history["versions"].Single()["description"]);
        }

        [Fact]
        public async Task UpdateState()
        {
            using var service = new RunningService();
            var id = await service.CreateState("updated", Vim);

            // The update changes the description and the packages; its changeDescription becomes
            // the description of the newest history entry.
            var response = await service.Post("UpdateState?id=" + id, new { description = "new", packages = new[] { new { name = "gcc", version = "9" } }, changeDescription = "gcc" });
            var state = await RunningService.Json(response);
            var history = await RunningService.Json(await service.Get("GetStateHistory?id=" + id));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("new", (string)state["description"]);
            Assert.Equal("gcc", (string)state["packages"].Single()["name"]);
            Assert.Equal("gcc", (string)history["versions"][0]["description"]);
        }

        [Fact]
        public async Task ReplaceContent()
        {
            using var service = new RunningService();
            var id = await service.CreateState("replaced", Vim);

            var response = await service.PostForm("ReplaceContent", new Dictionary<string, string> { ["id"] = id, ["changeDescription"] = "gcc" }, GccFile);
            var state = await RunningService.Json(response);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("gcc", (string)state["packages"].Single()["name"]);
        }

        [Fact]
        public async Task RevertStateToVersion()
        {
            using var service = new RunningService();
            var id = await service.CreateState("reverted", Vim);
            var first = (string)(await RunningService.Json(await service.Get("GetStateHistory?id=" + id)))["versions"][0]["version"];
            await service.PostForm("ReplaceContent", new Dictionary<string, string> { ["id"] = id }, GccFile);

            // Revert answers NoContent, and the state's current packages go back to vim.
            var response = await service.Post("RevertStateToVersion", new { id, version = first });
            var state = await RunningService.Json(await service.Get("GetState?id=" + id));
            var history = await RunningService.Json(await service.Get("GetStateHistory?id=" + id));

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            Assert.Equal("vim", (string)state["packages"].Single()["name"]);
            // The new newest version reuses the reverted version's description with a [Rollback]
            // prefix.
            Assert.Equal("[Rollback] State reverted.sls was created", (string)history["versions"][0]["description"]);
        }

        [Fact]
        public async Task ExportStateInlineAndAsAttachment()
        {
            using var service = new RunningService();
            var id = await service.CreateState("exported", Vim);

            // The inline flag changes the Content-Disposition type from attachment to inline; both
            // responses name the file after the state.
            var inline = await service.Post("ExportState", new { inline = true, state = new { stateID = id } });
            var attachment = await service.Post("ExportState", new { state = new { stateID = id } });

            Assert.Equal("inline; filename=\"exported.sls\"", inline.Content.Headers.ContentDisposition.ToString());
            // The version 8.0 is written quoted so it reads back as a string, not a number.
            Assert.Contains("- vim: \"8.0\"", await inline.Content.ReadAsStringAsync());
            Assert.Equal("attachment", attachment.Content.Headers.ContentDisposition.DispositionType);
            Assert.Equal("text/x-yaml", attachment.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public async Task DeleteState()
        {
            using var service = new RunningService();
            var id = await service.CreateState("deleted");

            // DeleteState uses the HTTP DELETE method, unlike the batch DeleteStates, which is a
            // POST.
            var response = await service.Client.DeleteAsync("DeleteState?id=" + id);

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            await RunningService.AssertError(await service.Get("GetState?id=" + id), HttpStatusCode.NotFound, "SystemsStateManager.StateRouteNotFound");
            // Deleting the same id a second time answers NotFound, not success.
            await RunningService.AssertError(await service.Client.DeleteAsync("DeleteState?id=" + id), HttpStatusCode.NotFound, "SystemsStateManager.StateRouteNotFound");
        }

        [Fact]
        public async Task DeleteStates()
        {
            using var service = new RunningService();
            var ids = new[] { await service.CreateState("first"), await service.CreateState("second") };
            var kept = await service.CreateState("kept");

            // Only the two listed ids are deleted; kept is the one state left.
            var response = await service.Post("DeleteStates", ids);
            var states = await RunningService.Json(await service.Get("GetStates"));

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            Assert.Equal(kept, (string)states["states"].Single()["id"]);
        }

        [Fact]
        public async Task VersionInfoOffersOperationsByPrivilege()
        {
            using var service = new RunningService();

            // With read and write privileges, the version info object is keyed by API version and
            // offers deleteStates.
            var writer = await RunningService.Json(await service.Get("HandleGetVersionInfo", "nisystemsstate.Read,nisystemsstate.Write"));
            // With only the read privilege, getStates is offered but createOrUpdateStates is not.
            var reader = await RunningService.Json(await service.Get("RootEndpointWithVersion?version=v1", "nisystemsstate.Read"));
            // Only v1 exists, so v2 answers NotFound.
            var unknownVersion = await service.Get("RootEndpointWithVersion?version=v2", "nisystemsstate.Read");

            Assert.True((bool)writer["v1"]["operations"]["deleteStates"]["available"]);
            Assert.True((bool)reader["operations"]["getStates"]["available"]);
            Assert.False((bool)reader["operations"]["createOrUpdateStates"]["available"]);
            Assert.Equal(HttpStatusCode.NotFound, unknownVersion.StatusCode);
        }

        [Fact]
        public async Task FileServerIsRefreshedAfterEachChangeOnly()
        {
            // The variable is set for this test only and cleared in finally, so other tests do not
            // run with it.
            System.Environment.SetEnvironmentVariable("SKYLINE_TRACE", "1");
            try
            {
                using var service = new RunningService();
                var id = await service.CreateState("refreshed");
                await service.Post("CreateState", new { name = "refreshed", distribution = "NI_LINUXRT", architecture = "ARM" });
                await service.Get("GetState?id=" + id);
                await service.Post("UpdateState?id=" + id, new { description = "changed" });

                // Only the successful create and update refresh the file server; the duplicate
                // create and the read do not, so exactly 2 refresh lines are logged.
                Assert.Equal(2, service.Log.Split('\n').Count(line => line.Contains("salt-run fileserver.update gitfs")));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("SKYLINE_TRACE", null);
            }
        }

        [Fact]
        public async Task ShutdownEventStopsServing()
        {
            using var service = new RunningService();
            Assert.Equal(HttpStatusCode.OK, (await service.Get("GetStates")).StatusCode);

            // Setting the shutdown event stops the service; SpinUntil waits up to 5000 ms for the
            // Stopped state before the asserts check it.
            service.ShutdownEvent.Set();
            SpinWait.SpinUntil(() => service.Service.CurrentState == ServiceState.Stopped, 5000);

            Assert.Equal(ServiceState.Stopped, service.Service.CurrentState);
            // Once the service has stopped, requests fail at the connection level.
            await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => service.Get("GetStates"));
        }
    }
}
