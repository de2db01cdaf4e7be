/*
 * Passes source and target tile indices, the first and second parameters, to
 * MapGuide.SetOnlyTileToTile when MapGuide and GameMap both exist. Absent or non-numeric indices
 * become 0, so ["3"] gives tile 3 to tile 0.
 */
using UnityEngine;

//设置只允许从fromtile到totile的操作
public class SetOnlyTileToTileExec : IExec
{
    private int fromTileIndex;
    private int toTileIndex;

    public void init(GameStage _stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            int.TryParse(param[0], out fromTileIndex);
        }
        if (param.Length > 1)
        {
            int.TryParse(param[1], out toTileIndex);
        }
    }

    public void exec()
    {
        if (MapGuide.Instance == null || GameMap.Instance == null)
        {
            return;
        }
        MapGuide.Instance.SetOnlyTileToTile(fromTileIndex, toTileIndex);
    }
}
