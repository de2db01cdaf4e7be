/*
 * Trigger condition that is true while the fight view reports its battle menu open; it is false
 * until that view exists, and the view is cached once found.
 */
using UnityEngine;

public class OpenBattleMenuCond : ICondition
{
    FightPresent fp;
    BaseView fv;

    public void init(GameStage _stage, string[] param)
    {
        fp = PresenterMgr.Instance.GetPresenter<FightPresent>("fight");
    }

    public bool check()
    {
        if (fv == null)
        {
            fv = fp.GetView("fight");
            if (fv == null)
            {
                return false;
            }
        }

        return (fv as FightView).isOpenBattleMenu();
    }
}
