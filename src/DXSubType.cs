/// <summary>
/// Second-level type of a config id. A currency's value is its item id; the others are the id /
/// 10000 key GameUtil.GetSubType reads them from, e.g. 15010002 is Debuf (1501).
/// </summary>
public enum DXSubType
{
    Undefine = 0,
    Gold = 1,
    Diamond = 2,
    Vigor = 4,
    Troop = 1000,
    Hero = 1001,
    Skill = 1002,
    Monster = 1100,
    Boss = 1101,
    Property = 1200,
    TroopOrHeroSkill = 1300,
    CardSkill = 1301,
    MonsterSkill = 1302,
    TroopOrHeroAI = 1400,
    MonsterAI = 1401,
    Buff = 1500,
    Debuf = 1501,
    Exception = 1502,
    Chapter = 1600,
    Level = 1601,
    Stage = 1602,
    Count = 1603,
    Group = 1604,
    Scene = 1605,
    Ground = 1606,
    Challenge = 1610,
    Item = 1700,
    Music = 1800,
    FightAudio = 1801,
    UIAudio = 1802,
    CharacterAudio = 1803,
    FightEffect = 1900,
    UIEffect = 1901,
    Frag = 2000,
    Other = 9900
}
