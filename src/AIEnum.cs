/// <summary>
/// Defines two AI option enums, each giving its zero value several alias names.
/// </summary>
public enum AIPriorityOrder
{
    None,
    HpNone = None,
    Default = None,
    NearestEnd,
    HpGreater,
    HpLess,
}

public enum AIPriorityType
{
    None,
    AllTarget = None,
    Default = None,
    EnemyType,
    WithBuff,
    WithoutBuff
}
