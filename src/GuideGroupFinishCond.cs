/*
 * Trigger condition that is true once the guide model's group list contains the configured group
 * id. param must be non-null, and with no params the id stays 0.
 */
using System;
using UnityEngine;
using System.Linq;

public class GuideGroupFinishCond : ICondition
{
    private int groupId;//引导组id
    GuideModel gm;

    public void init(GameStage _stage, string[] param)
    {
        gm = PresenterMgr.Instance.GetPresenter<GuidePresent>("guide").GetModel<GuideModel>();
        if (param.Length > 0) int.TryParse(param[0], out groupId);
    }

    public bool check()
    {
        if (gm.allGuideData.group_list.Contains(groupId))
        {
            return true;
        }
        return false;
    }
}
