/*
 * True once a fight has reached a given wave, and for every wave after it.
 */
using UnityEngine;

public class EnterWaveCond : ICondition
{
    GameStage stage;
    int value;//波次

    public void init(GameStage _stage, string[] param)
    {
        stage = _stage;
        if (param != null && param.Length > 0) int.TryParse(param[0], out value);
    }

    public bool check()
    {
        if (stage == null)
        {
            return false;
        }
		
		// This is an exact type check, so types derived from FightStage are rejected.
		if (stage.GetType() != typeof(FightStage))
		{
			return false;
		}

        // With value 3 this passes from CurStageIndex 2 onward.
        if ((stage as FightStage).CurStageIndex + 1 >= value)
        {
            return true;
        }

		return false;
    }
}
