/*
 * Ends the stage given to init as a failure; exec does nothing if no stage was supplied.
 */
using UnityEngine;

public class LevelFailExec : IExec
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

        stage.End(false);
    }
}
