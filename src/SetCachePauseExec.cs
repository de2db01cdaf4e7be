/*
 * Sets MapGuide's cachePauseGuide.IsGuide from the first parameter: 1 gives true, anything else
 * false; MapGuide and GameMap must both exist.
 */
using UnityEngine;

//将暂停状态给缓存
public class SetCachePauseExec : IExec
{
    int _pasue;
    public void init(GameStage _stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            int.TryParse(param[0],out _pasue);
        }
    }

    public void exec()
    {
        if (MapGuide.Instance == null || GameMap.Instance == null)
        {
            return;
        }
        MapGuide.Instance.cachePauseGuide.IsGuide = _pasue == 1 ? true : false;
    }
}
