/*
 * Controls how strings are written during serialization. Each string is emitted as a scalar: plain
 * when it would read back as text, and double-quoted when the shared resolvers would type it or it
 * contains a colon. Reading is not supported.
 */
using System;

using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NodeDeserializers;

using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer
{
    public class SerializerTypeConverter : IYamlTypeConverter
    {
        private DataTypeResolverManager _dataTypeResolverManager;

        public SerializerTypeConverter(DataTypeResolverManager dataTypeResolverManager)
        {
            if (dataTypeResolverManager == null)
            {
                throw new InvalidArgumentException();
            }
            _dataTypeResolverManager = dataTypeResolverManager;
        }

        public bool Accepts(Type type)
        {
            // Only strings are handled; other values use YamlDotNet's default output.
            return type == typeof(string);
        }

        public object ReadYaml(IParser parser, Type type)
        {
            throw new NotSupportedException();
        }

        public void WriteYaml(IEmitter emitter, object value, Type type)
        {
            var stringValue = value as string;
            if (stringValue == null)
            {
                throw new InvalidArgumentException();
            }

            var style = ScalarStyle.Plain;
            // Example: true, 42, 0o17, 1e3 and a:b are quoted, while abc stays plain, so
            // NodeDataTypeResolver reads each of them back as a string.
            if (_dataTypeResolverManager.GetObjectType(value) != null || ShouldEscape(stringValue))
            {
                style = ScalarStyle.DoubleQuoted;
            }
            // No anchor or tag is set, and the two flags mark the scalar implicit for both the
            // plain and the quoted style.
            emitter.Emit(new Scalar(null, null, stringValue, style, true, true));
        }

        private bool ShouldEscape(string value)
        {
            // A colon is the only character that forces quoting here.
            return value.Contains(":");
        }
    }
}
