/*
 * YamlDotNet converter used only while reading. For the bool, int, double and DateTime types that
 * NodeDataTypeResolver assigns, it turns the scalar text into the typed value through the shared
 * resolver manager. Writing is not supported.
 */
using System;

using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver;

using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer
{
    public class DeserializerTypeConverter : IYamlTypeConverter
    {
        private DataTypeResolverManager _dataTypeResolverManager;

        public DeserializerTypeConverter(DataTypeResolverManager dataTypeResolverManager)
        {
            if (dataTypeResolverManager == null)
            {
                throw new InvalidArgumentException();
            }
            _dataTypeResolverManager = dataTypeResolverManager;
        }

        public bool Accepts(Type type)
        {
            // Accepts exactly the types the manager's resolvers produce.
            if (_dataTypeResolverManager.SupportsType(type))
            {
                return true;
            }
            return false;
        }

        public object ReadYaml(IParser parser, Type type)
        {
            var scalarEvent = parser.Current as Scalar;
            // The scalar is consumed before conversion, as a converter must advance past the
            // events it reads.
            parser.MoveNext();
            var typeValue = _dataTypeResolverManager.GetObjectValue(type, scalarEvent.Value);
            // Null means the text does not parse as the requested type, which is reported as
            // InvalidArgumentException.
            if (typeValue == null)
            {
                throw new InvalidArgumentException();
            }
            return typeValue;
        }

        public void WriteYaml(IEmitter emitter, object value, Type type)
        {
            throw new NotSupportedException();
        }
    }
}
