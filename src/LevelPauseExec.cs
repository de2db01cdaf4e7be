/*
 * Pauses everything through GameMap when fired, but only if init received a stage.
 */
using UnityEngine;

//暂停战斗
public class LevelPauseExec : IExec
{
    private GameStage stage;

    public void init(GameStage _stage, string[] param)
    {
        stage = _stage;
    }

    public void exec()
    {
        if (stage == null)
        {
            return;
        }
        GameMap.Instance.PauseAll();
    }
}
