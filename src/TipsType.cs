/// <summary>
/// Two tip kinds, Loading and PopWin, with the implicit values 0 and 1.
/// </summary>
public enum TipsType
{
    Loading,
    PopWin
}
