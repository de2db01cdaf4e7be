/*
 * Names the chapter and the box index to claim. Both are nullable ints, and one left null is left
 * out of the encoded request because its Specified flag is false.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Chapter star box claim request (5004).
    /// </summary>
    [ProtoContract]
    public class pbChapterBoxReq : IExtensible
    {
        [ProtoMember(1)]
        public int? chapter_id { get; set; }
        public bool chapter_idSpecified { get { return chapter_id != null; } }

        [ProtoMember(2)]
        public int? index { get; set; }
        public bool indexSpecified { get { return index != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
