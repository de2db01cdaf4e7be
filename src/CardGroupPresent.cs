public class CardGroupPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
