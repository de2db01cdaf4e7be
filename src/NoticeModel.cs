/*
 * Claims the notice rewards from the server with message 7001 and passes the granted items on as
 * "GetRewardItem", the same message NoticePresent sends for rewards it already holds.
 */
using protobuf;

public class NoticeModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.NoticeM; }
    }

    public void Init() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    //---------- net
    public const int NoticeReward = 7001;   //公告奖励

    public void RegistNetMessage()
    {
        // Registering the handler also makes pbRewardItemList the body type of message 7001.
        NetMessageManager.registMessage(NoticeReward, "S2C_NoticeReward", this);
    }

    /// <summary>
    /// Claims the notice rewards the server holds; the answer lists what was granted.
    /// </summary>
    public void C2S_NoticeReward()
    {
        // Nothing is written between BeginSend and EndSend, so the request carries no body.
        GameNetManager.BeginSend(NoticeReward, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    void S2C_NoticeReward(pbRewardItemList list)
    {
        MessageCenter.SendMessage("GetRewardItem", new KeyValuesUpdate("", list.reward_list));
    }
}
