/// <summary>
/// Open always returns true, so the view opens with no checks.
/// </summary>
public class ChooseStagePresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
