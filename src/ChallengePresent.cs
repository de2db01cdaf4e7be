/// <summary>
/// Open always returns true, so the view opens with no checks.
/// </summary>
public class ChallengePresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
