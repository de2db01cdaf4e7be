using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Idle reward claim reply (5006): the new claim time and the rewards granted.
    /// </summary>
    [ProtoContract]
    public class pbIdleRewardAck : IExtensible
    {
        [ProtoMember(1)]
        public int? take_ts { get; set; }
        public bool take_tsSpecified { get { return take_ts != null; } }

        [ProtoMember(2)]
        public List<pbRewardItem> reward_list { get; } = new List<pbRewardItem>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
