/*
 * Holds the scalar resolvers in a fixed priority order: boolean, integer, double, then date-time.
 * It answers which type a scalar looks like, and what its value is for a requested type.
 * SaltStateSerializer gives one instance to its node resolver and to both of its type converters,
 * so reading and writing judge scalars the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver
{
    public class DataTypeResolverManager
    {
        List<DataTypeResolverBase> _dataTypeResolvers = new List<DataTypeResolverBase>();
        List<Type> _supportedTypes;

        public DataTypeResolverManager()
        {
            _dataTypeResolvers.Add(new BooleanTypeResolver());
            // Order settles overlaps: 1 resolves as int before double, while 1.5 fails as int and
            // becomes a double.
            _dataTypeResolvers.Add(new IntegerTypeResolver());
            _dataTypeResolvers.Add(new DoubleTypeResolver());
            _dataTypeResolvers.Add(new DateTimeTypeResolver());
            // Computed once, from the resolver list above.
            _supportedTypes = _dataTypeResolvers.Select(resolver => resolver.GetResolverType()).ToList();
        }

        public Type GetObjectType(object value)
        {
            // The first matching resolver wins. The result is null when none accepts the value,
            // for example abc.
            foreach (var resolver in _dataTypeResolvers)
            {
                if (resolver.IsTypeResolved(value))
                {
                    return resolver.GetResolverType();
                }
            }
            return null;
        }
        public object GetObjectValue(Type type, object value)
        {
            // Only resolvers for exactly the requested type are tried. Null means the value cannot
            // be read as that type.
            var resolvers = _dataTypeResolvers.Where(resolver => resolver.GetResolverType() == type);
            foreach (var resolver in resolvers)
            {
                var val = resolver.GetValue(value);
                if (val != null)
                {
                    return val;
                }
            }
            return null;
        }

        public bool SupportsType(Type type)
        {
            return _supportedTypes.Contains(type);
        }
    }
}
