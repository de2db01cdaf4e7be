/*
 * Forwards a hero id and a tile index, the first and second parameters, to
 * MapGuide.SetOnlyHeroAtTile. It checks only that MapGuide.Instance exists, and missing values are
 * 0.
 */
using UnityEngine;

//将一个英雄的令牌移动到一个指定Tile上
public class SetOnlyHeroAtTileExec : IExec
{
    private int heroId;
    private int tileIndex;

    public void init(GameStage _stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            int.TryParse(param[0], out heroId);
        }
        if (param.Length > 1)
        {
            int.TryParse(param[1], out tileIndex);
        }
    }

    public void exec()
    {
        if (MapGuide.Instance == null)
        {
            return;
        }
        MapGuide.Instance.SetOnlyHeroAtTile(heroId, tileIndex);
    }
}
