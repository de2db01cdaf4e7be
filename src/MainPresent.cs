public class MainPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }

    /// <summary>
    /// The selected tab of the main view (0 cards, 1 summon, 2 level, 3 challenge, 4 manual); it
    /// starts on the level tab and is restored when the main view opens again.
    /// </summary>
    public int TabSelect = 2;

    private bool _announcementShown;

    /// <summary>
    /// True from the main view's open event (its setup runs in the same call) until it closes.
    /// </summary>
    private bool _mainReady;

    /// <summary>
    /// Shows the SDK's login announcement the first time the main view opens in this run.
    /// </summary>
    public void OpenAnnouncement()
    {
        if (_announcementShown)
        {
            return;
        }
        _announcementShown = true;
        Singleton<TinySDKInterface>.Instance.ShowNotice(1, "1");
    }

    /// <summary>
    /// Switches the currency bar of the main view to a view's menu mode.
    /// </summary>
    public void UpdateDisplayMode(int[] mode)
    {
        MainView view = GetView(AllView.MainV) as MainView;
        if (_mainReady && view != null && view.IsOpen)
        {
            view.UpdateDisplayMode(mode);
        }
    }

    protected override void ViewOpened(BaseView view)
    {
        if (view.Name == AllView.MainV)
        {
            _mainReady = true;
        }
    }

    protected override void ViewClosed(BaseView view)
    {
        if (view.Name == AllView.MainV)
        {
            _mainReady = false;
        }
    }
}
