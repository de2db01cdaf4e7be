/// <summary>
/// Description: 属性枚举
/// </summary>
public enum AttributeType
{
    /// <summary>
    /// Values count from Hp = 0; inserting entries renumbers later ones.
    /// </summary>
    Hp,
    Attack,
    Defense,
    AttackSpeed,
    //免控制韧性
    Tenacity,
    //暴击率
    CriRatio,
    CriDamage,
    HpRecover,
    //对防御穿透
    Penetrate
}
