using System.Collections.Generic;
using System.IO;
using protobuf;

public class LevelModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.LevelM; }
    }

    public void Init() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    //---------- data
    /// <summary>
    /// Level progress from the server; null until the dungeon data arrives after login.
    /// dungeon_list is kept ordered by level id.
    /// </summary>
    public pbDungeonData allDungeonData;

    /// <summary>
    /// The cleared levels of allDungeonData.dungeon_list by id.
    /// </summary>
    public Dictionary<int, pbDungeon> allLevelData = new Dictionary<int, pbDungeon>();

    //---------- net
    public const int DungeonData = 5001;      //关卡数据（全量或增量）
    public const int DungeonStart = 5002;     //关卡开始
    public const int ChapterBox = 5004;       //章节宝箱
    public const int IdleRewardShow = 5005;   //挂机奖励预览
    public const int IdleRewardTake = 5006;   //挂机奖励领取

    private int _levelId;
    private int _deckId;

    public void RegistNetMessage()
    {
        NetMessageManager.registMessage(DungeonData, "S2C_DungeonData", this);
        NetMessageManager.registMessage(DungeonStart, "S2C_DungeonStart", this);
        NetMessageManager.registMessage(ChapterBox, "S2C_ChapterBox", this);
        NetMessageManager.registMessage(IdleRewardShow, "S2C_ShowRewardItem", this);
        NetMessageManager.registMessage(IdleRewardTake, "S2C_GetRewardItem", this);
    }

    /// <summary>
    /// The first data replaces everything; later ones carry only what changed, their levels and
    /// chapter boxes merged by id.
    /// </summary>
    void S2C_DungeonData(pbDungeonData data)
    {
        if (allDungeonData == null)
        {
            allDungeonData = data;
        }
        else
        {
            Util.IncUpdateData(allDungeonData, data, false, true);
        }
        RebuildLevelData();
        MessageCenter.SendMessage("DungeonDataChange", new KeyValuesUpdate("", allDungeonData));
    }

    private void RebuildLevelData()
    {
        allDungeonData.dungeon_list.Sort((a, b) => a.id.GetValueOrDefault().CompareTo(b.id.GetValueOrDefault()));
        allLevelData.Clear();
        for (int i = 0; i < allDungeonData.dungeon_list.Count; i++)
        {
            pbDungeon d = allDungeonData.dungeon_list[i];
            allLevelData[d.id.GetValueOrDefault()] = d;
        }
    }

    /// <summary>
    /// Records a settled level: the best star count is kept; a level lost before its first clear
    /// (star 0) is not recorded.
    /// </summary>
    public void UpdateDungeon(int id, int star)
    {
        pbDungeon d;
        if (allLevelData.TryGetValue(id, out d))
        {
            if (star > d.star.GetValueOrDefault())
            {
                d.star = star;
            }
        }
        else if (star > 0)
        {
            d = new pbDungeon();
            d.id = id;
            d.star = star;
            allDungeonData.dungeon_list.Add(d);
            RebuildLevelData();
        }
        MessageCenter.SendMessage("DungeonDataChange", new KeyValuesUpdate("", allDungeonData));
    }

    /// <summary>
    /// The deck used when none is chosen: the stored default, else the first page.
    /// </summary>
    public int GetDefaultDeckId()
    {
        int deck = allDungeonData == null ? 0 : allDungeonData.defalut_deck_id.GetValueOrDefault();
        if (deck == 0)
        {
            TeamModel team = PresenterMgr.Instance.GetPresenter<TeamPresent>(AllView.TeamP).GetModel<TeamModel>();
            if (team.CardList != null && team.CardList.list.Count > 0)
            {
                deck = team.CardList.list[0].id.GetValueOrDefault();
            }
        }
        return deck;
    }

    //---------- start
    /// <summary>
    /// teamId 0 means the default deck. A restart (a guide level tried again) costs no vigor; any
    /// other start needs the level's vigor cost, or only the shortage tip is shown.
    /// </summary>
    public void C2S_DungeonStart(int id, int teamId, bool restart)
    {
        config_level cfg = null;
        Data.Levels.TryGetValue(id, out cfg);
        UserModel user = PresenterMgr.Instance.GetPresenter<UserPresent>(AllView.UserP).GetModel<UserModel>();
        if (!restart && cfg != null && user.GetVigor() < cfg.cost)
        {
            TipsManager.inst.ShowTipsByCode("not_enough_currency_" + (int)DXSubType.Vigor);
            return;
        }
        _levelId = id;
        _deckId = teamId == 0 ? GetDefaultDeckId() : teamId;
        pbDungeonStartReq req = new pbDungeonStartReq();
        req.dungeon_id = id;
        req.deck_id = _deckId;
        req.restart = restart ? 1 : 0;
        BinaryWriter writer = GameNetManager.BeginSend(DungeonStart, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
        Singleton<FightStatistics>.Instance.SetLevel(FightTypeDefine.Fight_Normal, _levelId, _deckId);
    }

    /// <summary>
    /// The deck of the start becomes the default (the fight reads its cards from it), then the fight
    /// map loads: the guide map for a guide level not cleared yet.
    /// </summary>
    void S2C_DungeonStart(object o = null)
    {
        allDungeonData.defalut_deck_id = _deckId;
        TGInterface.CoinChannel = EcoChannel.NormalFight;
        Singleton<TGInterface>.Instance.FightEnter(FightTypeDefine.Fight_Normal, _levelId);
        if (IsGuideLevel(_levelId))
        {
            GameMap.ChangeMap<MapGuide>().StartMap(_levelId);
        }
        else
        {
            GameMap.ChangeMap<MapFight>().StartMap(_levelId);
        }
    }

    private bool IsGuideLevel(int id)
    {
        config_level cfg = null;
        if (!Data.Levels.TryGetValue(id, out cfg) || cfg.trigger_guide == null || cfg.trigger_guide.Length == 0)
        {
            return false;
        }
        pbDungeon d;
        return !allLevelData.TryGetValue(id, out d) || d.star.GetValueOrDefault() <= 0;
    }

    //---------- chapter box
    public void C2S_ChapterBox(int chapter, int index)
    {
        pbChapterBoxReq req = new pbChapterBoxReq();
        req.chapter_id = chapter;
        req.index = index;
        BinaryWriter writer = GameNetManager.BeginSend(ChapterBox, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
        TGInterface.CoinChannel = EcoChannel.StarReward;
    }

    /// <summary>
    /// Boxes are claimed in order, so a chapter keeps only how many are claimed. The rewards are
    /// shown in the notice.
    /// </summary>
    void S2C_ChapterBox(pbChapterBoxAck ack)
    {
        int chapter = ack.chapter_id.GetValueOrDefault();
        int index = ack.index.GetValueOrDefault();
        pbKv kv = GetChapterBox(chapter);
        if (kv == null)
        {
            kv = new pbKv();
            kv.key = chapter;
            kv.value = index;
            allDungeonData.chapter_list.Add(kv);
        }
        else if (index > kv.value.GetValueOrDefault())
        {
            kv.value = index;
        }
        config_chapter_star box = null;
        if (Data.Chapter_stars.TryGetValue(new ChapterStar(chapter, index), out box))
        {
            Singleton<TGInterface>.Instance.FlagReward(box.star, chapter);
        }
        MessageCenter.SendMessage("GetChapterBoxReward", new KeyValuesUpdate("", ack));
        PresenterMgr.Instance.GetPresenter<NoticePresent>(AllView.NoticeP).ShowRewards(ack.reward_list);
    }

    /// <summary>
    /// The claimed-box entry of a chapter (key chapter id, value boxes claimed), or null.
    /// </summary>
    public pbKv GetChapterBox(int chapter)
    {
        if (allDungeonData == null)
        {
            return null;
        }
        for (int i = 0; i < allDungeonData.chapter_list.Count; i++)
        {
            if (allDungeonData.chapter_list[i].key == chapter)
            {
                return allDungeonData.chapter_list[i];
            }
        }
        return null;
    }

    //---------- idle reward
    /// <summary>
    /// Asks what the idle time has earned so far; the answer comes as "IdleReward".
    /// </summary>
    public void C2S_ShowRewardItem()
    {
        GameNetManager.BeginSend(IdleRewardShow, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    void S2C_ShowRewardItem(pbRewardItemList list)
    {
        MessageCenter.SendMessage("IdleReward", new KeyValuesUpdate("", list));
    }

    public void C2S_GetRewardItem()
    {
        GameNetManager.BeginSend(IdleRewardTake, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
        TGInterface.CoinChannel = EcoChannel.TimeReward;
    }

    /// <summary>
    /// The claim time restarts the idle count; "IdleGetReward" closes the idle popup and the rewards
    /// are shown in the notice.
    /// </summary>
    void S2C_GetRewardItem(pbIdleRewardAck ack)
    {
        int last = allDungeonData.idle_rewards_take_ts.GetValueOrDefault();
        int now = ack.take_ts ?? TimeManager.Instance.ServerTimeStamp;
        int seconds = System.Math.Min(now - last, Data.Constant.idle_max_time);
        int coin = 0;
        for (int i = 0; i < ack.reward_list.Count; i++)
        {
            if (ack.reward_list[i].base_id == (int)DXSubType.Gold)
            {
                coin += ack.reward_list[i].num.GetValueOrDefault();
            }
        }
        Singleton<TGInterface>.Instance.HangReward(seconds, coin);
        allDungeonData.idle_rewards_take_ts = now;
        MessageCenter.SendMessage("IdleGetReward", new KeyValuesUpdate("", ack));
        PresenterMgr.Instance.GetPresenter<NoticePresent>(AllView.NoticeP).ShowRewards(ack.reward_list);
    }
}
