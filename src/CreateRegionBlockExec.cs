/*
 * Turns a trigger into a MapFight call that either shows a region block for a troop at a tile and
 * map or hides the guide region block.
 */
using UnityEngine;
//战斗引导：显示或者隐藏战斗区域引导
/*
 * 参数：TroopsId，X，Y，Map
 */
public class CreateRegionBlockExec : IExec
{
    private int troopId;
    private int tilex;
    private int tiley;
    private int map;
    private bool isGuide;
    public void init(GameStage _stage, string[] param)
    {
        if (param == null)
        {
            return;
        }

        if (param.Length > 0)
        {
            int.TryParse(param[0], out troopId);
        }
        if (param.Length > 1)
        {
            int.TryParse(param[1], out tilex);
        }
        if (param.Length > 2)
        {
            int.TryParse(param[2], out tiley);
        }
        if (param.Length > 3)
        {
            int.TryParse(param[3], out map);
        }
        if (param.Length > 4)
        {
            // bool.TryParse accepts "true" or "false" in any letter case; any other text, or no
            // fifth parameter, leaves isGuide false.
            bool.TryParse(param[4], out isGuide);
        }
    }

    public void exec()
    {
        if (MapFight.Instance == null)
        {
            return;
        }
        // A troop id of 0 or below, including an absent or non-numeric first parameter, selects
        // hiding instead of showing.
        if (troopId > 0)
        {
            MapFight.Instance.ShowGuideRegionBlock(troopId, tilex, tiley, map, isGuide);
        }
        else
        {
            MapFight.Instance.HideGuideRegionBlock();
        }
    }
}
