/*
 * Keeps the player's challenge progress and drives the start and finish of a challenge fight.
 * ChallengeData is set by the init message, merged by S2C_UpdateData, and has per-challenge stars
 * written by S2C_ChallengeFinish. C2S_ChallengeStart records the level id in _levelId.
 * S2C_ChallengeStart later reads it to enter the fight map, so the reply always uses the most
 * recent request's id. The finish reply sends the rewards on "WaitResultCallBack".
 */
using System.Collections.Generic;

using protobuf;
using System.IO;

public class ChallengeModel : IModel
{
    //---------- IModel
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return "challenge"; }
    }

    public void Clear() { }

    public void Init() { }

    //---------- net
    public pbChallengeData ChallengeData;
    private const int ChallengeDataInit = 5021;        //初始挑战数据
    private const int UpdateData = 5022;               //挑战数据更新

    private const int ChallengeStart = 5023;           //挑战开始
    private const int ChallengeFinish = 5024;          //挑战完成

    public void RegistNetMessage()
    {
        NetMessageManager.registMessage(ChallengeDataInit, "S2C_ChallengeDataInit", this);
        NetMessageManager.registMessage(UpdateData, "S2C_UpdateData", this);
        NetMessageManager.registMessage(ChallengeStart, "S2C_ChallengeStart", this);
        NetMessageManager.registMessage(ChallengeFinish, "S2C_ChallengeFinish", this);
    }

    public void SendNetMsg(short msgid)
    {
    }

    public void PreViewData(string[] param)
    {
    }

    //挑战开始
    int _levelId;
    /// <summary>
    /// A teamId of 0 selects the server's default deck: with teamId 0 and a default of 7 the
    /// request asks for deck 7, while teamId 3 asks for deck 3. _restar is sent as 1 or 0.
    /// </summary>
    public void C2S_ChallengeStart(int id, int teamId = 0,bool _restar = false)
    {
        pbChallengeStartReq req = new pbChallengeStartReq();
        req.challenge_id = id;
		_levelId = id;
        // ChallengeData is only read when teamId is 0, and then it must already be initialized.
        req.deck_id = teamId == 0 ? ChallengeData.defalut_deck_id.GetValueOrDefault() : teamId;
        req.restart = _restar ? 1 : 0;
        BinaryWriter writer = GameNetManager.BeginSend(ChallengeStart, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
		//Level表战斗统计
		Singleton<FightStatistics>.Instance.SetLevel (1, _levelId, req.deck_id.Value);
    }
    //挑战结束
    public void C2S_ChallengeFinish( pbChallengeSettleReq settleReq )
    {
        BinaryWriter writer = GameNetManager.BeginSend(ChallengeFinish, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, settleReq);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }
    //初始化 挑战数据
    void S2C_ChallengeDataInit(pbChallengeData data)
    {
        ChallengeData = data;
    }
    // 更新数据
    void S2C_UpdateData(pbChallengeData data)
    {
        // Merges the update into the existing data, so the init message must come first.
        Util.IncUpdateData(ChallengeData, data, false, false);
        KeyValuesUpdate kv = new KeyValuesUpdate("", ChallengeData);
        // Listeners get the whole merged data, not just the delta.
        MessageCenter.SendMessage("ChallengeChange", kv);
    }
	//挑战开始回复
    void S2C_ChallengeStart(object o = null)
    {
        TGInterface.CoinChannel = EcoChannel.Challenge;
        // The reply body is ignored; the level comes from the last C2S_ChallengeStart call.
        Singleton<TGInterface>.Instance.FightEnter(1, _levelId);
        GameMap.ChangeMap<MapFight>().StartMap(_levelId);
    }
	//挑战结束回复
    void S2C_ChallengeFinish(pbChallengeSettleAck ack)
    {
        // 更新挑战数据
        bool isAdd = true;
        // No early exit, so every entry with a matching id gets the new star value.
        for (int i = 0; i < ChallengeData.challenge_list.Count; i++)
        {
            if (ChallengeData.challenge_list[i].id == ack.challenge_id)
            {
                ChallengeData.challenge_list[i].star = ack.star;
                isAdd = false;
            }
        }

        if (isAdd)
        {
            // A challenge cleared for the first time gets a new entry with just its id and star.
            pbDungeon challenge = new pbDungeon();
            challenge.id = ack.challenge_id;
            challenge.star = ack.star;
            ChallengeData.challenge_list.Add(challenge);
        }

        pbRewardItemList itemList = new pbRewardItemList();
        // The rewards are copied into a fresh list and posted whether or not an entry was added.
        itemList.reward_list.AddRange(ack.reward_list);
        KeyValuesUpdate kv = new KeyValuesUpdate("", itemList);
        MessageCenter.SendMessage("WaitResultCallBack", kv);
    }
}
