/// <summary>
/// How player actions reach the battle: LockFrame stamps them with the lockstep turn for the
/// server to order; InstantFrame runs them at once.
/// </summary>
public enum FrameModel
{
    LockFrame = 0,
    InstantFrame = 1,
}
