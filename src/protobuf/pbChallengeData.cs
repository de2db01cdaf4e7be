/*
 * Carries the challenge default deck, the remaining tries and the cleared challenges, reusing
 * pbDungeon for each entry. Scalar fields stay null when a partial update omits them, so their
 * Specified flags separate "not sent" from 0. challenge_list is empty, not null, when omitted.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Challenge progress (5021, partial updates 5022).
    /// </summary>
    [ProtoContract]
    public class pbChallengeData : IExtensible
    {
        [ProtoMember(1)]
        public int? defalut_deck_id { get; set; }
        public bool defalut_deck_idSpecified { get { return defalut_deck_id != null; } }

        [ProtoMember(2)]
        public int? rest_times { get; set; }
        public bool rest_timesSpecified { get { return rest_times != null; } }

        [ProtoMember(3)]
        public List<pbDungeon> challenge_list { get; } = new List<pbDungeon>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
