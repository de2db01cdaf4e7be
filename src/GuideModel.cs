using System.IO;
using protobuf;

public class GuideModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.GuideM; }
    }

    public void Init() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    //---------- data
    /// <summary>
    /// Guide progress: group_list holds the finished (or saved) groups; null until the guide data
    /// arrives after login.
    /// </summary>
    public pbGuideData allGuideData;

    //---------- net
    public const int GuideData = 6001;          //引导数据
    public const int GuideFinishGroup = 6002;   //引导组状态
    public const int GuideFinishId = 6003;      //引导步骤完成

    public const int GroupStart = 1;
    public const int GroupSave = 2;
    public const int GroupFinish = 3;

    public void RegistNetMessage()
    {
        NetMessageManager.registMessage(GuideData, "S2C_GuideData", this);
        NetMessageManager.registMessage(GuideFinishGroup, "S2C_GuideFinishGroup", this);
        NetMessageManager.registMessage(GuideFinishId, "S2C_GuideFinishId", this);
    }

    void S2C_GuideData(pbGuideData data)
    {
        allGuideData = data;
        GuideManager.Instance.UpdateGroupGuide();
    }

    /// <summary>
    /// status: 1 the group started, 2 saved (it counts as done without running), 3 finished.
    /// </summary>
    public void C2S_GuideFinishGroup(int groupId, int status)
    {
        pbGuideGroupReq req = new pbGuideGroupReq();
        req.group_id = groupId;
        req.status = status;
        BinaryWriter writer = GameNetManager.BeginSend(GuideFinishGroup, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    /// <summary>
    /// A saved or finished group joins group_list and leaves the guide manager's pending groups.
    /// </summary>
    void S2C_GuideFinishGroup(pbGuideGroupReq ack)
    {
        int groupId = ack.group_id.GetValueOrDefault();
        if (ack.status.GetValueOrDefault() < GroupSave || allGuideData == null)
        {
            return;
        }
        if (!allGuideData.group_list.Contains(groupId))
        {
            allGuideData.group_list.Add(groupId);
        }
        GuideManager.Instance.UpdateGroupGuide(groupId);
    }

    public void C2S_GuideFinishId(int id)
    {
        pbId32 req = new pbId32();
        req.id = id;
        BinaryWriter writer = GameNetManager.BeginSend(GuideFinishId, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    void S2C_GuideFinishId(pbId32 ack)
    {
        if (allGuideData != null)
        {
            allGuideData.guide_id = ack.id;
        }
    }
}
