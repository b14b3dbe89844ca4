/*
 * Unit tests for SaltStateEntry, which writes feeds and packages as Salt state YAML and parses
 * such YAML back, and for the SystemStateHelpers file-name and distribution/architecture checks.
 * The round-trip tests build an entry, serialize it and construct a new entry from that text, so
 * writing and reading are checked together. Sections that parse as YAML but do not map to feeds or
 * packages are kept as they are and mark the entry as custom.
 */
using System;
using System.Globalization;
using System.Linq;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Model;
using NationalInstruments.Skyline.SystemsStateManager.SaltState;
using NationalInstruments.Skyline.SystemsStateManager.States;
using Xunit;
using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;

namespace SystemsStateManager.Tests
{
    public class SaltStateTests
    {
        [Fact]
        public void FeedsAndPackagesRoundTripWithFeedsFirstAndPackageManagerAtLeast()
        {
            // Feeds are passed out of name order and the package manager comes after vim, so the
            // asserts below can show how serialization reorders both lists.
            var entry = new SaltStateEntry(
                new[] { new Feed("zeta", "http://feeds/zeta", false, true), new Feed("alpha", "http://feeds/alpha", true, false) },
                new[] { new Package("vim", "8.0"), new Package("ni-package-manager", "20.1") });

            var yaml = entry.Serialize();
            var read = new SaltStateEntry(yaml);

            // Ordinal IndexOf keeps the position checks independent of culture; alpha's key must
            // come first even though zeta was passed first.
            Assert.True(yaml.IndexOf("alpha:", StringComparison.Ordinal) < yaml.IndexOf("zeta:", StringComparison.Ordinal));
            // All feed sections are written before the pkg.installed section.
            Assert.True(yaml.IndexOf("zeta:", StringComparison.Ordinal) < yaml.IndexOf("pkg.installed", StringComparison.Ordinal));
            Assert.Equal(new[] { "alpha", "zeta" }, read.GetFeeds().Select(feed => feed.Name));
            // After the round trip, Compressed is false for alpha and true for zeta, matching each
            // feed's fourth constructor argument.
            Assert.Equal(new[] { false, true }, read.GetFeeds().Select(feed => feed.Compressed));
            // ni-package-manager was given as 20.1 but reads back as >=20.1 and ahead of vim, so
            // serialization turns it into a minimum version and lists it first.
            Assert.Equal(new[] { ">=20.1", "8.0" }, read.GetPackages().Select(package => package.Version));
            Assert.False(read.IsCustomState());
        }

        [Fact]
        public void UnreadableSectionSurvivesAsCustomChunk()
        {
            // The input has a cmd.run section, a web section that mixes pkg.installed with
            // service.running, and a plain pkgrepo.managed feed; only the feed maps cleanly to the
            // model.
            var entry = new SaltStateEntry("restart:\n  cmd.run:\n  - name: reboot\nweb:\n  pkg.installed:\n  - name: nginx\n  service.running:\n  - name: nginx\nmyfeed:\n  pkgrepo.managed:\n  - name: myfeed\n  - uri: http://feeds/my\n");

            // Replacing the packages must leave the sections the model cannot represent in place.
            entry.SetPackages(new[] { new Package("vim", "8.0") });
            var read = new SaltStateEntry(entry.Serialize());

            Assert.True(read.IsCustomState());
            Assert.Contains("cmd.run", entry.Serialize());
            // The cmd.run chunk is kept, and the web section is written once, not again under a
            // renamed key such as web_1.
            Assert.DoesNotContain("web_1", entry.Serialize());
            Assert.Equal("myfeed", read.GetFeeds().Single().Name);
            // nginx sits in the mixed web section, so it does not count as a package; only the vim
            // set above is returned.
            Assert.Equal("vim", read.GetPackages().Single().Name);
        }

        [Fact]
        public void StringsThatReadAsOtherTypesAreQuotedAndReadBackAsStrings()
        {
            // The versions are a yes/no-style word, numbers, a date and text with a colon, each of
            // which YAML could read as something other than a string; they become packages p0 to
            // p4.
            var packages = new[] { "yes", "1.0", "12", "2020-01-01", "a:b" }.Select((version, index) => new Package("p" + index, version)).ToList();
            var entry = new SaltStateEntry(new Feed[0], packages);

            var yaml = entry.Serialize();
            var read = new SaltStateEntry(yaml);

            Assert.Contains("\"yes\"", yaml);
            Assert.Contains("\"a:b\"", yaml);
            Assert.False(read.IsCustomState());
            // Every version reads back as the exact text it started as, and quoting them does not
            // make the entry custom.
            Assert.Equal(packages.Select(package => package.Version), read.GetPackages().Select(package => package.Version));
        }

        [Theory]
        [InlineData("0o9")]
        [InlineData("0o")]
        public void PlainOctalLookalikeStaysAString(string version)
        {
            // 0o9 has the octal prefix but a digit that is not octal, and 0o has no digits at all,
            // so neither is a number and the version must stay the literal text.
            var read = new SaltStateEntry("packages:\n  pkg.installed:\n  - pkgs:\n    - vim: " + version + "\n");

            Assert.False(read.IsCustomState());
            Assert.Equal(version, read.GetPackages().Single().Version);
        }

        [Fact]
        public void DecimalKeepsItsValueUnderACommaDecimalCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, which would turn 1.5 into 1,5 if the
            // number were formatted with the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Contains("mode: 1.5", new SaltStateEntry("misc:\n  file.managed:\n  - mode: 1.5\n").Serialize());
            }
            finally
            {
                // The previous culture is restored in finally, so later tests in the same thread
                // do not run under de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BadYamlIsInvalidYamlFormat()
        {
            // An unclosed flow sequence surfaces as the state-specific exception, not as a raw
            // parser error.
            Assert.Throws<StateInvalidYamlFormatException>(() => new SaltStateEntry("feeds: [unclosed\n"));
        }

        [Theory]
        [InlineData("my.state", "my_state.sls")]
        [InlineData("a/b(c)", "a_b_c_.sls")]
        [InlineData("", "")]
        [InlineData(null, null)]
        public void FileNameIsMadeFromName(string name, string fileName)
        {
            // Each dot, slash and parenthesis becomes an underscore before .sls is appended; an
            // empty name gives an empty result and null gives null.
            Assert.Equal(fileName, SystemStateHelpers.CreateFileNameFromName(name));
        }

        [Theory]
        [InlineData(StateDistribution.NiLinuxRt, StateArchitecture.X86)]
        [InlineData(StateDistribution.NiLinuxRtNextGen, StateArchitecture.X86)]
        [InlineData(StateDistribution.Windows, StateArchitecture.Arm)]
        public void DistributionArchitecturePairIsRejected(StateDistribution distribution, StateArchitecture architecture)
        {
            var exception = Assert.Throws<InvalidDistributionArchitectureCombinationException>(
                () => SystemStateHelpers.CheckDistributionArchitectureCombinationValidity(distribution, architecture));
            // The exception carries the enum member's ToString text as its Distribution value.
            Assert.Equal(distribution.ToString(), exception.Distribution);
        }
    }
}
