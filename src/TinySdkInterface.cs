/*
 * Bridges the game to the TUManger platform SDK. Init starts the SDK and registers callbacks, and
 * each callback updates this singleton's state. On init success it sets the flag, reads the
 * platform config into GlobalStaticData and TGInterface.TGChannel, hides the floating ball view
 * and starts the SDK login. Login success stores the uid, token and bind type. Logout clears them
 * and sends the game back to its login flow. HasSDKAccount reports whether both uid and token are
 * present.
 */
using System.Collections.Generic;
using ALRILIN;

public class TinySDKInterface : Singleton<TinySDKInterface>
{
    /// <summary>
    /// _currServer and _currNotice remember the last ShowNotice request so that OnSdkGetNotice can
    /// repeat it.
    /// </summary>
    private string _currServer = "";
    private int _currNotice;

    public string sdk_uid = "";
    public string sdk_token = "";

    public string ptchannel = "";
    public bool InitSuccessed = false;
    public int UserBindType;

    public void Init()
    {
        TUManger.SdkInit();
        TUManger.initSucHandler = new TUManger.InitSucHandler(OnSdkInitSuc);
        TUManger.loginSucHandler = new TUManger.LoginSucHandler(OnSdkLoginSuc);
        TUManger.loginFailHandler = new TUManger.LoginFailHandler(OnSdkLoginFail);
        TUManger.bindSucHandler = new TUManger.BindSucHandler(OnSdkBindSucc);
        TUManger.bindFailHandler = new TUManger.BindFailHandler(OnSdkBindFail);
        TUManger.logoutHandler = new TUManger.LogoutHandler(OnSdkLogout);
        TUManger.paySucHandler = new TUManger.PaySucHandler(OnSdkPaySucc);
        TUManger.payFailHandler = new TUManger.PayFailHandler(OnSdkPayFail);
        TUManger.getNoticeHandler = new TUManger.GetNoticeHandler(OnSdkGetNotice);
        TUManger.showNoticeHandler = new TUManger.ShowNoticeHandler(OnSdkShowNotice);
        TUManger.getProductDetailHandler = new TUManger.GetProductDetailHandler(OnSdkGetProductDetail);
    }

    private void OnSdkInitSuc()
    {
        InitSuccessed = true;
        GetSDKConfig();
        TUManger.SdkHideBallView();
        Login();
    }
    private void OnSdkLoginSuc(TUser user)
    {
        sdk_uid = user.uId;
        sdk_token = user.uToken;
        UserBindType = user.uBindType;
    }

    private void OnSdkLoginFail(int code, string msg)
    {
    }

    private void OnSdkLogout()
    {
        sdk_uid = "";
        sdk_token = "";
        GameManager.Instance.BackToLogin();
        UserBindType = 0;
    }

    private void OnSdkBindSucc(TUser user)
    {
    }

    public void OnSdkBindFail(int code, string msg)
    {
    }

    public void OnSdkPaySucc()
    {
    }

    public void OnSdkPayFail(int code, string msg)
    {
    }

    public void OnSdKExitGame()
    {
        UnityEngine.Application.Quit();
    }

    public void OnSdkGetNotice(string url)
    {
        // A null or empty url skips the notice. Otherwise the last ShowNotice type and server are
        // replayed; before any ShowNotice call these are 0 and "".
        bool ret = string.IsNullOrEmpty(url) ? true : false;
        if (!ret)
        {
            TUManger.SdkShowNotice(_currNotice, _currServer);
        }
    }
    public void OnSdkShowNotice(string url)
    {
    }

    public void OnSdkGetProductDetail(Dictionary<string, object> detailinfo)
    {

    }



    public void Login()
    {
        TUManger.SdkLogin();
    }

    public void BindAccount(int action)
    {
        TUManger.SdKBindAccount(action);
    }

    public void Pay(int purchaseid, int price, ulong order, string userdata)
    {
    }

    public void ExitGame()
    {
    }

    public void UploadInfo(TSubmitInfo info, int type)
    {
        TUManger.SdkSubmitInfo(info, type);
    }

    public void ShowNotice(int type, string serverid)
    {
        _currNotice = type;
        _currServer = serverid;
        TUManger.SdkShowNotice(type, serverid);
    }

    public void GetSDKConfig()
    {
        TSDKConfig cfg = TUManger.SdkGetConfig();
        // int.Parse throws if ptId is not an integer, which stops the method before TGChannel is
        // touched.
        GlobalStaticData.PlatformChannel = int.Parse(cfg.ptId);
        GlobalStaticData.PlatformRefer = cfg.refer;

        // The third '_'-separated segment of refer becomes TGChannel, so "x_y_7" gives 7. With
        // fewer than three segments, TGChannel keeps its previous value.
        string[] refs = cfg.refer.Split(new char[1] { '_' });
        if (refs.Length >= 3)
        {
            TGInterface.TGChannel = int.Parse(refs[2]);
        }
    }

    public void Exit()
    {
        TUManger.SdkExit();
    }

    public void HelpCenter()
    {
        TUManger.SdkToHelpCenter();
    }

    public void SetLanguage(string code)
    {
        TUManger.SdkSetLangCode(code);
    }

    public void UserCenter()
    {
        TUManger.SdkToUserCenter();
    }


    public bool HasSDKAccount()
    {
        // Both token and uid must be non-empty. Logout clears both.
        if (string.IsNullOrEmpty(sdk_token) || string.IsNullOrEmpty(sdk_uid))
        {
           return false;
        }
        return true;
    }
}
