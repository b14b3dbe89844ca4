namespace NationalInstruments.Skyline.SystemsStateManager.Repository
{
    using NationalInstruments.Skyline.DataStore.Providers.Mongo;
    using NationalInstruments.Skyline.SystemsStateManager.Model;
    using NationalInstruments.Skyline.SystemsStateManager.Model.Bson;

    /// <summary>
    /// The states data provider for Mongo.
    /// </summary>
    internal class MongoStatesDataProvider : MongoDataProvider<SystemStateEntry>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MongoStatesDataProvider"/> class.
        /// </summary>
        /// <param name="context">The mongo data context.</param>
        /// <param name="statesCollectionName">The states collection name.</param>
        internal MongoStatesDataProvider(IMongoDataContext context, string statesCollectionName) : base(context, statesCollectionName, new SystemStateManagerBsonDataModelRegistrar())
        {
        }
    }
}
