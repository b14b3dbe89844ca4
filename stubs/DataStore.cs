// Stand-in for the platform's data-store contracts (NationalInstruments.Skyline.DataStore.Core):
// the provider interface that the Mongo and git stand-ins implement, partial updates, paging,
// the duplicate-key error and the connection settings.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace NationalInstruments.Skyline.DataStore.Core
{
    /// <summary>
    /// A store of items of one type. Get returns a materialised list.
    /// </summary>
    public interface IDataProvider<T>
    {
        void Insert(T item);

        IEnumerable<T> Get(Expression<Func<T, bool>> filter);

        IEnumerable<T> Get(Expression<Func<T, bool>> filter, PaginationQuery pagination);

        void Delete(Expression<Func<T, bool>> filter);

        void Update(Expression<Func<T, bool>> filter, Changes<T> changes);

        int Replace(Expression<Func<T, bool>> filter, T item);

        long CountAll();
    }

    /// <summary>
    /// Property values to set on the items an update matches.
    /// </summary>
    public class Changes<T>
    {
        private readonly List<KeyValuePair<PropertyInfo, object>> _changes = new List<KeyValuePair<PropertyInfo, object>>();

        public Changes<T> Add<TField>(Expression<Func<T, TField>> member, TField value)
        {
            var property = (PropertyInfo)((MemberExpression)member.Body).Member;
            _changes.Add(new KeyValuePair<PropertyInfo, object>(property, value));
            return this;
        }

        internal void ApplyTo(T item)
        {
            foreach (var change in _changes)
            {
                change.Key.SetValue(item, change.Value);
            }
        }
    }

    public class PaginationQuery
    {
        public PaginationQuery(int skip, int take)
        {
            Skip = skip;
            Take = take;
        }

        public int Skip { get; }

        public int Take { get; }
    }

    /// <summary>
    /// Thrown when an insert names a key that the store already holds.
    /// </summary>
    public class ProviderDuplicateKeyException<T> : Exception
    {
        public ProviderDuplicateKeyException(IEnumerable<T> duplicateItems)
        {
            DuplicateItems = duplicateItems;
        }

        public IEnumerable<T> DuplicateItems { get; }
    }

    public class ConnectionSettings
    {
        public ConnectionSettings(string user, string password, string host, int port, string database)
        {
            User = user;
            Password = password;
            Host = host;
            Port = port;
            Database = database;
        }

        public string User { get; }

        public string Password { get; }

        public string Host { get; }

        public int Port { get; }

        public string Database { get; }
    }
}
