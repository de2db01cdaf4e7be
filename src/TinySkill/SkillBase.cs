namespace TinySkill
{
    /// <summary>
    /// Base of the skill configs that SkillData holds.
    /// </summary>
    public abstract class SkillBase
    {
    }
}
