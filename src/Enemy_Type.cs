/// <summary>
/// config_enemy.type - 1.
/// </summary>
public enum Enemy_Type
{
}
