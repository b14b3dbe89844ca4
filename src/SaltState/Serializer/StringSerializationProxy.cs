/*
 * Connects Git data store string items and salt state entries. An item's Data is parsed into a
 * SaltStateEntry, and an entry is serialized into a new item that carries the given id and commit
 * message.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using NationalInstruments.Skyline.DataStore.Providers.Git;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer
{
    public static class StringSerializationProxy
    {
        public static SaltStateEntry Deserialize(StringItem item)
        {
            return new SaltStateEntry(item.Data);
        }

        public static StringItem Serialize(SaltStateEntry state, string id, string commitMessage)
        {
            return new StringItem { Data = state.Serialize(), Id = id, CommitMessage = commitMessage };
        }
    }
}
