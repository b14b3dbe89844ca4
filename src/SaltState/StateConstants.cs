namespace NationalInstruments.Skyline.SystemsStateManager.SaltState
{
    /// <summary>
    /// Helper Class for SLS constants in Systems State Manager service.
    /// </summary>
    public static class StateConstants
    {
        /// <summary>
        /// Feed's state content identifier.
        /// </summary>
        public const string FeedFunctionName = "pkgrepo.managed";

        /// <summary>
        /// Feed's state content default name.
        /// </summary>
        public const string FeedStateIdDefaultName = "feed";

        /// <summary>
        /// Package's state content identifier.
        /// </summary>
        public const string PackageFunctionName = "pkg.installed";

        /// <summary>
        /// Package's state content identifier.
        /// </summary>
        public const string PackagesListName = "pkgs";

        /// <summary>
        /// Package's state content default name.
        /// </summary>
        public const string PackagesStateIdDefaultName = "packages";

        /// <summary>
        /// Package manager package name.
        /// </summary>
        public const string PackageManagerName = "ni-package-manager";

        /// <summary>
        /// Package manager version prefix
        /// </summary>
        public const string PackageManagerVersionPrefix = ">=";

        /// <summary>
        /// Salt state file extension
        /// </summary>
        public const string SaltStateFileExtension = ".sls";

        /// <summary>
        /// Name of the key
        /// </summary>
        public const string UpdateNameKey = "name";

        /// <summary>
        /// Description of the key
        /// </summary>
        public const string UpdateDescriptionKey = "description";

        /// <summary>
        /// Distribution key
        /// </summary>
        public const string UpdateDistributionKey = "distribution";

        /// <summary>
        /// Architecture key
        /// </summary>
        public const string UpdateArchitectureKey = "architecture";

        /// <summary>
        /// The key to store feeds
        /// </summary>
        public const string UpdateFeedsKey = "feeds";

        /// <summary>
        /// The key to store packages.
        /// </summary>
        public const string UpdatePackagesKey = "packages";

        /// <summary>
        /// The key to store changes description
        /// </summary>
        public const string UpdateChangeDescriptionKey = "changeDescription";

        /// <summary>
        /// FileName key
        /// </summary>
        public const string UpdateFileNameKey = "fileName";

        /// <summary>
        /// The key to store distribution.
        /// </summary>
        public const string MultiformDataDistributionKey = "distribution";

        /// <summary>
        /// The key to store architecture.
        /// </summary>
        public const string MultiformDataArchitectureKey = "architecture";

        /// <summary>
        /// The key to store description.
        /// </summary>
        public const string MultiformDataDescriptionKey = "description";

        /// <summary>
        /// The key to store name.
        /// </summary>
        public const string MultiformDataNameKey = "name";

        /// <summary>
        /// The key to store file.
        /// </summary>
        public const string MultiformDataFileKey = "file";

        /// <summary>
        /// The key to store id.
        /// </summary>
        public const string MultiformDataIdKey = "id";

        /// <summary>
        /// Characters and substrings not supported in SaltState
        /// </summary>
        /// <seealso href="http://docs.saltstack.com/en/latest/ref/states/startup.html#naming-and-selection"/>
        public static readonly string SaltStateFileNameUnsupportedCharacters = ".!()&/^%#,'";
    }
}
