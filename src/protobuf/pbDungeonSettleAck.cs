/*
 * Returns the settled level id, the star count and the granted rewards as pbRewardItem entries.
 * Unlike pbChallengeSettleAck, it has no score field, and the reward list sits at tag 3, not 4.
 * Unsent scalars stay null, and an unsent list stays empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Level settle reply (5003): the best star count now stored and the rewards granted.
    /// </summary>
    [ProtoContract]
    public class pbDungeonSettleAck : IExtensible
    {
        [ProtoMember(1)]
        public int? dungeon_id { get; set; }
        public bool dungeon_idSpecified { get { return dungeon_id != null; } }

        [ProtoMember(2)]
        public int? star { get; set; }
        public bool starSpecified { get { return star != null; } }

        [ProtoMember(3)]
        public List<pbRewardItem> reward_list { get; } = new List<pbRewardItem>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
