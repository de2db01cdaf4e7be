/*
 * An idle reward popup. When it opens, it registers the "IdleReward" and "IdleGetReward" message
 * listeners and a one-second timer, and closing removes all three. Init asks the server for the
 * reward list, and the reply comes in as "IdleReward" and fills the list. The timer shows the time
 * since rewards were last collected. Claiming sends a request, and its "IdleGetReward" reply
 * closes the view.
 */
using UnityEngine;
using FairyGUI;
using protobuf;
using System.Linq;

public class LevelOffLineView : BaseView
{
    private pbRewardItemList rewards;
    private GTextField timeField;
    /// <summary>
    /// The server timestamp of the last collection, or 0 when the server sent none.
    /// </summary>
    private int lastRewardTime;
    private Presenter _present;

    public LevelOffLineView(string name) : base(name)
    {
    }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre;
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce()
    {
        this.ViewOpenEvent += OnViewOpen;
        this.ViewCloseEvent += OnViewClose;
    }

    private void OnViewOpen(BaseView v)
    {
        MessageCenter.AddMsgListener("IdleReward", InitAllReward);
        MessageCenter.AddMsgListener("IdleGetReward", GetRewardCallBack);
        TimeManager.Instance.GetTimer("IdleRewardTime").RegistCallBack(1f, 0, UpdateTotalTime, null, true);
        Init();
        // Called once directly so the clock is filled in before the first timer tick.
        UpdateTotalTime(null);
    }

    private void OnViewClose(BaseView v)
    {
        MessageCenter.RemoveMsgListener("IdleReward", InitAllReward);
        MessageCenter.RemoveMsgListener("IdleGetReward", GetRewardCallBack);
        TimeManager.Instance.RemoveTimer("IdleRewardTime");
    }

    private void Init()
    {
        timeField = FGUIComp.GetChild("time").asTextField;
        FGUIComp.GetChild("btn_get").onClick.Add(ClickGetReward);
        FGUIComp.GetChild("btn_get").asButton.GetController("status").SetSelectedIndex(1);
        FGUIComp.GetChild("btn_close").onClick.Add(ClickBackBtn);
        FGUIComp.GetChild("mask").onClick.Add(ClickBackBtn);

        LevelModel model = _present.GetModel<LevelModel>();
        model.C2S_ShowRewardItem();
        lastRewardTime = model.allDungeonData.idle_rewards_take_ts == null ?
             0 : model.allDungeonData.idle_rewards_take_ts.Value ;
        InitLevelInfo();
    }

    private void UpdateTotalTime(object o)
    {
        // Seconds since the last collection: a collection at 1000 with the current time 4661 gives
        // 3661, shown as 01:01:01.
        int time = TimeManager.Instance.ServerTimeStamp - lastRewardTime;
        System.TimeSpan span;
        // Once the cap is passed, the time shown is clamped to idle_max_time, the "full" page is
        // selected and the timer is removed, so the text stops changing.
        if (time > Data.Constant.idle_max_time)
        {//挂机奖励已满
            FGUIComp.GetController("full").SetSelectedIndex(1);
            time = Data.Constant.idle_max_time;
            span = TimeManager.SecondsToTimeSpan(time);
            timeField.text = string.Format("{0:D2}", span.Hours)
               + ":" + string.Format("{0:D2}", span.Minutes)
               + ":" + string.Format("{0:D2}", span.Seconds);
            TimeManager.Instance.RemoveTimer("IdleRewardTime");
        }
        else
        {//挂机奖励未满
            FGUIComp.GetController("full").SetSelectedIndex(0);
            span = TimeManager.SecondsToTimeSpan(time);
            timeField.text = string.Format("{0:D2}", span.Hours)
                + ":" + string.Format("{0:D2}", span.Minutes)
                + ":" + string.Format("{0:D2}", span.Seconds);
        }
    }

    private void InitAllReward(KeyValuesUpdate kvu = null)
    {
        // kvu.Values must be a pbRewardItemList. The renderer is assigned before the count so the
        // items render with it.
        rewards = kvu.Values as pbRewardItemList;
        GList rewardList = FGUIComp.GetChild("rewardlist").asList;
        rewardList.itemRenderer = UpdateReward;
        rewardList.numItems = rewards.reward_list.Count;
        rewardList.draggable = false;
    }

    private void UpdateReward(int index, GObject obj)
    {
        // Each icon is looked up in Data.Items by the reward's base id.
        obj.asCom.GetChild("icon_prop").asLoader.url = Data.Items[rewards.reward_list[index].base_id.Value].icon;
        obj.asCom.GetChild("propnum01").text = rewards.reward_list[index].num.Value + "";
    }

    private void InitLevelInfo()
    {
        int idle_coin = 0;
        LevelModel levModel = _present.GetModel<LevelModel>();
        int[][] _idle_rewards = null;
        // The rate comes from the idle rewards of the last dungeon in dungeon_list, or from the
        // starting constant when the list is empty.
        if (levModel.allDungeonData.dungeon_list.Count > 0)
        {
            pbDungeon temp = levModel.allDungeonData.dungeon_list.Last();
            _idle_rewards = Data.Levels[temp.id.Value].idle_fix_rewards;
        }
        else
        {
            _idle_rewards = Data.Constant.idle_init_fix_rewards;
        }

        for (int i = 0; i < _idle_rewards.Length; i++)
        {
            // The first row whose type column is 2 gives the amount. If no row matches, the output
            // shown is 0.
            if (_idle_rewards[i][0] == 2)
            {
                idle_coin = _idle_rewards[i][1];
                break;
            }
        }

        // This is integer division: with idle_output_freq at 10 the factor is 6, so an amount of 5
        // shows 30. A frequency above 60 gives a factor of 0.
        var reward = idle_coin * (60 / Data.Constant.idle_output_freq);
        FGUIComp.GetChild("produce").text = reward.ToString();
    }

    private void ClickBackBtn()
    {
        Close();
    }

    private void ClickGetReward()
    {
        // Reports the button press to TGInterface before sending the claim request.
        Singleton<TGInterface>.Instance.ClickButton(UIButtonID.HangupReward);
        _present.GetModel<LevelModel>().C2S_GetRewardItem();
    }

    private void GetRewardCallBack(KeyValuesUpdate kvu)
    {
        Close();
    }
}
