/*
 * Opens a level's details by passing the first parameter as an id to ClickLvBtn on the "level"
 * view, and does nothing when that view is absent.
 */
using UnityEngine;

//打开关卡详情
public class OpenLevelInfoExec : IExec
{
    string id;
    public void init(GameStage _stage, string[] param)
    {
        if (param.Length > 0)
        {
            id = param[0];
        }
    }

    public void exec()
    {
        BaseView v = PresenterMgr.Instance.GetView("level");
        if (v == null)
        {
            return;
        }
        (v as LevelView).ClickLvBtn(id);
    }
}
