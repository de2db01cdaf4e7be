/// <summary>
/// Start screen: the login button (btn_login) sends the login request; the presenter opens the main
/// view when the player data is in.
/// </summary>
public class LoginView : BaseView
{
    private LoginPresent _present;

    public LoginView(string name) : base(name)
    {
    }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre as LoginPresent;
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    private void OnViewOpen(BaseView v)
    {
        FGUIComp.GetChild("btn_login").onClick.Add(OnClickLogin);
    }

    private void OnViewClose(BaseView v)
    {
    }

    private void OnClickLogin()
    {
        _present.Login();
    }
}
