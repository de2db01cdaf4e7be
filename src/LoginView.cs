public class LoginView : BaseView
{
    public LoginView(string name) : base(name)
    {
    }
}
