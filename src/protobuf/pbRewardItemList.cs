/*
 * Protobuf-net contract wrapping repeated pbRewardItem entries; the list is created up front and
 * has no setter, so decoding appends to it and it is never null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// A list of granted items.
    /// </summary>
    [ProtoContract]
    public class pbRewardItemList : IExtensible
    {
        [ProtoMember(1)]
        public List<pbRewardItem> reward_list { get; } = new List<pbRewardItem>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
