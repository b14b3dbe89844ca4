using System.Collections.Generic;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer
{
    /// <summary>
    /// Interface for serializing and deserializing Salt state chunks using YAML.
    /// </summary>
    public interface ISaltStateSerializer
    {
        /// <summary>
        /// Deserialize the a Salt state YAML into chunks.
        /// </summary>
        /// <param name="state">The Salt state YAML as a string.</param>
        /// <returns>The resulting Salt chunks</returns>
        IEnumerable<IChunk> Deserialize(string state);

        /// <summary>
        /// Serialize the given Salt state chunks into YAML.
        /// </summary>
        /// <param name="chunks">The Salt state chunks</param>
        /// <returns>The resulting Salt YAML</returns>
        string Serialize(IEnumerable<IChunk> chunks);
    }
}
