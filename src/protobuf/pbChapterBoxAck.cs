/*
 * Echoes the chapter_id and index fields of pbChapterBoxReq under the same tags 1 and 2. It adds
 * the granted rewards as repeated tag 3, which stays an empty list when no reward is sent.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Chapter star box claim reply (5004).
    /// </summary>
    [ProtoContract]
    public class pbChapterBoxAck : IExtensible
    {
        [ProtoMember(1)]
        public int? chapter_id { get; set; }
        public bool chapter_idSpecified { get { return chapter_id != null; } }

        [ProtoMember(2)]
        public int? index { get; set; }
        public bool indexSpecified { get { return index != null; } }

        [ProtoMember(3)]
        public List<pbRewardItem> reward_list { get; } = new List<pbRewardItem>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
