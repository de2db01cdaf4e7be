namespace TinySkill
{
    /// <summary>
    /// What one skill frame does; Effect.ActionProcessors maps each value to its action class.
    /// </summary>
    public enum SkillFrameAction
    {
        PLAY_SOUND = 0,
        ADD_HP = 1,
        PLAY_EFFECT = 2,
        PLAY_ANIM = 3,
        BUFF = 4,
        BULLET_ATTACK = 5,
        ATTACK = 6,
        BULLET_SHOOT = 7,
        CARDSKILL_ATTACK = 8,
        HIDE_POINT = 9,
        RANDOM_TARGET = 10,
        CHOOSE_TARGET = 11,
        LOOP = 12,
    }
}
