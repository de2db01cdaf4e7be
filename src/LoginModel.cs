using System.IO;
using protobuf;

public class LoginModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.LoginM; }
    }

    public void Init() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    /// <summary>
    /// True once the login reply and all the player data it brings have arrived and the main view
    /// was opened; false again after BackToLogin starts a new login.
    /// </summary>
    public bool LoginFlag;

    /// <summary>
    /// The reply of the current login; non-null from the reply until the player data is complete.
    /// </summary>
    public pbLoginAck LoginAck;

    private bool _sending;

    //---------- net
    public const int Login = UserProxy.Login;   //登录

    public void RegistNetMessage()
    {
        UserProxy.Instance.RegistNetMessage();
        UserProxy.Instance.onLogined -= S2C_Login;
        UserProxy.Instance.onLogined += S2C_Login;
    }

    /// <summary>
    /// The account is the SDK's user when the SDK has one, otherwise this device's id. A second call
    /// before the reply is ignored.
    /// </summary>
    public void C2S_Login()
    {
        if (_sending)
        {
            return;
        }
        _sending = true;
        LoginFlag = false;
        LoginAck = null;
        ClearPlayerData();
        TinySDKInterface sdk = Singleton<TinySDKInterface>.Instance;
        pbLoginReq req = new pbLoginReq();
        req.account = sdk.HasSDKAccount() ? sdk.sdk_uid : Device.getUniqueId();
        req.token = sdk.sdk_token;
        req.channel = GlobalStaticData.PlatformChannel;
        BinaryWriter writer = GameNetManager.BeginSend(Login, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, true);
    }

    void S2C_Login(pbLoginAck ack)
    {
        _sending = false;
        LoginAck = ack;
    }

    /// <summary>
    /// Forgets the data of an earlier login so IsDataReady waits for this login's data.
    /// </summary>
    private void ClearPlayerData()
    {
        PresenterMgr.Instance.GetPresenter<UserPresent>(AllView.UserP).GetModel<UserModel>().userInfo = null;
        PresenterMgr.Instance.GetPresenter<CardGroupPresent>(AllView.CardGroupP).GetModel<CardGroupModel>().CardList = null;
        PresenterMgr.Instance.GetPresenter<TeamPresent>(AllView.TeamP).GetModel<TeamModel>().CardList = null;
        PresenterMgr.Instance.GetPresenter<LevelPresent>(AllView.LevelP).GetModel<LevelModel>().allDungeonData = null;
        PresenterMgr.Instance.GetPresenter<ChallengePresent>(AllView.ChallengeP).GetModel<ChallengeModel>().ChallengeData = null;
        PresenterMgr.Instance.GetPresenter<GuidePresent>(AllView.GuideP).GetModel<GuideModel>().allGuideData = null;
    }

    /// <summary>
    /// Everything the main screens read right after login: profile, cards, decks, level and
    /// challenge progress, guide progress.
    /// </summary>
    public bool IsDataReady()
    {
        if (LoginAck == null)
        {
            return false;
        }
        return PresenterMgr.Instance.GetPresenter<UserPresent>(AllView.UserP).GetModel<UserModel>().userInfo != null
            && PresenterMgr.Instance.GetPresenter<CardGroupPresent>(AllView.CardGroupP).GetModel<CardGroupModel>().CardList != null
            && PresenterMgr.Instance.GetPresenter<TeamPresent>(AllView.TeamP).GetModel<TeamModel>().CardList != null
            && PresenterMgr.Instance.GetPresenter<LevelPresent>(AllView.LevelP).GetModel<LevelModel>().allDungeonData != null
            && PresenterMgr.Instance.GetPresenter<ChallengePresent>(AllView.ChallengeP).GetModel<ChallengeModel>().ChallengeData != null
            && PresenterMgr.Instance.GetPresenter<GuidePresent>(AllView.GuideP).GetModel<GuideModel>().allGuideData != null;
    }
}
