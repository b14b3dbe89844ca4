// Stand-in for the platform's MongoDB provider. No MongoDB server can be had here, so the
// documents of each collection are kept as BSON, through the class map the registrar
// registers, in one file: <data>/Data/Mongo/<database>/<collection>.bson.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.DataStore.Providers.Mongo
{
    public static class MongoConfigurationConstants
    {
        public const string MongoHost = "Mongo.Host";
        public const string MongoPort = "Mongo.Port";
        public const string MongoUser = "Mongo.User";
        public const string MongoPassword = "Mongo.Password";
        public const string MongoDatabase = "Mongo.Database";
    }

    /// <summary>
    /// Registers the BSON class maps of a provider's item type.
    /// </summary>
    public interface IBsonDataModelRegistrar
    {
        void RegisterModel();
    }

    public interface IMongoDataContext
    {
    }

    /// <summary>
    /// A connection to one database: here, the folder that holds its collections.
    /// </summary>
    public class MongoDataContext : IMongoDataContext
    {
        public MongoDataContext(ConnectionSettings settings)
        {
            Directory = Path.Combine(SkylinePathConstants.ApplicationDataDirectory, "Data", "Mongo", settings.Database);
        }

        internal string Directory { get; }
    }

    public class MongoDataProvider<T> : IDataProvider<T>
    {
        private readonly string _path;

        public MongoDataProvider(IMongoDataContext context, string collectionName, IBsonDataModelRegistrar registrar)
        {
            registrar.RegisterModel();
            _path = Path.Combine(((MongoDataContext)context).Directory, collectionName + ".bson");
        }

        public void Insert(T item)
        {
            var documents = Load();
            var document = item.ToBsonDocument();
            if (documents.Any(stored => stored["_id"] == document["_id"]))
            {
                throw new ProviderDuplicateKeyException<T>(new[] { item });
            }

            documents.Add(document);
            Save(documents);
        }

        public IEnumerable<T> Get(Expression<Func<T, bool>> filter)
        {
            return Load().Select(Read).Where(filter.Compile()).ToList();
        }

        public IEnumerable<T> Get(Expression<Func<T, bool>> filter, PaginationQuery pagination)
        {
            return Get(filter).Skip(pagination.Skip).Take(pagination.Take).ToList();
        }

        public void Delete(Expression<Func<T, bool>> filter)
        {
            var matches = filter.Compile();
            Save(Load().Where(document => !matches(Read(document))).ToList());
        }

        public void Update(Expression<Func<T, bool>> filter, Changes<T> changes)
        {
            var matches = filter.Compile();
            Save(Load().Select(document =>
            {
                var item = Read(document);
                if (!matches(item))
                {
                    return document;
                }

                changes.ApplyTo(item);
                return item.ToBsonDocument();
            }).ToList());
        }

        public int Replace(Expression<Func<T, bool>> filter, T item)
        {
            var matches = filter.Compile();
            var documents = Load();
            var replaced = 0;
            for (var index = 0; index < documents.Count; index++)
            {
                if (matches(Read(documents[index])))
                {
                    documents[index] = item.ToBsonDocument();
                    replaced++;
                }
            }

            Save(documents);
            return replaced;
        }

        public long CountAll()
        {
            return Load().Count;
        }

        private static T Read(BsonDocument document)
        {
            return BsonSerializer.Deserialize<T>(document);
        }

        private List<BsonDocument> Load()
        {
            if (!File.Exists(_path))
            {
                return new List<BsonDocument>();
            }

            var collection = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllBytes(_path));
            return collection["documents"].AsBsonArray.Select(value => value.AsBsonDocument).ToList();
        }

        private void Save(List<BsonDocument> documents)
        {
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var temporary = _path + ".tmp";
            File.WriteAllBytes(temporary, new BsonDocument("documents", new BsonArray(documents)).ToBson());
            File.Move(temporary, _path, true);
        }
    }
}
