/*
 * Trigger condition that is true once the stage is a FightStage reporting all its stages finished;
 * any other stage gives false.
 */
using UnityEngine;

public class CreateAllStageCond : ICondition
{
    FightStage stage;
    public void init(GameStage _stage, string[] param)
    {
        stage = _stage as FightStage;
    }

    public bool check()
    {
        if (stage == null)
        {
            return false;
        }

        if (stage.CheckFinishAllStage())
        {
            return true;
        }

        return false;
    }
}
