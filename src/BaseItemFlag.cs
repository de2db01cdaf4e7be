/// <summary>
/// Passed to LevelPresent.InitEnemyOrProp in place of an enemy level to show an item.
/// </summary>
public class BaseItemFlag
{
    public const int Prop = -1;
}
