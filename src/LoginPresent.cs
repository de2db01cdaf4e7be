public class LoginPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
