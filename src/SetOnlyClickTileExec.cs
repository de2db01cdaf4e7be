/*
 * Forwards the tile index from the first parameter to MapGuide.SetOnliyClickTile when both
 * MapGuide and GameMap exist; a missing index is 0.
 */
using UnityEngine;

//设置指定Tile可以被点击，其他的取消点击状态
public class SetOnlyClickTileExec : IExec
{

    int tileIndex;
    public void init(GameStage _stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            int.TryParse(param[0], out tileIndex);
        }
    }

    public void exec()
    {
        if (MapGuide.Instance == null || GameMap.Instance == null)
        {
            return;
        }
        MapGuide.Instance.SetOnliyClickTile(tileIndex);
    }
}
