public class MainPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
