/*
 * Asks to start a challenge with a chosen deck id, using tags 1 to 3. restart is sent as a plain
 * int, not a bool. Any field left null is skipped when encoding, since its Specified property
 * reports false.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Challenge start request (5023).
    /// </summary>
    [ProtoContract]
    public class pbChallengeStartReq : IExtensible
    {
        [ProtoMember(1)]
        public int? challenge_id { get; set; }
        public bool challenge_idSpecified { get { return challenge_id != null; } }

        [ProtoMember(2)]
        public int? deck_id { get; set; }
        public bool deck_idSpecified { get { return deck_id != null; } }

        [ProtoMember(3)]
        public int? restart { get; set; }
        public bool restartSpecified { get { return restart != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
