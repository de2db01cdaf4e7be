/*
 * Reports a guide group's progress, with its id at tag 1 and a status code at tag 2. Either one
 * left null is dropped from the encoded request, since its Specified property reads false.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Guide group report (6002); status 1 started, 2 saved, 3 finished.
    /// </summary>
    [ProtoContract]
    public class pbGuideGroupReq : IExtensible
    {
        [ProtoMember(1)]
        public int? group_id { get; set; }
        public bool group_idSpecified { get { return group_id != null; } }

        [ProtoMember(2)]
        public int? status { get; set; }
        public bool statusSpecified { get { return status != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
