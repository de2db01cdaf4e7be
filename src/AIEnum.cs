public enum AIPriorityOrder
{
    /// <summary>
    /// None is value 0, so an unset field means no ordering.
    /// </summary>
    None,
    NearestEnd,
    HpGreater,
    HpLess,
}

public enum AIPriorityType
{
    None,
    EnemyType,
    WithBuff,
    WithoutBuff
}
