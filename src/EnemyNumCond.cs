/*
 * Trigger condition that compares the stage's enemy count with a fixed number using a strict ">"
 * or "<"; any other operator text, or a missing stage, gives false.
 */
using UnityEngine;

public class EnemyNumCond : ICondition
{
    GameStage stage;
    string cod;//条件 >
    int value;//数量
    int count;
    public void init(GameStage _stage, string[] param)
    {
        stage = _stage;
        if (param != null && param.Length > 0) cod = param[0];
        if (param != null && param.Length > 1) int.TryParse(param[1], out value);
    }

    public bool check()
    {
        if (stage == null)
        {
            return false;
        }

        // The count is read fresh on each call, so the result follows the live enemy count.
        count = stage.GetEnemyCount();

        if (cod == ">")
        {
            if (count > value)
            {
                return true;
            }
            return false;
        }
        else if (cod == "<")
        {
            if (count < value)
            {
                return true;
            }
            return false;
        }
        return false;
    }
}
