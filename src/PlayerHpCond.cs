/*
 * Condition comparing the first player's Hp with a number; the first parameter is the operator,
 * ">" or "<", and the second is the value.
 */
using UnityEngine;

public class PlayerHpCond : ICondition
{
    GameStage stage;

    string cod;
    int value;

    public void init(GameStage _stage, string[] param)
    {
        stage = _stage;
        if (param != null && param.Length > 0)
        {
            cod = param[0];
        }
        if (param != null && param.Length > 1)
        {
            int.TryParse(param[1],out value);
        }
    }

    public bool check()
    {
        if (stage == null)
        {
            return false;
        }

        // Comparisons are strict, and any other operator string such as ">=" fails: with
        // [">","50"] the check passes at Hp 51 but not at Hp 50.
        if (cod == ">")
        {
            if (stage.player[0].Hp > value)
            {
                return true;
            }
        }
        else if (cod == "<")
        {
            if (stage.player[0].Hp < value)
            {
                return true;
            }
        }
        return false;
    }
}
