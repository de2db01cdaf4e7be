/// <summary>
/// Declares two empty classes, Procedure and InnerProcedure, without members.
/// </summary>
public class Procedure
{
}
public class InnerProcedure
{
}
