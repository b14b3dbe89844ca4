/*
 * Converts between salt state YAML text and a chunk list. Reading parses the document as an
 * ordered mapping of sections with custom scalar typing. For each function key in a mapping
 * section it builds a FeedChunk or PackageChunk, and any section it cannot read becomes a
 * CustomChunk. Writing puts each chunk's raw value under its Id, renaming repeated Ids, and quotes
 * strings where needed. YAML, argument and cast errors are rethrown as the module's state
 * exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NodeDeserializers;
using YamlDotNet.Serialization.NodeTypeResolvers;

using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer
{
    public class SaltStateSerializer : ISaltStateSerializer
    {
        /// <summary>
        /// Shared by both directions, so a string is quoted on write exactly when a plain scalar
        /// would be typed on read.
        /// </summary>
        private readonly DataTypeResolverManager _dataTypeResolverManager;
        private ISerializer _serializer;
        private IDeserializer _deserializer;

        public SaltStateSerializer()
        {
            _dataTypeResolverManager = new DataTypeResolverManager();
            _serializer = new SerializerBuilder().WithTypeConverter(new SerializerTypeConverter(_dataTypeResolverManager)).Build();
            _deserializer = new DeserializerBuilder().WithTypeConverter(new DeserializerTypeConverter(_dataTypeResolverManager)).WithNodeTypeResolver(new NodeDataTypeResolver(_dataTypeResolverManager)).Build();
        }

        public IEnumerable<IChunk> Deserialize(string state)
        {
            try
            {
                // Empty text gives an empty mapping without parsing. A document that deserializes
                // to null is rejected.
                var stateChunksObjects = state == string.Empty ? new OrderedDictionary() : _deserializer.Deserialize<OrderedDictionary>(new StringReader(state));
                if (stateChunksObjects == null)
                {
                    throw new InvalidArgumentException();
                }
                return ConvertYamlObjectsToStateChunks(stateChunksObjects);
            }
            catch (YamlException ex)
            {
                throw new StateInvalidYamlFormatException(ex);
            }
            catch (ArgumentException ex)
            {
                // ArgumentNullException derives from ArgumentException, so it also becomes
                // UnsupportedStateException.
                throw new UnsupportedStateException(ex);
            }
            catch (InvalidCastException ex)
            {
                throw new UnsupportedStateException(ex);
            }
        }

        public string Serialize(IEnumerable<IChunk> chunks)
        {
            try
            {
                var stateChunksObjects = ConvertStateChunksToYamlObjects(chunks);
                // No chunks give an empty string, which Deserialize reads back as no chunks.
                return stateChunksObjects.Count == 0 ? string.Empty : _serializer.Serialize(stateChunksObjects);
            }
            catch (YamlException ex)
            {
                throw new StateInvalidYamlFormatException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new UnsupportedStateException(ex);
            }
            catch (InvalidCastException ex)
            {
                throw new UnsupportedStateException(ex);
            }
        }

        private List<IChunk> ConvertYamlObjectsToStateChunks(OrderedDictionary stateChunksObjects)
        {
            var stateChunks = new List<IChunk>();
            foreach (DictionaryEntry stateChunksObject in stateChunksObjects)
            {
                // Sections keep document order, and one section may yield several chunks.
                stateChunks.AddRange(ConvertYamlFunctionObjectToStateChunks(new KeyValuePair<object, object>(stateChunksObject.Key, stateChunksObject.Value)));
            }
            return stateChunks;
        }

        private List<IChunk> ConvertYamlFunctionObjectToStateChunks(KeyValuePair<object, object> stateChunkObject)
        {
            var newStateChunks = new List<IChunk>();
            // A null key throws here through ToString.
            string id = stateChunkObject.Key.ToString();
            // Only sections whose value is a mapping can hold feeds or packages; any other value,
            // an empty one included, is kept as a custom chunk.
            if (stateChunkObject.Value?.GetType() != typeof(Dictionary<object, object>))
            {
                return new List<IChunk>() { new CustomChunk(stateChunkObject) };
            }
            var functionObjects = Utilities.GetSpecificType<Dictionary<object, object>>(stateChunkObject.Value);

            // Each chunk wraps the whole section, so a section that cannot be read, such as one with
            // two function keys, is kept as one custom chunk.
            foreach (var functionObject in functionObjects)
            {
                try
                {
                    // Each function key yields a chunk over the same whole section. Example: a
                    // section with one feed key yields one FeedChunk.
                    newStateChunks.Add(ConvertYamlFunctionObjectToStateChunk(id, stateChunkObject, functionObject));
                }
                catch (Exception e)
                {
                    // Only these exception types mark a section as unreadable, and any chunks
                    // already built for it are dropped. Any other exception is rethrown unchanged.
                    if (e is ArgumentException || e is InvalidCastException || e is UnsupportedStateException || e is InvalidOperationException || e is ArgumentNullException || e is KeyNotFoundException)
                    {
                        return new List<IChunk>() { new CustomChunk(stateChunkObject) };
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return newStateChunks;
        }

        private IChunk ConvertYamlFunctionObjectToStateChunk(string stateId, KeyValuePair<object, object> stateChunkObject, KeyValuePair<object, object> functionObject)
        {
            string functionId = Utilities.GetSpecificType<string>(functionObject.Key);
            // Matching is an exact string comparison. Any other function name throws
            // UnsupportedStateException, which the caller turns into a CustomChunk.
            switch (functionId)
            {
                case StateConstants.FeedFunctionName:
                    return new FeedChunk(stateChunkObject);
                case StateConstants.PackageFunctionName:
                    return new PackageChunk(stateChunkObject);
                default:
                    throw new UnsupportedStateException();
            }
        }

        private OrderedDictionary ConvertStateChunksToYamlObjects(IEnumerable<IChunk> stateChunks)
        {
            OrderedDictionary stateChunksObjects = new OrderedDictionary();

            foreach (var stateChunk in stateChunks)
            {
                var stateChunkObject = stateChunk.GetObject();
                var stateIdToUse = GenerateUniqueName(stateChunk.Id, stateChunksObjects);
                // Only the value is written, under the unique Id rather than the key from
                // GetObject.
                stateChunksObjects.Add(stateIdToUse, stateChunkObject.Value);
            }
            return stateChunksObjects;
        }

        private string GenerateUniqueName(string name, OrderedDictionary existingValues)
        {
            var i = 0;
            var newValue = name;
            // Example: Ids a, a, a become a, a_1, a_2. If a_1 is already taken, the next a tries
            // a_1 and then becomes a_2.
            while (existingValues.Contains(newValue))
            {
                ++i;
                newValue = name + "_" + i;
            }

            return newValue;
        }
    }
}
