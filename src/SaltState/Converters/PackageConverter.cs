/*
 * Converts packages to and from a single chunk that holds all of them. A fixed default key maps to
 * the package function; its one metadata map holds the packages list, which is a list of one-entry
 * maps from package name to version. Reading checks every level of that nesting and rejects a
 * package with an empty name. Writing builds the same nesting into one chunk, or returns none for
 * empty input.
 */
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Model;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Converters
{
    /// <summary>
    /// Converter for Package objects.
    /// </summary>
#pragma warning disable
    public class PackageConverter : Converter<Package>
#pragma warning restore
    {
        /// <inheritdoc />
        public override IEnumerable<Package> ConvertFromChunk(Chunk<Package> chunk)
        {
            var obj = chunk.GetObject();
            // The chunk value must be a map of exactly one pair whose key is PackageFunctionName.
            // The metadata list must hold exactly one map, and that map exactly one key.
            var decomposition = Utilities.GetSpecificType<Dictionary<object, object>>(obj.Value)
                .Single();
            if (Utilities.GetSpecificType<string>(decomposition.Key) != StateConstants.PackageFunctionName)
            {
                throw new UnsupportedStateException();
            }

            var packages = new List<Package>();
            var metadataItems = Utilities.GetSpecificType<List<object>>(decomposition.Value);
            var metadata = Utilities.GetSpecificType<Dictionary<object, object>>(metadataItems.Single());
            Utilities.AssertSize(metadata, 1);
            // Indexing throws KeyNotFoundException if that single key is anything other than
            // PackagesListName.
            var firstAttribute = metadata[StateConstants.PackagesListName];
            foreach (var item in Utilities.GetSpecificType<List<object>>(firstAttribute))
            {
                // Each list item must be a one-entry map of name to version. Example: [ {pkgA:
                // v1}, {pkgB: v2} ] yields two packages in that order.
                var package = Utilities.GetSpecificType<Dictionary<object, object>>(item);
                Utilities.AssertSize(package, 1);
                var metadataKeyValuePair = package.Single();
                var packageFromState = new Package(Utilities.GetSpecificType<string>(metadataKeyValuePair.Key), Utilities.GetSpecificType<string>(metadataKeyValuePair.Value));
                if (string.IsNullOrEmpty(packageFromState.Name))
                {
                    throw new UnsupportedStateException();
                }

                packages.Add(packageFromState);
            }

            return packages;
        }

        /// <inheritdoc />
        public override IEnumerable<Chunk<Package>> ConvertToChunk(IEnumerable<Package> objects)
        {
            // Unlike the feed converter, an empty sequence also yields no chunk, so an empty
            // package list produces nothing to write.
            if (objects == null || !objects.Any())
            {
                return Enumerable.Empty<PackageChunk>();
            }

            var packageList = new List<object>();
            foreach (var package in objects)
            {
                if (string.IsNullOrEmpty(package.Name))
                {
                    throw new InvalidArgumentException();
                }

                // Only the name is validated; Version is written as given. Packages keep their
                // input order.
                packageList.Add(
                    new Dictionary<object, object>
                    {
                        { package.Name, package.Version },
                    });
            }

            var metadataList = new List<object>()
            {
                new Dictionary<object, object>
                {
                    { StateConstants.PackagesListName, packageList },
                }
            };

            var decomposition = new Dictionary<object, object>();
            decomposition.Add(StateConstants.PackageFunctionName, metadataList);

            // Every package goes into one chunk under the default state ID name, so reading it
            // back returns the whole list from that single chunk.
            return new List<PackageChunk>() { new PackageChunk(new KeyValuePair<object, object>(StateConstants.PackagesStateIdDefaultName, decomposition)) };
        }
    }
}
