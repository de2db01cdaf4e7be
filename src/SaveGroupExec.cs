/*
 * Reports each listed guide group as finished to the guide model, always with 2 as the second
 * argument.
 */
using UnityEngine;

public class SaveGroupExec : IExec
{
    private int[] groupId;
    public void init(GameStage stage, string[] param)
    {
        if (param == null)
        {
            // A null parameter list gives an empty array, so exec sends nothing.
            groupId = new int[0];
            return;
        }
        groupId = new int[param.Length];
        for (int i = 0; i < param.Length; i++)
        {
            // Non-numeric entries become group 0 and are still sent.
            int.TryParse(param[i],out groupId[i]);
        }
    }

    public void exec()
    {
        for (int i = 0; i < groupId.Length; i++)
        {
            PresenterMgr.Instance.GetPresenter<GuidePresent>("guide").GetModel<GuideModel>().C2S_GuideFinishGroup(groupId[i], 2);
        }

    }
}
