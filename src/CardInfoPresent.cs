/// <summary>
/// A presenter whose Open always returns true and that adds nothing else.
/// </summary>
public class CardInfoPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
