using System;
using System.Collections.Generic;
using protobuf;

public class NoticePresent : Presenter
{
    public override bool Open()
    {
        return true;
    }

    /// <summary>
    /// Called with closeParam when the notice is closed, then cleared.
    /// </summary>
    public Action<object> closeCallBack;

    public object closeParam;

    /// <summary>
    /// The rewards the notice shows next; null means the notice asks the server for its rewards.
    /// </summary>
    private List<pbRewardItem> _rewards;

    /// <summary>
    /// Opens the notice over rewards already granted.
    /// </summary>
    public void ShowRewards(List<pbRewardItem> rewards, Action<object> callBack = null, object param = null)
    {
        _rewards = new List<pbRewardItem>(rewards);
        OpenNotice(callBack, param);
    }

    /// <summary>
    /// Opens the notice over the rewards the server holds for the player (notice rewards, 7001).
    /// </summary>
    public void OpenNotice(Action<object> callBack = null, object param = null)
    {
        closeCallBack = callBack;
        closeParam = param;
        if (IsViewOpen(AllView.NoticeV))
        {
            CheckSendMessage();
            return;
        }
        OpenView(AllView.NoticeV);
    }

    /// <summary>
    /// Run by the open notice: rewards given to ShowRewards go to the view at once ("GetRewardItem");
    /// otherwise they are claimed from the server and the reply delivers them.
    /// </summary>
    public void CheckSendMessage()
    {
        if (_rewards != null)
        {
            List<pbRewardItem> rewards = _rewards;
            _rewards = null;
            MessageCenter.SendMessage("GetRewardItem", new KeyValuesUpdate("", rewards));
            return;
        }
        GetModel<NoticeModel>().C2S_NoticeReward();
    }
}
