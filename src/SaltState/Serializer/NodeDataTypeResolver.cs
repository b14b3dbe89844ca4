/*
 * Chooses the .NET type for each untagged YAML scalar during deserialization. Quoted scalars stay
 * strings, plain ones take the first type the resolver manager recognizes, and anything else is
 * left to YamlDotNet's other resolvers. DeserializerTypeConverter then builds the typed values.
 */
using System;

using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver;

using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer
{
    public class NodeDataTypeResolver : INodeTypeResolver
    {
        private DataTypeResolverManager _dataTypeResolverManager;

        public NodeDataTypeResolver(DataTypeResolverManager dataTypeResolverManager)
        {
            if (dataTypeResolverManager == null)
            {
                throw new InvalidArgumentException();
            }
            _dataTypeResolverManager = dataTypeResolverManager;
        }

        public bool Resolve(NodeEvent nodeEvent, ref Type currentType)
        {
            if (nodeEvent is Scalar)
            {
                Scalar scalarEvent = nodeEvent as Scalar;
                // An explicit tag takes precedence, so returning false leaves it to the default
                // resolvers.
                if (scalarEvent.Tag != null)
                {
                    return false;
                }
                else if (scalarEvent.Style == ScalarStyle.DoubleQuoted || scalarEvent.Style == ScalarStyle.SingleQuoted)
                {
                    // Quoting keeps text such as "1" or "yes" as a string, which matches how
                    // SerializerTypeConverter quotes strings that would otherwise resolve.
                    currentType = typeof(string);
                }
                else
                {
                    // Example: plain 0x1F gives int and yes gives bool; abc gives null, so false
                    // is returned.
                    var objectType = _dataTypeResolverManager.GetObjectType(scalarEvent.Value);
                    if (objectType == null)
                    {
                        return false;
                    }
                    currentType = objectType;
                }
                return true;
            }
            return false;
        }
    }
}
