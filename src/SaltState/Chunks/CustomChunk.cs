/*
 * Wraps a state section that is not read as feeds or packages. The raw key/value pair is kept so
 * the section can be written back unchanged.
 */
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks
{
    public class CustomChunk : Chunk<KeyValuePair<object, object>>
    {
        private KeyValuePair<object, object> _stateChunkObject;

        public CustomChunk(KeyValuePair<object, object> stateChunkObject)
        {
            _stateChunkObject = stateChunkObject;
            // The section name becomes the Id used when serializing; a null key throws here
            // through ToString.
            Id = stateChunkObject.Key.ToString();
        }

        public override IEnumerable<KeyValuePair<object, object>> GetInfo()
        {
            // A list that always has exactly one element, the raw pair.
            return new List<KeyValuePair<object, object>> { _stateChunkObject };
        }

        public override KeyValuePair<object, object> GetObject()
        {
            return _stateChunkObject;
        }
    }
}
