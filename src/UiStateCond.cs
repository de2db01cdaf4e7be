/*
 * Condition on a UI view's state; the parameters are the view name, then "Opening" or "Close".
 */
using System;
using UnityEngine;

public class UiStateCond : ICondition
{
    string state;    
    string view;
    BaseView baseV;
    public void init(GameStage _stage, string[] param)
    {
        if (param != null && param.Length >0)
        {
            view = param[0];
        }
        if (param != null && param.Length > 1)
        {
            state = param[1];
        }
    }

    public bool check()
    {
        baseV = PresenterMgr.Instance.GetView(view);
        // "Opening" passes once the view exists and IsOpenFinish is set. "Close" passes when the
        // view is absent or its State is Close. Any other state string fails, and the view is
        // looked up afresh on every check.
        if (state.Equals("Opening"))
        {
            if (baseV != null && baseV.IsOpenFinish)
            {
                return true;
            }
            return false;
        }
        else if (state.Equals("Close"))
        {
            if (baseV == null ||  baseV.State == ViewState.Close)
            {
                return true;
            }
            return false;
        }
        return false;
    }
}
