public class FightPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }

    /// <summary>
    /// The wave now running (1-based) and the level's wave count, as the fight stage last set them.
    /// </summary>
    public int CurWave;
    public int MaxWave;

    /// <summary>
    /// True from the fight view's open event (its setup runs in the same call) until it closes.
    /// </summary>
    private bool _viewReady;

    private FightView ReadyView
    {
        get { return _viewReady ? GetView(AllView.FightV) as FightView : null; }
    }

    /// <summary>
    /// Fills the wave progress bar: time into the level over the time until the last wave.
    /// </summary>
    public void RefreshWaveInfo(float curTime, float maxTime)
    {
        FightView view = ReadyView;
        if (view != null && maxTime > 0)
        {
            view.RefreshBoNum(curTime, maxTime);
        }
    }

    /// <summary>
    /// info is {current wave, wave count}.
    /// </summary>
    public void SetWaveInfo(int[] info)
    {
        CurWave = info[0];
        MaxWave = info[1];
    }

    /// <summary>
    /// The boss warning of a wave (tip is the boss id, 0 hides it). The first wave's warning and new
    /// monster are shown by the view itself when the fight starts.
    /// </summary>
    public void ShowMonsterComing(int tip)
    {
        FightView view = ReadyView;
        if (view != null && CurWave > 1)
        {
            view.ShowOrHideBossComing(tip);
        }
    }

    public void ShowNewMonster(int enemyId)
    {
        FightView view = ReadyView;
        if (view != null && CurWave > 1)
        {
            view.ShowNewMonster(enemyId);
        }
    }

    protected override void ViewOpened(BaseView view)
    {
        if (view.Name == AllView.FightV)
        {
            _viewReady = true;
        }
    }

    protected override void ViewClosed(BaseView view)
    {
        if (view.Name == AllView.FightV)
        {
            _viewReady = false;
        }
    }
}
