/*
 * Builds the states facade from a flat settings dictionary. The dictionary is wrapped in
 * ServiceSettings, and ConfigurationParser turns it into a Mongo connection, a states collection
 * name and a Git repository path. These feed a Mongo states provider, a Git data provider and a
 * Git revision provider. The two Git providers share one context and branch, and the facade
 * receives all three providers plus the logger.
 */
namespace NationalInstruments.Skyline.SystemsStateManager.Core
{
    using System.Collections.Generic;
    using NationalInstruments.Skyline.DataStore.Providers.Git;
    using NationalInstruments.Skyline.DataStore.Providers.Mongo;
    using NationalInstruments.Skyline.MessageBus.Interfaces;
    using NationalInstruments.Skyline.Shared.Service;
    using NationalInstruments.Skyline.SystemsStateManager.Repository;
    using NationalInstruments.Skyline.SystemsStateManager.Revisions;
    using NationalInstruments.Skyline.SystemsStateManager.States;

    /// <summary>
    /// Creator for SSM facade.
    /// </summary>
    public static class FacadeFactory
    {
        // The default branch for the git repo
        private static readonly string GitBranch = "master";
        /// <summary>
        /// Fixed identity passed to LibGit2Sharp through the RepositoryOptions of the Git context
        /// below.
        /// </summary>
        private static readonly string GitIdentityName = "salt";
        private static readonly string GitIdentityEmail = "salt@identity.example";

        /// <summary>
        /// Creates a states facade from the message bus service settings.
        /// </summary>
        /// <param name="logger">The trace logger.</param>
        /// <param name="statesServiceSettings">The states service settings from message bus.</param>
        /// <returns>The states facade.</returns>
        public static ISystemsStateManagerFacade CreateStatesFacade(
            ITraceLogger logger,
            Dictionary<string, string> statesServiceSettings)
        {
            var serviceSettings = new ServiceSettings(statesServiceSettings);
            var mongoContext = new MongoDataContext(ConfigurationParser.GetDatabaseConnectionSettings(serviceSettings));
            var statesDataProvider = new MongoStatesDataProvider(
                mongoContext,
                ConfigurationParser.GetStatesCollectionName(serviceSettings));

            // When a non-default path is configured, GetGitRepositoryPath creates that directory
            // and initializes a bare repository there, so this call can touch the file system
            // before the context exists.
            var gitContext = new GitDataContext(
                ConfigurationParser.GetGitRepositoryPath(serviceSettings),
                new LibGit2Sharp.RepositoryOptions { Identity = new LibGit2Sharp.Identity(GitIdentityName, GitIdentityEmail) });
            var gitDataProvider = new GitDataProvider<StringItem>(gitContext, GitBranch, new StringSerializer());

            // Shares gitContext and GitBranch with gitDataProvider above.
            var revisionProvider = new GitRevisionProvider(gitContext, GitBranch);

            return new SystemsStateManagerFacade(
                logger,
                statesDataProvider,
                gitDataProvider,
                revisionProvider);
        }
    }
}
