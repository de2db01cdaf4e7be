/*
 * Trigger condition comparing the player's account level strictly with a configured level using
 * ">" or "<"; any other operator gives false.
 */
using System;
using UnityEngine;

public class LvCond : ICondition
{
    private string cond;
    private int lv;
    UserModel um;

    public void init(GameStage _stage, string[] param)
    {
        um = PresenterMgr.Instance.GetPresenter<UserPresent>("user").GetModel<UserModel>();
        if (param.Length > 0)
        {
            cond = param[0];
        }
        if (param.Length > 1) int.TryParse(param[1], out lv);
    }

    public bool check()
    {
        // cond is set only when init received at least one param, and check relies on it being
        // set.
        if (cond.Equals(">"))
        {
            if (um.userInfo.lv.Value > lv)
            {
                return true;
            }
        }
        else if (cond.Equals("<"))
        {
            if (um.userInfo.lv.Value < lv)
            {
                return true;
            }
        }
        return false;
    }
}
