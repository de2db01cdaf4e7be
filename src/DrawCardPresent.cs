public class DrawCardPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
