/*
 * Attack kinds with fixed codes: none 0, normal 1, skill 2.
 */
namespace TinySkill
{
    public enum EAttackType
    {
        NoType = 0,
        NormalAttack = 1,
        SkillAttack = 2,
    }
}
