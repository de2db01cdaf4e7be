/// <summary>
/// Presenter whose Open always returns true without any setup or check.
/// </summary>
public class LoadingPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
