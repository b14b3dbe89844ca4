using System.Collections.Generic;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks
{
    /// <summary>
    /// Interface for Salt state chunks.
    /// </summary>
    public interface IChunk
    {
        /// <summary>
        /// The chunk's unique ID.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Determines if the chunk is of the given object type.
        /// </summary>
        /// <typeparam name="T">The object type</typeparam>
        bool IsObjectType<T>();

        /// <summary>
        /// Gets the chunk object.
        /// </summary>
        /// <returns>The object name and parameters</returns>
        KeyValuePair<object, object> GetObject();
    }
}
