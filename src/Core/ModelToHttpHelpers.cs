namespace NationalInstruments.Skyline.SystemsStateManager.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using Http = NationalInstruments.Skyline.SystemsStateManager.Http;
    using Model = NationalInstruments.Skyline.SystemsStateManager.Model;

    /// <summary>
    /// Helper functions for model to HTTP data types conversion.
    /// </summary>
    internal static class ModelToHttpHelpers
    {
        /// <summary>
        /// Converts model to HTTP state distribution.
        /// </summary>
        /// <param name="distribution">state distribution</param>
        /// <returns>state distribution</returns>
        internal static Http.StateDistribution ModelToHttpStateDistribution(DataTypes.StateDistribution distribution)
        {
            // Reverse lookup by value. The map is one to one, so each model value has a single
            // key. If a value is absent, FirstOrDefault returns a default pair, and the result is
            // the HTTP enum's default value rather than an exception.
            return DataTypes.HttpToModelStateDistribution.FirstOrDefault(x => x.Value == distribution).Key;
        }

        /// <summary>
        /// Converts model to HTTP state architecture.
        /// </summary>
        /// <param name="architecture">state architecture</param>
        /// <returns>state architecture</returns>
        internal static Http.StateArchitecture ModelToHttpStateArchitecture(DataTypes.StateArchitecture architecture)
        {
            return DataTypes.HttpToModelStateArchitecture.FirstOrDefault(x => x.Value == architecture).Key;
        }

        /// <summary>
        /// Converts model to HTTP history
        /// </summary>
        /// <param name="stateHistory">state history</param>
        /// <returns>state history</returns>
        internal static Http.StateHistoryResponse ToHttpHistory(Model.SystemStateHistory stateHistory)
        {
            // Versions follow the order of Entries. TotalCount is copied from the history and is
            // not computed from the entries listed.
            var history = new Http.StateHistoryResponse();

            history.Versions = new List<Http.StateVersion>();
            foreach (var historyEntry in stateHistory.Entries)
            {
                history.Versions.Add(new Http.StateVersion()
                {
                    Description = historyEntry.ChangeDescription,
                    Version = historyEntry.Version
                });
            }

            history.TotalCount = stateHistory.TotalCount;
            return history;
        }

        /// <summary>
        /// Converts model to HTTP state description
        /// </summary>
        /// <param name="states">states</param>
        /// <param name="totalStateCount">total state count</param>
        /// <returns>state description list</returns>
        internal static Http.StateDescriptionListResponse ToHttpStateDescriptionList(this IEnumerable<Model.SystemStateEntry> states, int totalStateCount)
        {
            // totalStateCount is taken from the caller and can differ from the number of states
            // passed in.
            var stateMetadata = new List<Http.StateMetadata>();
            foreach (var state in states)
            {
                var metadata = new Http.StateMetadata();
                metadata.Architecture = ModelToHttpStateArchitecture(state.Architecture);
                metadata.Distribution = ModelToHttpStateDistribution(state.Distribution);
                metadata.Description = state.Description;
                metadata.Id = state.Id;
                metadata.Name = state.Name;
                metadata.FileName = state.FileName;
                metadata.CreatedTimestamp = state.CreatedTimestamp;
                metadata.LastUpdatedTimestamp = state.LastUpdatedTimestamp;
                stateMetadata.Add(metadata);
            }

            return new Http.StateDescriptionListResponse()
            {
                States = stateMetadata,
                TotalCount = totalStateCount
            };
        }

        /// <summary>
        /// Converts model to HTTP feeds
        /// </summary>
        /// <param name="feeds">feeds</param>
        /// <returns>list of feeds</returns>
        internal static List<Http.Feed> ToHttpFeeds(IEnumerable<Model.Feed> feeds)
        {
            // Feeds are copied in order, and the model Uri is mapped to Url. Unlike ToModelFeeds,
            // the list and its items are used without null filtering.
            var result = new List<Http.Feed>();

            foreach (var feed in feeds)
            {
                var httpFeed = new Http.Feed()
                {
                    Name = feed.Name,
                    Url = feed.Uri,
                    Enabled = feed.Enabled,
                    Compressed = feed.Compressed,
                };
                result.Add(httpFeed);
            }

            return result;
        }

        /// <summary>
        /// Converts model to HTTP packages.
        /// </summary>
        /// <param name="packages">packages</param>
        /// <returns>list of packages</returns>
        internal static List<Http.Package> ToHttpPackages(IEnumerable<Model.Package> packages)
        {
            var result = new List<Http.Package>();

            foreach (var package in packages)
            {
                var httpPackage = new Http.Package()
                {
                    Name = package.Name,
                    Version = package.Version
                };

                result.Add(httpPackage);
            }

            return result;
        }

        /// <summary>
        /// Converts model to HTTP state, returning the StateResponse.
        /// </summary>
        /// <param name="state">system state</param>
        /// <param name="id">id of the state</param>
        /// <returns>state response</returns>
        internal static Http.StateResponse ToHttpState(this Model.SystemState state, string id)
        {
            // Id comes from the parameter, not from the metadata. Both enum values use the reverse
            // lookups above.
            return new Http.StateResponse
            {
                Id = id,
                Name = state.Metadata.Name,
                FileName = state.Metadata.FileName,
                Description = state.Metadata.Description,
                Distribution = ModelToHttpStateDistribution(state.Metadata.Distribution),
                Architecture = ModelToHttpStateArchitecture(state.Metadata.Architecture),
                CreatedTimestamp = state.Metadata.CreatedTimestamp,
                LastUpdatedTimestamp = state.Metadata.LastUpdatedTimestamp,
                ContainsExtraOperations = state.ContainsExtraOperations,
                Packages = ToHttpPackages(state.Packages),
                Feeds = ToHttpFeeds(state.Feeds)
            };
        }
    }
}
