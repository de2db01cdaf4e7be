/*
 * IUsdkApi used when Application.platform is IPhonePlayer: every method only logs and the getters
 * return fixed values, so no native iOS code is called from this class. Unlike UsdkDefaultApi,
 * SdkInit here does not set up the ALRILINCallBack receiver, and SdkGetConfig returns a TSDKConfig
 * from its parameterless constructor instead of one with fields set to "1".
 */
using UnityEngine;

namespace ALRILIN
{
    public class UsdkiOSApi : IUsdkApi
    {
        public void SdkInit()
        {
            TLog.Log("iOS ==> SdkInit call.");
        }

        public void SdkLogin()
        {
            TLog.Log("iOS ==> SdkLogin call.");
        }

        public void SdKBindAccount(int bindAction)
        {
            TLog.Log("iOS ==> SdKBindAccount call.");
        }

        public void SdkPay(TPayInfo payInfo)
        {
            // payInfo.InfoToJson runs only for the log; no purchase starts, and neither
            // paySucHandler nor payFailHandler is called here.
            TLog.Log("iOS ==> SdkPay call.\npayInfo ==> " + payInfo.InfoToJson());
        }

        public void SdkSubmitInfo(TSubmitInfo submitInfo, int submitAction)
        {
            TLog.Log("iOS ==> SdkSubmitInfo call.\nsubmitInfo ==> " + submitInfo.InfoToJson() + "\nsubmitAction ==> " + submitAction);
        }

        public void SdkExit()
        {
            TLog.Log("iOS ==> SdkExit call.");
        }

        public TSDKConfig SdkGetConfig()
        {
            TLog.Log("iOS ==> SdkGetConfig call.");
            // Fields keep whatever the parameterless constructor gives them, so callers reading
            // gameId or ptId get those values rather than values from a native layer.
            return new TSDKConfig();
        }

        public void SdkGetNotice(int type, string serverId)
        {
            TLog.Log("iOS ==> SdkGetNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId);
        }

        public void SdkGetNotice(int type, string serverId, string ext)
        {
            TLog.Log("iOS ==> SdkGetNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId + "\next ==> " + ext);
        }

        public void SdkShowNotice(int type, string serverId)
        {
            TLog.Log("iOS ==> SdkShowNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId);
        }

        public void SdkShowNotice(int type, string serverId, string ext)
        {
            TLog.Log("iOS ==> SdkShowNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId + "\next ==> " + ext);
        }

        public void SdkHideBallView()
        {
            TLog.Log("iOS ==> SdkHideBallView call.");
        }

        public void SdkShowBallView()
        {
            TLog.Log("iOS ==> SdkShowBallView call.");
        }

        public void SdkToHelpCenter()
        {
            TLog.Log("iOS ==> SdkToHelpCenter call.");
        }

        public void SdkToUserCenter()
        {
            TLog.Log("iOS ==> SdkToUserCenter call.");
        }

        public void SdkSetLangCode(string landCode)
        {
            TLog.Log("iOS ==> SdkSetLandCode call.");
        }

        public void SdkTrackAds(string adsId, int stepId)
        {
            TLog.Log("iOS ==> SdkTrackAds call.\nadsId --> " + adsId + "\nstepId --> " + stepId);
        }

        


        public string SdkGetDev()
        {
            TLog.Log("iOS ==> SdkGetDev call.");
            // Same fixed device string as UsdkDefaultApi.
            return "00000000";
        }

        public string SdkGetNetType()
        {
            TLog.Log("iOS ==> SdkGetNetType call.");
            return "uknown";
        }

        public string SdkGetLangCode()
        {
            TLog.Log("iOS ==> SdkGetLangCode call.");
            // Fixed regardless of SdkSetLangCode, which ignores its argument.
            return "zh-Hans";
        }

        public void SdkGetProductDetail(string[] productIds)
        {
            // Relies on TUManger's null check, since string.Join throws on a null array.
            TLog.Log("iOS ==> SdkGetProductPrice call.\nproductIds --> " + string.Join(",", productIds));
        }

        public void SdkCheckObb()
        {
            // No OBB receiver is set up and no check result is reported.
            TLog.Log("iOS ==> SdkCheckObb call.");
        }

        public void SdkSendDeepLink(string url)
        {
            TLog.Log("iOS ==> SdkSendDeepLink call. url --> " + url);
        }

        public void SdkSetHandleAntiInJudgeStatus()
        {
            // TUManger has already set up the anti-indulgence receiver; nothing further happens
            // here.
            TLog.Log("iOS ==> SdkSetHandleAntiInJudgeStatus call.");
        }

        public void SdkVerifyIdCard(string name, string idCard)
        {
            // The ID card number is masked in the log and goes nowhere else.
            TLog.Log("iOS ==> SdkVerifyIdCard call.\nname --> " + name + "\nidCard --> ***");
        }
    }
}
