/*
 * Declares what a platform backend must offer. It has requests that return nothing (init, login,
 * bind, pay, notices, product details, ID-card checks) and a few direct queries returning strings
 * or a TSDKConfig. The receivers ALRILINCallBack and TUAntiIndulgeCallback have methods named for
 * the success and failure of those requests, such as OnPaySuc and OnPayFail.
 */
namespace ALRILIN
{
    /// <summary>
    /// One platform backend of the SDK; TUManger forwards every call to the backend of the running
    /// platform.
    /// </summary>
    public interface IUsdkApi
    {
        void SdkInit();
        void SdkLogin();
        void SdKBindAccount(int bindAction);
        void SdkPay(TPayInfo payInfo);
        void SdkSubmitInfo(TSubmitInfo submitInfo, int submitAction);
        void SdkExit();
        TSDKConfig SdkGetConfig();
        void SdkGetNotice(int type, string serverId);
        void SdkGetNotice(int type, string serverId, string ext);
        void SdkShowNotice(int type, string serverId);
        void SdkShowNotice(int type, string serverId, string ext);
        void SdkHideBallView();
        void SdkShowBallView();
        void SdkToHelpCenter();
        void SdkToUserCenter();
        void SdkSetLangCode(string landCode);
        void SdkTrackAds(string adsId, int stepId);
        string SdkGetDev();
        string SdkGetNetType();
        string SdkGetLangCode();
        void SdkGetProductDetail(string[] productIds);
        void SdkCheckObb();
        void SdkSendDeepLink(string url);
        void SdkSetHandleAntiInJudgeStatus();
        void SdkVerifyIdCard(string name, string idCard);
    }
}
