/// <summary>
/// First-level type of a config id: id / 1000000, e.g. 16020003 is Level. Ids below 100 are
/// currencies.
/// </summary>
public enum DXType
{
    Undefine = 0,
    Currency = 1,
    Card = 10,
    Monster = 11,
    Property = 12,
    Skill = 13,
    AI = 14,
    Buff = 15,
    Level = 16,
    Item = 17,
    Audio = 18,
    Effect = 19,
    Frag = 20,
    Other = 99
}
