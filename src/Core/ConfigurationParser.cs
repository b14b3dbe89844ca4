namespace NationalInstruments.Skyline.SystemsStateManager.Core
{
    using System.IO;
    using NationalInstruments.Skyline.DataStore.Core;
    using NationalInstruments.Skyline.DataStore.Providers.Mongo;
    using NationalInstruments.Skyline.MessageBus;
    using NationalInstruments.Skyline.Shared.Service;

    /// <summary>
    /// Determines connection settings from service settings.
    /// </summary>
    public static class ConfigurationParser
    {
        /// <summary>
        /// The configuration section name for SystemsStateManager.
        /// </summary>
        public static readonly string StatesSection = "SystemsStateManager";

        // The configuration constants are Pascal Case to match the constants of the Mongo data provider.
        private static readonly string MongoStatesCollectionName = "Mongo.StatesCollection";
        /// <summary>
        /// Settings key for the repository path. Without it, GitDefaultDirectoryPath is used.
        /// </summary>
        private static readonly string GitDirectoryName = "Git.RepoPath";
        private static readonly string DefaultMongoHost = "localhost";
        /// <summary>
        /// Each connection value falls back to its own default independently, so a partial
        /// configuration mixes configured values and defaults.
        /// </summary>
        private static readonly int DefaultMongoPort = 27018;
        private static readonly string DefaultMongoUser = "nisystemsstate";
        private static readonly string DefaultMongoPassword = string.Empty;
        private static readonly string DefaultMongoDatabase = "nisystemsstate";
        private static readonly string DefaultMongoStatesCollectionName = "states";
        private static readonly string GitFolderName = "States";
        /// <summary>
        /// Default repository location under the application data directory. Only a path different
        /// from this one is created and initialized here.
        /// </summary>
        public static readonly string GitDefaultDirectoryPath = Path.Combine(SkylinePathConstants.ApplicationDataDirectory, "Data", "SystemsStateManager", GitFolderName);

        /// <summary>
        /// Gets database connection settings from service settings.
        /// </summary>
        /// <param name="serviceSettings">Settings object of SSM</param>
        /// <returns>The database connection settings.</returns>
        public static ConnectionSettings GetDatabaseConnectionSettings(ServiceSettings serviceSettings)
        {
            // Mongo host
            var mongoHost = serviceSettings.GetSettingOrDefault(MongoConfigurationConstants.MongoHost, DefaultMongoHost);

            // Mongo port
            var mongoPort = serviceSettings.GetSettingOrDefault(MongoConfigurationConstants.MongoPort, DefaultMongoPort);

            // Mongo User
            var mongoUser = serviceSettings.GetSettingOrDefault(MongoConfigurationConstants.MongoUser, DefaultMongoUser);

            // Mongo Password
            var mongoPassword = serviceSettings.GetSettingOrDefault(MongoConfigurationConstants.MongoPassword, DefaultMongoPassword);

            // Mongo Database
            var mongoDatabase = serviceSettings.GetSettingOrDefault(MongoConfigurationConstants.MongoDatabase, DefaultMongoDatabase);

            return new ConnectionSettings(mongoUser, mongoPassword, mongoHost, mongoPort, mongoDatabase);
        }

        /// <summary>
        /// Gets states collection name from service settings.
        /// </summary>
        /// <param name="serviceSettings">Settings object of SSM</param>
        /// <returns>The states collection name.</returns>
        public static string GetStatesCollectionName(ServiceSettings serviceSettings)
        {
            return serviceSettings.GetSettingOrDefault(MongoStatesCollectionName, DefaultMongoStatesCollectionName);
        }

        /// <summary>
        /// Gets git repository path from service settings.
        /// </summary>
        /// <param name="serviceSettings">Settings object of SSM</param>
        /// <returns>The git repository path collection name.</returns>
        public static string GetGitRepositoryPath(ServiceSettings serviceSettings)
        {
            var repoPath = serviceSettings.GetSettingOrDefault(GitDirectoryName, GitDefaultDirectoryPath);

            // If the directory name is different than default, create the directory and initialize a local repo as bare.
            if (GitDefaultDirectoryPath != repoPath)
            {
                // CreateDirectory does nothing if the directory already exists. Init runs on every
                // call for a non-default path and creates a bare repository, so there is no
                // working tree.
                Directory.CreateDirectory(repoPath);
                LibGit2Sharp.Repository.Init(repoPath, true);
            }

            return repoPath;
        }
    }
}
