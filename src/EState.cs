/// <summary>
/// Values run from 0 in listed order, so default(EState) is Idle.
/// </summary>
public enum EState
{
    Idle,
    Dead,
    Attack,
    AttackCD,
    Skill,
    Born,
    Move,
    Dying,
    Frozen,
    Stun,
    Appear
}
