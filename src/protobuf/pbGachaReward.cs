using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// One drawn card: its id, the fragment count, and the fragments past the max level turned into
    /// other items (overflow, overflow_rewards).
    /// </summary>
    [ProtoContract]
    public class pbGachaReward : IExtensible
    {
        [ProtoMember(1)]
        public int? id { get; set; }
        public bool idSpecified { get { return id != null; } }

        [ProtoMember(2)]
        public int? num { get; set; }
        public bool numSpecified { get { return num != null; } }

        [ProtoMember(3)]
        public int? overflow { get; set; }
        public bool overflowSpecified { get { return overflow != null; } }

        [ProtoMember(4)]
        public List<pbKv> overflow_rewards { get; } = new List<pbKv>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
