/// <summary>
/// The GameObject helpers are Util's (AddMissingComponent and the rest).
/// </summary>
public class GoUtils : Util
{
}
