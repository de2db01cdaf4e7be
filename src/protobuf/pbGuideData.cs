/*
 * Repeated tag 1 lists finished guide group ids as plain ints, and tag 2 holds the last finished
 * step id. That id stays null if the server omits it, so guide_idSpecified tells "no step" apart
 * from id 0.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Guide progress (6001): finished guide groups and the last finished step.
    /// </summary>
    [ProtoContract]
    public class pbGuideData : IExtensible
    {
        [ProtoMember(1)]
        public List<int> group_list { get; } = new List<int>();

        [ProtoMember(2)]
        public int? guide_id { get; set; }
        public bool guide_idSpecified { get { return guide_id != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
