namespace NationalInstruments.Skyline.SystemsStateManager.States
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Text;
    using NationalInstruments.Skyline.MessageBus.Interfaces;
    using NationalInstruments.Skyline.SkylineUtilities.SystemsManagement;
    using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;
    using NationalInstruments.Skyline.SystemsStateManager.Errors;
    using NationalInstruments.Skyline.SystemsStateManager.Model;
    using NationalInstruments.Skyline.SystemsStateManager.SaltState;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using NationalInstruments.SystemsManagement.SystemsManagementMessages;
    using NationalInstruments.Skyline.MessageBus;

    /// <summary>
    /// System state helpers to be used in SystemsStateManager owner functions.
    /// </summary>
    public static class SystemStateHelpers
    {
        /// <summary>
        /// Packages whose wininsttype value equals legacy are left out of the result when minion
        /// packages are read.
        /// </summary>
        private const string LegacyKey = "wininsttype";
        private const string LegacyValue = "legacy";

        /// <summary>
        /// Shared request that asks salt to refresh its gitfs file server. It is built once because
        /// its function and arguments never change.
        /// </summary>
        private static readonly SaltRunnerRequest UpdateRequest = new SaltRunnerRequest
                                                                  {
                                                                      Function = "fileserver.update",
                                                                      Arguments = new string[] { "gitfs" }
                                                                  };

        /// <summary>
        /// Gets states from minions.
        /// </summary>
        /// <param name="minionIds">minion identifiers.</param>
        /// <param name="service">message bus service.</param>
        /// <exception cref="InvalidOperationException">got input that is not acceptable.</exception>
        /// <returns>The list of states.</returns>
        public static Dictionary<string, Tuple<IEnumerable<Feed>, IEnumerable<Package>>> GetStatesFromMinions(IEnumerable<string> minionIds, MessageService service)
        {
            // Set minionIds as a query string to get all packages and feeds in all minions with a single query
            var minionIdsQuery = string.Join(", ", minionIds.Select(id => JsonConvert.SerializeObject(id)));
            // The query filters on ids in the given list and projects only id, feeds and packages,
            // without _id. Each id is JSON-serialized so quotes inside an id are escaped. For
            // example, ids a and b become "a", "b" inside $in.
            var queryMinionIdsStringBuilder = new StringBuilder();
            queryMinionIdsStringBuilder.Append("{\"filter\":{\"id\": {\"$in\": [");
            queryMinionIdsStringBuilder.Append(minionIdsQuery);
            queryMinionIdsStringBuilder.Append("]}},");
            queryMinionIdsStringBuilder.Append("\"projection\": {\"_id\": false, \"id\": true, \"feeds\": true, \"packages\": true}}");

            // Then, Query Salt gRPC API
            var getMinionsRequest = new SystemsManagementGetMinionsByQueryRequest(Encoding.UTF8.GetBytes(queryMinionIdsStringBuilder.ToString()));
            // Waits up to 5000 ms. A null response, an error flag or a non-OK status all throw the
            // same exception, which carries no message.
            var minionsResponse = service.PublishSynchronousMessage(getMinionsRequest, 5000)?.ToSystemsManagementGetMinionsByQueryResponse();
            if (minionsResponse == null || minionsResponse.HasError || minionsResponse.StatusCode != (int)SystemsManagementMessagesStatusCodes.OK)
            {
                throw new InvalidOperationException();
            }

            // Keyed by minion id. Dictionary.Add throws ArgumentException if the same id appears
            // twice in the response.
            var minionIdAndInformation = new Dictionary<string, Tuple<IEnumerable<Feed>, IEnumerable<Package>>>();
            try
            {
                var minionsAsJson = Encoding.UTF8.GetString(minionsResponse.Body);
                var minions = JsonConvert.DeserializeObject<GetMinionsResponse>(minionsAsJson).Result;
                foreach (var minion in minions)
                {
                    // Deserialize each object into a JObject
                    var minionAsJObject = JObject.Parse(minion.ToString());

                    // Get the id property from the JObject
                    var minionId = (JValue)minionAsJObject["id"];

                    // Get the packages section in minion.
                    var packagesSection = minionAsJObject["packages"]["data"];

                    // Find the packages in the packages section
                    var packages = new List<Package>();
                    // Each child of packages.data is a property named after the package, with the
                    // version under its value. A missing packages or data section throws
                    // NullReferenceException, which is rethrown below as
                    // InvalidOperationException.
                    foreach (var package in packagesSection)
                    {
                        var propertyValue = (JProperty)package;

                        // Determine if there is a package with legacy key and don't add it
                        if (propertyValue.Value[LegacyKey]?.ToString() == LegacyValue)
                        {
                            continue;
                        }

                        // Add package with the version
                        packages.Add(new Package(propertyValue.Name, propertyValue.Value["version"].ToString()));
                    }

                    // Get the section that has all feed information for the minion.
                    var feedSection = minionAsJObject["feeds"]["data"];

                    var feeds = new List<Feed>();
                    foreach (var feed in feedSection)
                    {
                        var propertyValue = (JProperty)feed;

                        // Only the first element of each feed's array is read. uri, enabled and
                        // name must be present, while compressed defaults to false.
                        var uri = propertyValue.Value[0]["uri"].ToString();
                        var enabled = propertyValue.Value[0]["enabled"].ToObject<bool>();
                        var isCompressed = propertyValue.Value[0]["compressed"]?.ToObject<bool>() ?? false;
                        var name = propertyValue.Value[0]["name"].ToString();

                        // Don't add feed if that feed should not be shown or not valid. 
                        if (propertyValue.Value[0]["configurable"]?.ToObject<bool>() ?? true)
                        {
                            // A feed with no configurable flag is kept. Only an explicit false
                            // leaves it out.
                            feeds.Add(new Feed(name, uri, enabled, isCompressed));
                        }
                    }

                    minionIdAndInformation.Add(
                        minionId.ToString(),
                        new Tuple<IEnumerable<Feed>, IEnumerable<Package>>(feeds, packages));
                }
            }
            catch (NullReferenceException)
            {
                // Missing sections, missing keys and bad JSON all surface as
                // InvalidOperationException, and no partial result is returned.
                throw new InvalidOperationException();
            }
            catch (KeyNotFoundException)
            {
                throw new InvalidOperationException();
            }
            catch (JsonException)
            {
                throw new InvalidOperationException();
            }

            return minionIdAndInformation;
        }

        /// <summary>
        /// Runs a salt fileserver.update command for gitfs.
        /// </summary>
        /// <param name="saltRunner">The salt runner that sends commands to salt.</param>
        /// <param name="traceLogger">The trace logger.</param>
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "We want to handle any error the same")]
        internal static void UpdateGitFileServer(ISaltRunner saltRunner, ITraceLogger traceLogger)
        {
            // Failures here are only logged, and this method does not throw for a null, non-OK or
            // unparsable response. A null response logs an empty status.
            var runnerResponse = saltRunner.Run(UpdateRequest);
            if (runnerResponse == null || runnerResponse.StatusCode != (int)SaltRunnerResponseStatusCodes.Ok)
            {
                traceLogger.Error("Salt fileserver.update runner response is {0}", runnerResponse?.StatusCode);
            }
            else
            {
                // Stays false when deserialization fails, so unparsable output logs both the
                // deserialization error and the unexpected-output error.
                var success = false;
                try
                {
                    success = JsonConvert.DeserializeObject<bool>(runnerResponse.Result.SerializedOutputData);
                }
                catch (JsonException)
                {
                    traceLogger.Error($"Salt fileserver.update runner output cannot be deserialized Output:{runnerResponse.Result.SerializedOutputData}.");
                }

                if (!success)
                {
                    traceLogger.Error($"Salt fileserver.update runner output is different than expected. Expected:{true} , Actual:{runnerResponse.Result.SerializedOutputData}.");
                }
            }
        }

        /// <summary>
        /// Creates a file name from the state name.
        /// </summary>
        /// <param name="name">The state name.</param>
        /// <returns>File name for the state.</returns>
        public static string CreateFileNameFromName(string name)
        {
            // Null or empty names are returned unchanged, without the extension.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // Replace the illegal characters for filename with _ to create a SaltState id
            var fileNamePart = ReplaceFileNameInvalidCharacters(name);
            // For example, "my.state" becomes "my_state.sls".
            return fileNamePart + StateConstants.SaltStateFileExtension;
        }

        /// <summary>
        /// Replaces filename invalid characters with "_" 
        /// </summary>
        /// <param name="name">The filename</param>
        /// <returns>filename with no invalid characters</returns>
        public static string ReplaceFileNameInvalidCharacters(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // Replace the illegal characters for filename with _ 
            var fileNameBuilder = new StringBuilder();
            // Each rejected character is replaced one for one, so the length is kept. For example,
            // "a/b.c" becomes "a_b_c". Dots are in the salt-unsupported set, so no dot is left in
            // the result.
            foreach (var character in name)
            {
                if (StateConstants.SaltStateFileNameUnsupportedCharacters.Contains(character) ||
                    Path.GetInvalidFileNameChars().Contains(character))
                {
                    fileNameBuilder.Append('_');
                    continue;
                }

                fileNameBuilder.Append(character);
            }

            return fileNameBuilder.ToString();
        }

        /// <summary>
        /// Checks validity of the distribution and architecture combination
        /// </summary>
        /// <param name="distribution">distribution of the state</param>
        /// <param name="architecture">architecture of the state</param>
        internal static void CheckDistributionArchitectureCombinationValidity(
            StateDistribution distribution,
            StateArchitecture architecture)
        {
            // Rejected combinations are either Linux RT distribution on X86 and Windows on Arm.
            // All other pairs pass.
            if ((distribution == StateDistribution.NiLinuxRt && architecture == StateArchitecture.X86) ||
                    (distribution == StateDistribution.NiLinuxRtNextGen && architecture == StateArchitecture.X86) ||
                    (distribution == StateDistribution.Windows && architecture == StateArchitecture.Arm))
            {
                throw new InvalidDistributionArchitectureCombinationException(distribution.ToString(), architecture.ToString());
            }
        }
    }
}
