/*
 * Renders the end-of-battle screen from a ResultParam passed as Param. InitData chooses by the
 * level's subtype. A won level shows fireworks, the star transition, time, kills, rewards and a
 * next button. A lost level shows a tip that changes on click. A challenge tallies kills and
 * scores per enemy type and lets hooks on the "challenge" transition count each row up. Exit, next
 * and retry all end the map; next and retry first tell the level presenter which level to open.
 */
using protobuf;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Battle outcome handed to ResultView as its Param. strar is the star count, and for a normal
/// level zero means a loss; time is in seconds; killEnemys maps enemy config id to kill count;
/// reward must be set for a challenge result.
/// </summary>
public class ResultParam
{
    public int strar;
    public int time;
    public int enemyCount;
    public pbRewardItemList reward;
    public Dictionary<int, int> killEnemys;
    public int levelId;
}

public class ResultView : BaseView
{

    ResultParam resultParam;
    Controller _controller;
    /// <summary>
    /// Position used by ScrollStrengthTips; it keeps its value across opens.
    /// </summary>
    int index;

    /// <summary>
    /// Challenge difficulty: levelId minus a fixed base, used as a 1-based index into challenge_hp.
    /// </summary>
    int _dif;
    /// <summary>
    /// Per-group score totals and kill counts, filled by InitChallengeResult and shown by
    /// OnTransitionHook.
    /// </summary>
    int _score1;
    int _score2;
    int _score3;
    int _num1;
    int _num2;
    int _num3;
    config_level _level;
    ResultPresent _present;
    int curTipId;
    public ResultView(string name) : base(name)
    { }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre as ResultPresent;
        InitOnce();
        return base.Init(name, pre);
    }

    void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }
    void OnViewOpen(BaseView v)
    {
        Init();
    }
    void OnViewClose(BaseView v)
    {
        TimeManager.Instance.RemoveTimer("ScrollTips");
    }

    void Init()
    {
        resultParam = Param as ResultParam;
        FGUIComp.GetChild("win_btnlist").asList.GetChild("quit").onClick.Add(ClickExitBtn);
        FGUIComp.GetChild("lose_btnlist").asList.GetChild("quit").onClick.Add(ClickExitBtn);
        FGUIComp.GetChild("win_btnlist").asList.GetChild("next").onClick.Add(ClickNextLevelBtn);
        FGUIComp.GetChild("lose_btnlist").asList.GetChild("retry").onClick.Add(ClickRetryBtn);
        FGUIComp.GetChild("tips").onClick.Add(ClickChangeTip);
        _controller = FGUIComp.GetController("status");

        InitData();
    }

    /// <summary>
    /// Returns without rendering when Param is not a ResultParam. A level result splits on strar
    /// &gt; 0 into the win and loss renders, and each reports the end to FightStatistics. A
    /// challenge selects controller state 2 and always reports a win with zero stars. Other
    /// subtypes render nothing.
    /// </summary>
    public void InitData()
    {
        if (resultParam == null)
            return;
        DXSubType dxsubType = GameUtil.GetSubType(resultParam.levelId);
        if (dxsubType == DXSubType.Level)
        {   //关卡逻辑
            if (resultParam.strar > 0)
            {
                InitSuccessRender();
                Singleton<FightStatistics>.Instance.FightEnd((int)FightEnd.FightWin, resultParam.time, resultParam.strar);
            }
            else
            {
                InitFailRender();
                Singleton<FightStatistics>.Instance.FightEnd((int)FightEnd.FightFail, resultParam.time, 0);
            }
        }
        else if (dxsubType == DXSubType.Challenge)
        {   //挑战逻辑
            _controller.selectedIndex = 2;
            InitChallengeResult();
            Singleton<FightStatistics>.Instance.FightEnd((int)FightEnd.FightWin, resultParam.time, 0);
        }
    }

    /// <summary>
    /// Win screen: the fireworks effect loads asynchronously into the "firework" graph, which is
    /// disposed three seconds after it appears. The star transition name is "win" plus the
    /// two-digit star count, so 2 stars plays "win02".
    /// </summary>
    void InitSuccessRender()
    {
        GGraph holder = FGUIComp.GetChild("firework").asGraph;
        ResMgr.Instance.LoadGameObject("Fx_ui_fight_victory_fireworks", (rs) =>
        {
            rs.transform.localScale = Vector3.one;
            var goWrapper = new GoWrapper(rs);
            holder.SetNativeObject(goWrapper);
            GTween.DelayedCall(3).OnComplete(() =>
            {
                holder.Dispose();
            });
        }, null);
        if (MapGuide.Instance == null)
        {
            FGUIComp.GetTransition("win" + string.Format("{0:D2}", resultParam.strar)).Play();
        }
        else
        {
            // With a guide active, the same transition is played with explicit timing arguments
            // instead of the default full play.
            FGUIComp.GetTransition("win" + string.Format("{0:D2}", resultParam.strar)).Play(1, 0, 3, 3, null);
        }
        FGUIComp.GetController("status").SetSelectedIndex(0);
        string[] time = GameUtil.SecondToTime(resultParam.time, false);
        FGUIComp.GetChild("checkpointtimenum").text = time[1] + ":" + time[2];
        FGUIComp.GetChild("killnum").text = resultParam.enemyCount+"";

        GList rewardList = FGUIComp.GetChild("rewardlist").asList;
        rewardList.itemRenderer = UpdateReward;
        if (resultParam.reward != null && resultParam.reward.reward_list != null)
        {
            rewardList.numItems = resultParam.reward.reward_list.Count;
        }


        GList starList = FGUIComp.GetChild("starflaglist").asList;
        starList.itemRenderer = UpdateStar;
        starList.numItems = 3;

        var levelId = MapFight.Instance.LevelId;
        levelId = Data.Levels[levelId].nextid;
        // The next button is shown only when the current map level's nextid is above zero.
        if(levelId > 0) {
            FGUIComp.GetChild("win_btnlist").asList.GetChild("next").visible = true;
        } else {
            FGUIComp.GetChild("win_btnlist").asList.GetChild("next").visible = false;
        }
    }

    void InitFailRender()
    {
        FGUIComp.GetController("status").SetSelectedIndex(1);
        ClickChangeTip();
    }

    /// <summary>
    /// Advances to the next tip entry and wraps to the first: with 3 children the index goes 0, 1,
    /// 2, 0.
    /// </summary>
    void ScrollStrengthTips(object o)
    {
        index++;
        GList tips = FGUIComp.GetChild("tips").asList;
        if(index >= tips._children.Count)
        {
            index = 0;
        }
        tips.ScrollToView(index);
    }

    void UpdateReward(int index, GObject obj)
    {
        int itemId = resultParam.reward.reward_list[index].base_id.Value;
        obj.asCom.GetChild("icon_prop").asLoader.url = Data.Items[itemId].icon;
        obj.asCom.GetChild("propnum01").text = resultParam.reward.reward_list[index].num.Value + "";
    }

    /// <summary>
    /// Slots below the star count take state 0 and the rest take state 1: with 2 stars, slots 0 and
    /// 1 get 0 and slot 2 gets 1.
    /// </summary>
    void UpdateStar(int index, GObject obj)
    {
        if(resultParam.strar > index)
        {
            obj.asCom.GetController("status").SetSelectedIndex(0);
        }
        else
        {
            obj.asCom.GetController("status").SetSelectedIndex(1);
        }
    }

    //挑战关卡结算界面
    void InitChallengeResult()
    {
        // Hooks the labels line1 to line4 and total on the "challenge" transition; each label
        // calls OnTransitionHook, which animates that row when the transition reaches it.
        Transition challenge = FGUIComp.GetTransition("challenge");
        for (int i = 0; i < 4; i++) {
            challenge.SetHook("line" + (i + 1), OnTransitionHook);
        }
        challenge.SetHook("total", OnTransitionHook);
        FGUIComp.GetChild("quit").asList.GetChildAt(0).onClick.Add(ClickExitBtn);

        //挑战等级
        _level = Data.Levels[resultParam.levelId];
        // Read as challenge_hp[_dif - 1], so the level id must be at least one above the base.
        _dif = resultParam.levelId - 16100000;

        //分数
        _score1 = 0;
        _score2 = 0;
        _score3 = 0;
        //杀怪数量
        _num1 = 0;
        _num2 = 0;
        _num3 = 0;
        // Kills are grouped by the enemy's c_type: 2 goes to the first group, 1 to the second,
        // anything else to the third. Ids missing from Data.Enemys are skipped. Three kills of an
        // enemy worth 10 with c_type 2 add 30 to _score1 and 3 to _num1.
        foreach(var kv in resultParam.killEnemys)
        {
            config_enemy enemyCfg = null;
            if(Data.Enemys.TryGetValue(kv.Key, out enemyCfg))
            {
                if(enemyCfg.c_type == 2)
                {
                    _score1 += enemyCfg.score * kv.Value;
                    _num1 += kv.Value;
                }else if(enemyCfg.c_type == 1)
                {
                    _score2 += enemyCfg.score * kv.Value;
                    _num2 += kv.Value;
                }
                else
                {
                    _score3 += enemyCfg.score * kv.Value;
                    _num3 += kv.Value;
                }
            }
        }

        // Every counter starts at "0" so the hooks can count up from it.
        FGUIComp.GetChild("flagnum").text = "0";
        FGUIComp.GetChild("money01").text = "0";

        FGUIComp.GetChild("boss01num").text = "0";
        FGUIComp.GetChild("money02").text = "0";

        FGUIComp.GetChild("boss02num").text = "0";
        FGUIComp.GetChild("money03").text = "0";

        FGUIComp.GetChild("boss03num").text = "0";
        FGUIComp.GetChild("money04").text = "0";

        //奖励道具 reward_list.num  reward_list.base_id
        var list = FGUIComp.GetChild("rewardlist02").asList;
        // Rows are drawn with a count of "0"; the real amounts count up in the "total" hook.
        list.itemRenderer += OnRenderRewardItem;
        list.numItems = resultParam.reward.reward_list.Count;
    }

    private void OnRenderRewardItem(int ind, GObject item)
    {
        var list = item.asCom;
        var reward = resultParam.reward.reward_list[ind];
        list.GetChild("icon_prop").asLoader.url = Data.Items[reward.base_id.Value].icon;
        list.GetChild("propnum01").asTextField.text = "0";
    }

    //动画函数回调
    private void OnTransitionHook(string label)
    {
        // Each row's score is its total divided by the level's challenge_score_coeffcient in
        // floating point, then truncated: a _score1 of 30 with a coefficient of 4 gives 7.
        int score = 0;
        if (label == "line1")
        {
            //旗子
            GObject text = FGUIComp.GetChild("flagnum");
            NumChangeEffect ef = NumChangeEffect.Get();
            ef.Init(text, false, 0.06f, 0.05f);
            ef.SetValue(resultParam.strar);

            //积分
            GObject text2 = FGUIComp.GetChild("money01");
            // Flag score is stars times the difficulty's challenge_hp entry, over the coefficient:
            // 2 stars, an entry of 50 and a coefficient of 4 give 25.
            score = (int)(((float)(resultParam.strar * Data.Constant.challenge_hp[_dif - 1])) / _level.challenge_score_coeffcient);
            text2.text = "0";
            NumChangeEffect ef2 = NumChangeEffect.Get();
            ef2.Init(text2, false, 0.06f, 0.05f);
            ef2.SetValue(score);
        }
        else if (label == "line2")
        {
            //第一种
            GObject text = FGUIComp.GetChild("boss01num");
            NumChangeEffect ef = NumChangeEffect.Get();
            ef.Init(text, false, 0.06f, 0.05f);
            ef.SetValue(_num1);

            //积分
            GObject text2 = FGUIComp.GetChild("money02");
            score = (int)((float)_score1 / _level.challenge_score_coeffcient);
            NumChangeEffect ef2 = NumChangeEffect.Get();
            ef2.Init(text2, false, 0.06f, 0.05f);
            ef2.SetValue(score);
        }
        else if (label == "line3")
        {
            //第二种
            GObject text = FGUIComp.GetChild("boss02num");
            NumChangeEffect ef = NumChangeEffect.Get();
            ef.Init(text, false, 0.06f, 0.05f);
            ef.SetValue(_num2);

            //积分
            GObject text2 = FGUIComp.GetChild("money03");
            score = (int)((float)_score2 / _level.challenge_score_coeffcient);
            NumChangeEffect ef2 = NumChangeEffect.Get();
            ef2.Init(text2, false, 0.06f, 0.05f);
            ef2.SetValue(score);
        }
        else if (label == "line4")
        {
            //第三种
            GObject text = FGUIComp.GetChild("boss03num");
            NumChangeEffect ef = NumChangeEffect.Get();
            ef.Init(text, false, 0.06f, 0.05f);
            ef.SetValue(_num3);

            //积分
            GObject text2 = FGUIComp.GetChild("money04");
            score = (int)((float)_score3 / _level.challenge_score_coeffcient);
            NumChangeEffect ef2 = NumChangeEffect.Get();
            ef2.Init(text2, false, 0.06f, 0.05f);
            ef2.SetValue(score);
        }
        else if (label == "total")
        {
            //道具
            var list = FGUIComp.GetChild("rewardlist02").asList;
            // Row i is matched to reward_list[i], because the list was built from that same reward
            // list.
            for (int i = 0; i < list.numItems; i++)
            {
                var item = list.GetChildAt(i).asCom;
                var reward = resultParam.reward.reward_list[i];

                GTextField text = item.GetChild("propnum01").asTextField;
                NumChangeEffect ef = NumChangeEffect.Get();
                ef.Init(text, false, 0.06f, 0.05f);
                ef.SetValue(reward.num.Value);
            }

        }
    }

    /// <summary>
    /// Every exit path ends the map; next and retry only preset the level to open.
    /// </summary>
    void ClickExitBtn()
    {
        GameMap.Instance.EndMap();
    }

    /// <summary>
    /// Asks for the level-fail tip that follows curTipId and shows its localized text, or clears
    /// the text if that id has no config.
    /// </summary>
    void ClickChangeTip()
    {
        curTipId = Data.GetTipValue((int)TipType.levelFail, curTipId);
        config_tips tipCfg = null;
        if(Data.Tipss.TryGetValue(curTipId, out tipCfg))
        {
            FGUIComp.GetChild("tips").asTextField.text = Data.GetLanguage(tipCfg.des);
        }
        else
        {
            FGUIComp.GetChild("tips").asTextField.text = "";
        }
    }

    //右下角继续战斗
    void ClickNextLevelBtn()
    {
        // The next level comes from the current map level's nextid and is stored in
        // LevelPresent._openLevel before the map ends.
        int levelId = MapFight.Instance.LevelId;
        levelId = Data.Levels[levelId].nextid;
        PresenterMgr.Instance.GetPresenter<LevelPresent>("level")._openLevel = levelId;
        ClickExitBtn();
    }

    //右下角继续
    void ClickRetryBtn()
    {
        int levelId = MapFight.Instance.LevelId;
        PresenterMgr.Instance.GetPresenter<LevelPresent>("level")._openLevel = levelId;
        ClickExitBtn();
    }
}
