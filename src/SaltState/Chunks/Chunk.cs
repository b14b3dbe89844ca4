/*
 * Base for state chunks. Each chunk carries an Id and one raw key/value section, and GetInfo
 * yields typed items of T from it.
 */
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks
{
    public abstract class Chunk<T> : IChunk
    {
        public string Id { get; set; }

        public bool IsObjectType<T1>()
        {
            // True only when this chunk's own type argument is exactly T1.
            return this is Chunk<T1>;
        }

        public abstract IEnumerable<T> GetInfo();

        public abstract KeyValuePair<object, object> GetObject();
    }
}
