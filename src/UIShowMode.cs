/// <summary>
/// Declares no members, so every value of it is a cast integer, 0 by default.
/// </summary>
public enum UIShowMode
{
}
