/*
 * Trigger condition on MapFight's cached pause flag: a param of 1 needs the flag set, and any
 * other value (default 0) needs it clear; without a MapFight the result is false.
 */
using UnityEngine;

public class FightTimePauseCond : ICondition
{
    int cod = 0; //1暂停

    public void init(GameStage _stage, string[] param)
    {
        if (param != null && param.Length > 0) int.TryParse(param[0], out cod);
    }

    public bool check()
    {
        if (MapFight.Instance == null) return false;

        if (cod == 1)
        {
            if (MapFight.Instance.isCachePause)
            {
                return true;
            }
        }
        else
        {
            if (!MapFight.Instance.isCachePause)
            {
                return true;
            }
        }
        return false;
    }
}
