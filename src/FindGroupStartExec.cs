/*
 * Rebuilds guide state for one guide group on the views that PresenterMgr currently returns, after
 * first closing the view named "guide". The group id comes from the first parameter and defaults
 * to 0.
 */
using UnityEngine;

//找到引导那边的触发器，执行指定引导组的开始触发
public class FindGroupStartExec : IExec
{
    private int groupId;
    public void init(GameStage stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            int.TryParse(param[0], out groupId);
        }

    }

    public void exec()
    {
        //先关闭原先的view，然后再重新构建view
        PresenterMgr.Instance.CloseView("guide");
        foreach (var item in PresenterMgr.Instance.GetAllViews())
        {
            Singleton<GuideManager>.Instance.InitGuide(item.FGUIComp, item, groupId);
        }
    }
}
