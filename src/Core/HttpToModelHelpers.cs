namespace NationalInstruments.Skyline.SystemsStateManager.Core
{
    using System.Collections.Generic;
    using ModelTypes = NationalInstruments.Skyline.SystemsStateManager.Model;
    using HttpTypes = NationalInstruments.Skyline.SystemsStateManager.Http;

    /// <summary>
    /// Helper functions for HTTP to model data types conversion.
    /// </summary>
    internal static class HttpToModelHelpers
    {
        /// <summary>
        /// Converts HTTP to model state distribution.
        /// </summary>
        /// <param name="distribution">state distribution</param>
        /// <returns>state distribution</returns>
        internal static DataTypes.StateDistribution HttpToModelStateDistribution(this HttpTypes.StateDistribution distribution)
        {
            // The indexer throws KeyNotFoundException for an HTTP value that is not in the map.
            return DataTypes.HttpToModelStateDistribution[distribution];
        }

        /// <summary>
        /// Converts HTTP to model state architecture.
        /// </summary>
        /// <param name="architecture">state architecture</param>
        /// <returns>state architecture</returns>
        internal static DataTypes.StateArchitecture HttpToModelStateArchitecture(this HttpTypes.StateArchitecture architecture)
        {
            return DataTypes.HttpToModelStateArchitecture[architecture];
        }

        /// <summary>
        /// Converts HTTP to model feeds.
        /// </summary>
        /// <param name="feeds">feeds</param>
        /// <returns>list of feeds</returns>
        internal static List<ModelTypes.Feed> ToModelFeeds(this IEnumerable<HttpTypes.Feed> feeds)
        {
            // A null input gives an empty list. Null items are skipped and the remaining items
            // keep their order.
            var result = new List<ModelTypes.Feed>();
            if (feeds == null)
            {
                return result;
            }

            foreach (var feed in feeds)
            {
                if (feed != null)
                {
                    result.Add(new ModelTypes.Feed(
                            feed.Name,
                            feed.Url,
                            feed.Enabled,
                            feed.Compressed));
                }
            }

            return result;
        }

        /// <summary>
        /// Converts HTTP to model packages.
        /// </summary>
        /// <param name="packages">list of packages</param>
        /// <returns>list of packages</returns>
        internal static List<ModelTypes.Package> ToModelPackages(this IEnumerable<HttpTypes.Package> packages)
        {
            // A null input gives an empty list. Null items are skipped and the remaining items
            // keep their order.
            var result = new List<ModelTypes.Package>();
            if (packages == null)
            {
                return result;
            }

            foreach (var package in packages)
            {
                if (package != null)
                {
                    result.Add(new ModelTypes.Package(
                            package.Name,
                            package.Version));
                }
            }

            return result;
        }
    }
}
