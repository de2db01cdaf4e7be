/*
 * Opens the UI view named by the first parameter and hands the remaining parameters to it through
 * SetParam.
 */
using UnityEngine;

public class OpenUiExec : IExec
{
    private string name;
    private string[] par;
    public void init(GameStage _stage, string[] param)
    {
        if (param.Length > 0)
        {
            name = param[0];
        }
        if (param.Length > 1)
        {
            par = new string[param.Length - 1];
            for (int i = 0; i < par.Length; i++)
            {
                par[i] = param[i + 1];
            }
        }
    }

    public void exec()
    {
        // An existing view is reopened through Open instead of being created again through
        // OpenView. Both paths pass false and the same par, which stays null when only a name is
        // given.
        BaseView view = PresenterMgr.Instance.GetView(name);
        if (view == null)
        {
            PresenterMgr.Instance.OpenView(name, false).SetParam(par);
        }
        else
        {
            view.Open(false).SetParam(par);
        }
    }
}
