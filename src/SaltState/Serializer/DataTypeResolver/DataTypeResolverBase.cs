/*
 * Base for scalar resolvers. GetValue returns the parsed value or null, and IsTypeResolved counts
 * any non-null result as a match.
 */
using System;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver
{
    public abstract class DataTypeResolverBase
    {
        public abstract Type GetResolverType();

        public abstract object GetValue(object inputValue);

        public bool IsTypeResolved(object value)
        {
            return GetValue(value) != null;
        }
    }
}
