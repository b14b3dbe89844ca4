/*
 * Registers how the MongoDB driver stores SystemStateEntry: its Id becomes the document key and
 * each other property gets a snake_case element name. Since AutoMap is not called, only the
 * properties mapped here are read and written.
 */
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using NationalInstruments.Skyline.SystemsStateManager.Http;

namespace NationalInstruments.Skyline.SystemsStateManager.Model.Bson
{
    public class SystemStateManagerBsonDataModelRegistrar : IBsonDataModelRegistrar
    {
        public void RegisterModel()
        {
            // Register SystemStateEntry
            if (!BsonClassMap.IsClassMapRegistered(typeof(SystemStateEntry)))
            {
                // The IsClassMapRegistered check keeps RegisterModel callable more than once,
                // because the driver rejects a second class map for the same type.
                BsonClassMap.RegisterClassMap<SystemStateEntry>(classMapper =>
                {
                    // "_id" is MongoDB's primary key field, so each state Id must be unique within
                    // its collection.
                    classMapper.MapIdProperty(state => state.Id)
                        .SetElementName("_id");
                    classMapper.MapProperty(state => state.Name)
                        .SetElementName("name");
                    classMapper.MapProperty(state => state.FileName)
                        .SetElementName("file_name");
                    classMapper.MapProperty(state => state.Description)
                        .SetElementName("description");
                    classMapper.MapProperty(state => state.Distribution)
                        .SetElementName("distribution");
                    classMapper.MapProperty(state => state.Architecture)
                        .SetElementName("architecture");
                    classMapper.MapProperty(state => state.CreatedTimestamp)
                        .SetElementName("created_timestamp");
                    classMapper.MapProperty(state => state.LastUpdatedTimestamp)
                        .SetElementName("last_updated_timestamp");
                    // Marks the type as the root of a class hierarchy for the driver's
                    // discriminator handling.
                    classMapper.SetIsRootClass(true);
                });
            }
        }
    }
}
