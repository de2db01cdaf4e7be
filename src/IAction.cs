/// <summary>
/// A single action, run by calling ExecAction with no arguments or result.
/// </summary>
public interface IAction
{
    void ExecAction();
}
