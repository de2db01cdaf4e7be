/*
 * Pairs an id with a star count, both nullable. The class appears inside the pbDungeonData and
 * pbChallengeData lists, so it serves both levels and challenges.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// A cleared level or challenge and its best star count.
    /// </summary>
    [ProtoContract]
    public class pbDungeon : IExtensible
    {
        [ProtoMember(1)]
        public int? id { get; set; }
        public bool idSpecified { get { return id != null; } }

        [ProtoMember(2)]
        public int? star { get; set; }
        public bool starSpecified { get { return star != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
