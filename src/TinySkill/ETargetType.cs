namespace TinySkill
{
    /// <summary>
    /// Whom a skill may hit, seen from its user. Group is the user's own troop, Friends the other
    /// units of the user's side.
    /// </summary>
    public enum ETargetType
    {
        All = 0,
        Enemy = 1,
        Self = 2,
        Group = 3,
        SelfAndGroup = 4,
        Friends = 5,
        GroupAndFriends = 6,
        AllFriends = 7,
        Others = 8,
    }
}
