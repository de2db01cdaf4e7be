/// <summary>
/// A presenter that adds nothing but an Open which always returns true.
/// </summary>
public class ManualPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
