/*
 * Fallback IUsdkApi used on every platform other than Android and iPhone, the Unity editor
 * included. Each method only logs its arguments, except SdkInit, which also sets up the
 * ALRILINCallBack receiver, and the getters, which return fixed values. None of these methods
 * invokes a TUManger handler, so login, pay, notice and OBB results never arrive from here.
 */
using UnityEngine;

namespace ALRILIN
{
    public class UsdkDefaultApi : IUsdkApi
    {
        public void SdkInit()
        {
            TLog.Log("default ==> SdkInit call.");
            // The receiver object is set up as on Android, so results sent to it by message arrive
            // off-device too.
            ALRILINCallBack.InitSDKCallback();
        }

        /// <summary>
        /// No login takes place, so loginSucHandler is not reached through this method.
        /// </summary>
        public void SdkLogin()
        {
            TLog.Log("default ==> SdkLogin call.");
        }

        public void SdKBindAccount(int bindAction)
        {
            TLog.Log("default ==> SdKBindAccount call.\nbindAction --> " + bindAction);
        }

        public void SdkPay(TPayInfo payInfo)
        {
            TLog.Log("default ==> SdkPay call.\npayInfo ==> " + payInfo.InfoToJson());
        }

        public void SdkSubmitInfo(TSubmitInfo submitInfo, int submitAction)
        {
            TLog.Log("default ==> SdkSubmitInfo call.\nsubmitInfo ==> " + submitInfo.InfoToJson() + "\nsubmitAction ==> " + submitAction);
        }

        public void SdkExit()
        {
            TLog.Log("default ==> SdkExit call.");
        }

        public TSDKConfig SdkGetConfig()
        {
            TLog.Log("default ==> SdkGetConfig call.");
            // Every config field is the text "1", whatever the device or build.
            return new TSDKConfig() { gameId = "1", ptId = "1", refer = "1", sdkVersion = "1" };
        }

        public void SdkGetNotice(int type, string serverId)
        {
            TLog.Log("default ==> SdkGetNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId);
        }

        public void SdkGetNotice(int type, string serverId, string ext)
        {
            TLog.Log("default ==> SdkGetNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId +"\next ==> " + ext );
        }

        public void SdkShowNotice(int type, string serverId)
        {
            TLog.Log("default ==> SdkShowNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId);
        }

        public void SdkShowNotice(int type, string serverId, string ext)
        {
            TLog.Log("default ==> SdkShowNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId +"\next ==> " + ext );
        }

        public void SdkHideBallView()
        {
            TLog.Log("default ==> SdkHideBallView call.");
        }

        public void SdkShowBallView()
        {
            TLog.Log("default ==> SdkShowBallView call.");
        }

        public void SdkToHelpCenter()
        {
            TLog.Log("default ==> SdkToHelpCenter call.");
        }

        public void SdkToUserCenter()
        {
            TLog.Log("default ==> SdkToUserCenter call.");
        }

        public void SdkSetLangCode(string landCode)
        {
            // landCode is neither stored nor logged.
            TLog.Log("default ==> SdkSetLandCode call.");
        }

        
        public void SdkTrackAds(string adsId, int stepId)
        {
            TLog.Log("default ==> SdkTrackAds call.\nadsId --> " + adsId + "\nstepId --> " + stepId);
        }

        public string SdkGetDev()
        {
            TLog.Log("default ==> SdkGetDev call.");
            // A fixed device string, the same one the iOS layer returns.
            return "00000000";
        }

        public string SdkGetNetType()
        {
            TLog.Log("default ==> SdkGetNetType call.");
            // The same fixed network text as the iOS layer.
            return "uknown";
        }

        public string SdkGetLangCode()
        {
            TLog.Log("default ==> SdkGetLangCode call.");
            // Always zh-Hans, even after SdkSetLangCode, because that method does not store its
            // argument.
            return "zh-Hans";
        }

        public void SdkGetProductDetail(string[] productIds)
        {
            // string.Join would throw on a null array; TUManger returns before reaching here in
            // that case.
            TLog.Log("default ==> SdkGetProductPrice call.\nproductIds --> " + string.Join(",", productIds));
        }

        public void SdkCheckObb()
        {
            // No check runs, and this method calls neither checkObbSucHandler nor
            // checkObbFailHandler.
            TLog.Log("default ==> SdkCheckObb call.");
        }

        public void SdkSendDeepLink(string url)
        {
            TLog.Log("default ==> SdkSendDeepLink call. url --> " + url);
        }

        public void SdkSetHandleAntiInJudgeStatus()
        {
            TLog.Log("default ==> SdkSetHandleAntiInJudgeStatus call.");
        }

        public void SdkVerifyIdCard(string name, string idCard)
        {
            // Only the name is logged; the ID card number appears as ***.
            TLog.Log("default ==> SdkVerifyIdCard call.\nname --> " + name + "\nidCard --> ***");
        }
    }
}
