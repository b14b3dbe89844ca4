/*
 * Checks the export of a system's state over HTTP and the helper that turns minions into
 * per-system feeds and packages, using the minion documents in minions.sample.json. xUnit builds a
 * new instance for each test, so the constructor gives every test a fresh copy of the sample that
 * it may overwrite or delete, and Dispose removes it afterwards. The HTTP tests start their own
 * RunningService, while the last two tests call SystemStateHelpers directly with a new
 * MessageService.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SystemsStateManager.States;
using Xunit;

namespace SystemsStateManager.Tests
{
    public class ExportStateFromSystemTests : IDisposable
    {
        /// <summary>
        /// Reading RunningService.DataDirectory runs RunningService's static constructor first, so
        /// SKYLINE_DATA_DIR already points at this directory before any test body runs.
        /// </summary>
        private static readonly string MinionsFile = Path.Combine(RunningService.DataDirectory, "Data", "SystemsManagement", "minions.json");

        public ExportStateFromSystemTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(MinionsFile));
            // Overwrite is true so that a copy left behind does not make File.Copy throw.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "minions.sample.json"), MinionsFile, true);
        }

        public void Dispose()
        {
            // File.Delete does not throw when the file is already gone, as it is after
            // ExportStateFromSystemErrors deletes it.
            File.Delete(MinionsFile);
        }

        [Fact]
        public async Task ExportStateFromSystem()
        {
            using var service = new RunningService();

            // With inline set, the file is expected as inline content; the second request leaves
            // inline out and should get an attachment, as the Content-Disposition checks below
            // require.
            var inline = await service.Post("ExportStateFromSystem", new { systemID = "windows-pc-1", inline = true });
            var attachment = await service.Post("ExportStateFromSystem", new { systemID = "rt-controller-1" });
            var file = await inline.Content.ReadAsStringAsync();

            Assert.Equal("inline; filename=\"windows-pc-1\"", inline.Content.Headers.ContentDisposition.ToString());
            Assert.Contains("- ni-package-manager: '>=20.5.0'", file);
            Assert.Contains("ni-drivers:", file);
            Assert.Equal("attachment; filename=\"rt-controller-1\"", attachment.Content.Headers.ContentDisposition.ToString());
            Assert.Contains("- gcc: \"9.2\"", await attachment.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ExportStateFromSystemErrors()
        {
            using var service = new RunningService();

            var unknown = await service.Post("ExportStateFromSystem", new { systemID = "nowhere" });
            await RunningService.AssertError(unknown, HttpStatusCode.BadRequest, "SystemsStateManager.SystemNotFound");
            Assert.Equal("nowhere", (string)(await RunningService.Json(unknown))["error"]["args"][0]);
            // An empty systemID is expected to fail as an invalid argument, a different error from
            // the unknown system above.
            await RunningService.AssertError(await service.Post("ExportStateFromSystem", new { systemID = "" }), HttpStatusCode.BadRequest, "SystemsStateManager.InvalidArgument");

            File.Delete(MinionsFile);
            // With the minions file gone, the systems-management stub answers with an error
            // status, which the service must report as a 500 InternalServiceError.
            await RunningService.AssertError(await service.Post("ExportStateFromSystem", new { systemID = "windows-pc-1" }), HttpStatusCode.InternalServerError, "Skyline.InternalServiceError");
        }

        [Fact]
        public void LegacyPackagesAndFixedFeedsAreLeftOutAndCompressedDefaultsToFalse()
        {
            // The result is keyed by system ID; Item1 holds the feeds and Item2 the packages of
            // that system.
            var states = SystemStateHelpers.GetStatesFromMinions(new[] { "windows-pc-1", "rt-controller-1" }, new MessageService());

            var feeds = states["windows-pc-1"].Item1.ToDictionary(feed => feed.Name);
            // The feed names are sorted before comparing because the test does not rely on the
            // order the helper returns them in.
            Assert.Equal(new[] { "ni-drivers", "ni-main" }, feeds.Keys.OrderBy(name => name));
            Assert.True(feeds["ni-main"].Compressed);
            Assert.False(feeds["ni-drivers"].Compressed);
            Assert.False(feeds["ni-drivers"].Enabled);
            Assert.Equal(new[] { "ni-package-manager", "ni-visa" }, states["windows-pc-1"].Item2.Select(package => package.Name));
            Assert.Equal(2, states["rt-controller-1"].Item2.Count());
        }

        [Fact]
        public void MinionWithoutPackagesIsInvalid()
        {
            // Replaces the copied sample with one minion whose feed list is empty and which has no
            // packages field at all.
            File.WriteAllText(MinionsFile, "[{\"id\": \"bare\", \"feeds\": {\"data\": {}}}]");

            Assert.Throws<InvalidOperationException>(() => SystemStateHelpers.GetStatesFromMinions(new[] { "bare" }, new MessageService()));
        }
    }
}
