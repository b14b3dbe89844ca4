/*
 * Converts feeds to and from chunks. A chunk is a key mapped to one map entry whose key is
 * FeedFunctionName and whose value is a list of one-entry metadata maps. Reading checks that
 * function key and passes each metadata pair to AssignValueToProperty on a new Feed. Writing
 * builds the same shape with the feed's name as the chunk key. Both directions require a non-empty
 * Name and Uri.
 */
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Model;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Converters
{
    /// <summary>
    /// Converter for Feed objects.
    /// </summary>
#pragma warning disable
    public class FeedConverter : Converter<Feed>
#pragma warning restore
    {
        /// <inheritdoc />
        public override IEnumerable<Feed> ConvertFromChunk(Chunk<Feed> chunk)
        {
            var entry = chunk.GetObject();
            // The entry's value must be a map of exactly one pair, or Single throws. That pair's
            // key must be FeedFunctionName. Example shape: name -> { FeedFunctionName: [ {k1: v1},
            // {k2: v2} ] }.
            var decomposition = Utilities.GetSpecificType<Dictionary<object, object>>(entry.Value)
                .Single();
            if (Utilities.GetSpecificType<string>(decomposition.Key) != StateConstants.FeedFunctionName)
            {
                throw new UnsupportedStateException();
            }

            var feed = new Feed();
            var metadataItems = Utilities.GetSpecificType<List<object>>(decomposition.Value);
            foreach (var metadata in metadataItems)
            {
                // Only the first pair of each metadata map is read; any further pairs in that map
                // are ignored.
                var item = Utilities.GetSpecificType<Dictionary<object, object>>(metadata)
                    .FirstOrDefault();
                Utilities.AssignValueToProperty(feed, item.Key.ToString(), item.Value);
            }

            // This check runs after every item has been applied, so the order of the metadata
            // entries does not matter.
            if (string.IsNullOrEmpty(feed.Name) || string.IsNullOrEmpty(feed.Uri))
            {
                throw new UnsupportedStateException();
            }

            // Each chunk yields exactly one feed.
            return new List<Feed> { feed };
        }

        /// <inheritdoc />
        public override IEnumerable<Chunk<Feed>> ConvertToChunk(IEnumerable<Feed> objects)
        {
            if (objects == null)
            {
                // Null input gives no chunks. Otherwise each feed becomes its own chunk, keyed by
                // its name.
                return Enumerable.Empty<FeedChunk>();
            }

            var chunks = new List<FeedChunk>();
            foreach (var feed in objects)
            {
                if (string.IsNullOrEmpty(feed.Name) || string.IsNullOrEmpty(feed.Uri))
                {
                    throw new InvalidArgumentException();
                }

                var metadataList = new List<object>();
                // Each metadata item becomes its own one-entry map, the list-of-maps shape that
                // ConvertFromChunk reads back.
                foreach (var keyvaluepair in Utilities.GetObjectMetadataItemsAndPropertyValues(feed))
                {
                    metadataList.Add(new Dictionary<object, object>
                    {
                        { keyvaluepair.Key, keyvaluepair.Value },
                    });
                }

                var decomposition = new Dictionary<object, object>();
                decomposition.Add(StateConstants.FeedFunctionName, metadataList);

                chunks.Add(new FeedChunk(new KeyValuePair<object, object>(feed.Name, decomposition)));
            }

            return chunks;
        }
    }
}
