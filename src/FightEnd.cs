/// <summary>
/// The fight result reported as fight_rank.
/// </summary>
public enum FightEnd
{
    FightWin = 1,
    FightFail = 2
}
