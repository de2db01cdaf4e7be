/*
 * Starts the guide whose id is the first parameter through GuideManager; without that parameter,
 * guide 0 is started.
 */
using UnityEngine;

public class StartGuideExec : IExec
{
    private int guideId;
    public void init(GameStage stage, string[] param)
    {
        if (param == null)
        {
            return;
        }
        if (param.Length > 0)
        {
            int.TryParse(param[0],out guideId);
        }
    }

    public void exec()
    {
        Singleton<GuideManager>.Instance.StartGuide(guideId);
    }
}
