/*
 * Returns the draw type and one pbGachaReward per drawn card in repeated tag 2. The get-only list
 * starts empty, so a reply with no rewards gives an empty list, never null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Draw reply (4001): the draw type and the cards drawn.
    /// </summary>
    [ProtoContract]
    public class pbGachaDo : IExtensible
    {
        [ProtoMember(1)]
        public int? type { get; set; }
        public bool typeSpecified { get { return type != null; } }

        [ProtoMember(2)]
        public List<pbGachaReward> reward_list { get; } = new List<pbGachaReward>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
