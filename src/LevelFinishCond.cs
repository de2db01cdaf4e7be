/*
 * Trigger condition that is true once the level model's data holds an entry for the configured
 * level id; param must be non-null.
 */
using UnityEngine;

public class LevelFinishCond : ICondition
{
    private int level;
    LevelModel lm;

    public void init(GameStage _stage, string[] param)
    {
        lm = PresenterMgr.Instance.GetPresenter<LevelPresent>("level").GetModel<LevelModel>();
        if (param.Length > 0) int.TryParse(param[0], out level);
    }

    public bool check()
    {
        if (lm.allLevelData.ContainsKey(level))
        {
            return true;
        }
        return false;
    }
}
