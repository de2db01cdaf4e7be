/*
 * Passes a flag to MapGuide.SetUserCantCancelFightTimeStop: a first parameter of 1 means true,
 * anything else, including none, means false; it requires both MapGuide and GameMap instances.
 */
using UnityEngine;

//设置是否可以撤销战斗
public class SetCancelFightTimeExec : IExec
{

    int _cantCancel;
    public void init(GameStage _stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            int.TryParse(param[0], out _cantCancel);
        }
    }

    public void exec()
    {
        if (MapGuide.Instance == null || GameMap.Instance == null)
        {
            return;
        }
        MapGuide.Instance.SetUserCantCancelFightTimeStop(_cantCancel == 1 ? true : false);
    }
}
