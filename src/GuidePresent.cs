/// <summary>
/// Presenter whose Open always succeeds; login reads guide progress through its GuideModel.
/// </summary>
public class GuidePresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
