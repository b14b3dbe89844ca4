/*
 * Holds one raw state section that holds packages. A PackageConverter turns it into Package
 * objects on demand, and the untouched pair is returned for serialization.
 */
using System.Collections.Generic;

using NationalInstruments.Skyline.SystemsStateManager.Model;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Converters;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Chunks
{
    public class PackageChunk : Chunk<Package>
    {
        private KeyValuePair<object, object> _chunkInfo;
        private PackageConverter _converter = new PackageConverter();

        public PackageChunk(KeyValuePair<object, object> chunkInfo)
        {
            _chunkInfo = chunkInfo;
            Id = Utilities.GetSpecificType<string>(chunkInfo.Key);
            // The result is discarded. Converting here makes any converter exception surface while
            // the chunk is built, where ConvertYamlFunctionObjectToStateChunks catches several
            // types and keeps the section as a CustomChunk.
            GetInfo();
        }

        public override IEnumerable<Package> GetInfo()
        {
            // Converts again on every call; nothing is cached.
            return _converter.ConvertFromChunk(this);
        }

        public override KeyValuePair<object, object> GetObject()
        {
            return _chunkInfo;
        }
    }
}
