/// <summary>
/// Every update, every hero tries the debug skill, so it is recast whenever UseSkill allows; each
/// cast is logged.
/// </summary>
public class SkillEditorPlayerController : PlayerController
{
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        for (int i = 0; i < player.HeroList.Count; i++)
        {
            if (player.HeroList[i].UseSkill(TinySkill.SkillEditorEngine.Instance.debug_skill_id))
            {
                UnityEngine.Debug.Log("SkillEditor: " + player.HeroList[i].gameObject.name + " casts skill " + TinySkill.SkillEditorEngine.Instance.debug_skill_id);
            }
        }
    }
}
