/*
 * Resumes everything through GameMap when fired, but only if init received a stage.
 */
using UnityEngine;

//关卡恢复
public class LevelResumeExec : IExec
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
        GameMap.Instance.ResumeAll();
    }
}
