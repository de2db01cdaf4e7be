using System.IO;
using protobuf;

public class ResultModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.ResultM; }
    }

    public void Init() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    //---------- net
    public const int LevelResult = 5003;   //关卡结算

    public void RegistNetMessage()
    {
        NetMessageManager.registMessage(LevelResult, "S2C_LevelResult", this);
    }

    /// <summary>
    /// star is the wall hp left at the end, 0 for a lost level.
    /// </summary>
    public void C2S_LevelResult(int levelId, int star)
    {
        pbDungeonSettleReq req = new pbDungeonSettleReq();
        req.dungeon_id = levelId;
        req.star = star;
        BinaryWriter writer = GameNetManager.BeginSend(LevelResult, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
        TGInterface.CoinChannel = EcoChannel.NormalFight;
    }

    /// <summary>
    /// Stores the level's star count and hands a copy of the rewards to the waiting result state
    /// ("WaitResultCallBack").
    /// </summary>
    void S2C_LevelResult(pbDungeonSettleAck ack)
    {
        LevelModel level = PresenterMgr.Instance.GetPresenter<LevelPresent>(AllView.LevelP).GetModel<LevelModel>();
        level.UpdateDungeon(ack.dungeon_id.GetValueOrDefault(), ack.star.GetValueOrDefault());
        pbRewardItemList itemList = new pbRewardItemList();
        itemList.reward_list.AddRange(ack.reward_list);
        MessageCenter.SendMessage("WaitResultCallBack", new KeyValuesUpdate("", itemList));
    }
}
