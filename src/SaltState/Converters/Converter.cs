/*
 * Converts typed items of T into Chunk<T> sections and expands a single chunk back into items.
 */
using System;
using System.Collections.Generic;

using NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Converters
{
    public abstract class Converter<T> : IConverter
    {
        public bool SupportsObjectType<T1>()
        {
            // True only when this converter's type argument is exactly T1.
            return this is Converter<T1>;
        }

        public abstract IEnumerable<Chunk<T>> ConvertToChunk(IEnumerable<T> objects);

        public abstract IEnumerable<T> ConvertFromChunk(Chunk<T> chunk);
    }
}
