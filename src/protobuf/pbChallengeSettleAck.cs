/*
 * Returns the settled challenge's id, star count, score and granted rewards as pbRewardItem
 * entries. Its tags put star at 2 and score at 3, the reverse of pbChallengeSettleReq, so each
 * message must be read with its own class. Absent scalars stay null, and reward_list stays empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Challenge settle reply (5024).
    /// </summary>
    [ProtoContract]
    public class pbChallengeSettleAck : IExtensible
    {
        [ProtoMember(1)]
        public int? challenge_id { get; set; }
        public bool challenge_idSpecified { get { return challenge_id != null; } }

        [ProtoMember(2)]
        public int? star { get; set; }
        public bool starSpecified { get { return star != null; } }

        [ProtoMember(3)]
        public int? score { get; set; }
        public bool scoreSpecified { get { return score != null; } }

        [ProtoMember(4)]
        public List<pbRewardItem> reward_list { get; } = new List<pbRewardItem>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
