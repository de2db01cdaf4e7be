/*
 * Ends the stage given to init as a success; exec does nothing without a stage.
 */
using UnityEngine;

//关卡成功
public class LevelSuccessExec : IExec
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

        stage.End(true);
    }
}
