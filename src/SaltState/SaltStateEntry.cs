/*
 * Keeps one salt state as an ordered list of chunks, built from feed and package lists or from
 * YAML text through a shared SaltStateSerializer, and turns it back into text. Each getter gathers
 * items from every chunk of its type, in list order. Each setter replaces all chunks of its type:
 * feeds go to the front and packages right after the last feed chunk, while custom chunks keep
 * their relative places. Package-manager packages get a version prefix before they are converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NationalInstruments.Skyline.DataStore.Providers.Git;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Model;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Converters;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState
{
    public class SaltStateEntry
    {
        /// <summary>
        /// Static, so every entry shares one serializer and its resolver set.
        /// </summary>
        private static ISaltStateSerializer _serializer = new SaltStateSerializer();
        /// <summary>
        /// Serialize writes sections in this list order.
        /// </summary>
        private List<IChunk> _stateChunks = new List<IChunk>();

        private static Converter<Feed> _feedConverter = new FeedConverter();
        private static Converter<Package> _packageConverter = new PackageConverter();

        public SaltStateEntry()
        { }

        public SaltStateEntry(IEnumerable<Feed> feeds, IEnumerable<Package> packages)
        {
            // Null lists or null items throw InvalidArgumentException, leaving a partly built
            // entry unusable.
            SetFeeds(feeds);
            SetPackages(packages);
        }

        public SaltStateEntry(string state)
        {
            Deserialize(state);
        }

        public void Deserialize(string state)
        {
            // Null or empty text gives no chunks without calling the serializer.
            if (string.IsNullOrEmpty(state))
            {
                _stateChunks = new List<IChunk>();
            }
            else
            {
                // Replaces the current chunks rather than merging with them.
                _stateChunks = _serializer.Deserialize(state).ToList();
            }
        }

        public string Serialize()
        {
            // An entry with no chunks serializes to an empty string.
            return _serializer.Serialize(_stateChunks);
        }

        public IEnumerable<Feed> GetFeeds()
        {
            var feeds = new List<Feed>();
            // GetInfo reconverts each section on every call.
            foreach (Chunk<Feed> chunk in _stateChunks.OfType<Chunk<Feed>>())
            {
                feeds.AddRange(chunk.GetInfo());
            }
            return feeds;
        }

        public IEnumerable<Package> GetPackages()
        {
            var packages = new List<Package>();
            foreach (Chunk<Package> chunk in _stateChunks.OfType<Chunk<Package>>())
            {
                packages.AddRange(chunk.GetInfo());
            }
            return packages;
        }

        public void SetFeeds(IEnumerable<Feed> feeds)
        {
            // The whole call is rejected before any chunk is removed.
            if (feeds == null || feeds.Any(feed => feed == null))
            {
                throw new InvalidArgumentException();
            }
            _stateChunks.RemoveAll(chunk => chunk.IsObjectType<Feed>());
            var orderedFeeds = feeds.OrderBy(item => item.Name);
            // Example: [Custom, Feed, Pkg] becomes [Custom, Pkg] after removal, then [new feed
            // chunks, Custom, Pkg].
            _stateChunks.InsertRange(0, _feedConverter.ConvertToChunk(orderedFeeds));
        }

        public void SetPackages(IEnumerable<Package> packages)
        {
            // Name and Version must be non-empty because the ordering and HandleCustomPackages
            // read them.
            if (packages == null || packages.Any(package => package == null || string.IsNullOrEmpty(package.Name) || string.IsNullOrEmpty(package.Version)))
            {
                throw new InvalidArgumentException();
            }
            _stateChunks.RemoveAll(chunk => chunk.IsObjectType<Package>());
            var orderedPackages = packages.OrderBy(item => item.Name);

            // Check existence of a chunk containing only feeds.  If found, set insertion point after it to be able to insert fresh
            // packages chunk later.  If not found, set insertion point to the end of the state chunks.
            int indexToInsertPackages = _stateChunks.Count;
            IChunk chunkContainingOnlyFeeds = _stateChunks.FindLast(item => item.IsObjectType<Feed>());
            if (chunkContainingOnlyFeeds != null)
            {
                // Example: with [Feed, Custom], LastIndexOf gives 0, so packages go to index 1;
                // with only [Custom], the count 1 is used, which is the end.
                indexToInsertPackages = _stateChunks.LastIndexOf(chunkContainingOnlyFeeds) + 1;
            }
            // Changes the callers' Package objects in place. orderedPackages is a deferred
            // OrderBy, so ConvertToChunk enumerates it again and sees the changed versions; the
            // order by name is unaffected.
            HandleCustomPackages(orderedPackages);
            _stateChunks.InsertRange(indexToInsertPackages, _packageConverter.ConvertToChunk(orderedPackages));
        }

        public bool IsCustomState()
        {
            // True when any section could not be read as feeds or packages.
            return _stateChunks.OfType<CustomChunk>().Any();
        }

        private void HandleCustomPackages(IEnumerable<Package> packages)
        {
            // In order to be able to upgrade the Package Manager from the 17.5 Rollback image, a package with >= format needs to be put in the state.
            foreach (Package package in packages)
            {
                // Both checks are ordinal. A version that already has the prefix is left alone, so
                // repeated calls add the prefix only once.
                if (package.Name.StartsWith(StateConstants.PackageManagerName, StringComparison.Ordinal) && !package.Version.StartsWith(StateConstants.PackageManagerVersionPrefix, StringComparison.Ordinal))
                {
                    package.Version = StateConstants.PackageManagerVersionPrefix + package.Version;
                }
            }
        }
    }
}
