public class LoginPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }

    public void Login()
    {
        GetModel<LoginModel>().C2S_Login();
    }

    /// <summary>
    /// Waits, frame by frame, until the login reply and the player data are all in, then enters the
    /// game once.
    /// </summary>
    public override void UpdateLogic(float deltatime)
    {
        base.UpdateLogic(deltatime);
        LoginModel m = GetModel<LoginModel>();
        if (!m.LoginFlag && m.IsDataReady())
        {
            EnterGame(m);
        }
    }

    /// <summary>
    /// Reports the login (and a new account) to analytics and opens the main view; the Login view is
    /// closed once the main view is up.
    /// </summary>
    private void EnterGame(LoginModel m)
    {
        m.LoginFlag = true;
        UserModel um = PresenterMgr.Instance.GetPresenter<UserPresent>(AllView.UserP).GetModel<UserModel>();
        TGInterface tg = Singleton<TGInterface>.Instance;
        tg.Login(um.GetUserId(), um.GetLv());
        tg.SetCommonProperties();
        if (m.LoginAck.is_new.GetValueOrDefault() == 1)
        {
            tg.Register(m.LoginAck.create_ts ?? um.userInfo.create_ts.GetValueOrDefault());
        }
        m.LoginAck = null;
        BaseView main = PresenterMgr.Instance.OpenView(AllView.MainV);
        if (main != null)
        {
            main.OnComplete = () => { CloseView(AllView.LoginV); };
        }
    }
}
