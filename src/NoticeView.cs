/*
 * Shows a reward notice. Each open wires the claim button and asks the presenter to check and send
 * its request; the rewards arrive later through the "GetRewardItem" message, which fills the list.
 * Leaving through the button runs the presenter's pending close callback once, then closes.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using DG.Tweening;
using protobuf;

public class NoticeView : BaseView
{
    /// <summary>
    /// Rewards from the last message. They are read by UpdateItem for each row and cleared on
    /// close.
    /// </summary>
    List<pbRewardItem> allReward;
    NoticePresent _present;
    public NoticeView(string name):base(name)
    { }

    
    public override bool Init(string name, Presenter pre)
    {
        _present = pre as NoticePresent;
        InitOnce();

        return base.Init(name, pre);
    }

    void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
        // This listener lives as long as the view and is removed only in Destroy, not on close.
        MessageCenter.AddMsgListener("GetRewardItem", InitRewardView);
    }
    void OnViewOpen(BaseView v)
    {
        Init();
    }
    void OnViewClose(BaseView v)
    {
        allReward = null;
    }

    void Init()
    {
        FGUIComp.GetChild("btn_get").onClick.Add(ClickExitBtn);

        _present.CheckSendMessage();
    }


    public void InitRewardView(KeyValuesUpdate kvu)
    {
        if (kvu.Values == null)
            return;
        allReward = kvu.Values as List<pbRewardItem>;
        GList lists = FGUIComp.GetChild("rewardlist").asList;
        lists.itemRenderer = UpdateItem;
        // Setting numItems makes the list call UpdateItem for each row.
        lists.numItems = allReward.Count;
    }
    void UpdateItem(int index, GObject obj)
    {
        LevelPresent p = PresenterMgr.Instance.GetPresenter<LevelPresent>("level");
        int[] itemNumber = new int[] { allReward[index].base_id.Value, allReward[index].num.Value};
        p.InitEnemyOrProp<int[]>(itemNumber, obj.asCom, BaseItemFlag.Prop, true);
    }



    void ClickBg()
    {
        if(_present.closeCallBack != null)
        {
            _present.closeCallBack(_present.closeParam);
            // Callback and parameter are cleared after the call so that it runs at most once.
            _present.closeCallBack = null;
            _present.closeParam = null;
        }
        Close();
    }


    void ClickExitBtn()
    {
        ClickBg();
    }

    public override void Destroy()
    {
        MessageCenter.RemoveMsgListener("GetRewardItem", InitRewardView);
        base.Destroy();
    }
}
