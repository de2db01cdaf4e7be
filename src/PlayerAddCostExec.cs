/*
 * Adds the first parameter as cost to the first player of the stage given to init; both that stage
 * and MapFight.Instance must exist.
 */
using UnityEngine;

//英雄添加花费
public class PlayerAddCostExec : IExec
{
    private GameStage curStage;
    private int num;
    public void init(GameStage stage, string[] param)
    {
        curStage = stage;
        if (param != null && param.Length > 0)
        {
            // A missing or non-numeric value leaves num at 0.
            int.TryParse(param[0], out num);
        }
    }

    public void exec()
    {
        if (MapFight.Instance == null)
        {
            return;
        }
        if (curStage == null)
        {
            return;
        }
        curStage.player[0].AddCost(num, true);
    }
}
