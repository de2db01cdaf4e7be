/*
 * Closes the UI view named by the first trigger parameter through PresenterMgr.
 */
using UnityEngine;

public class CloseUiExec : IExec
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
            // Any parameters after the name are copied in order, so ["bag","x","y"] gives par
            // ["x","y"].
            par = new string[param.Length - 1];
            for (int i = 0; i < par.Length; i++)
            {
                par[i] = param[i + 1];
            }
        }
    }

    public void exec()
    {

        PresenterMgr.Instance.CloseView(name);
    }
}
