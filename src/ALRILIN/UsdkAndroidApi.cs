/*
 * Bridges each IUsdkApi call to the Java side on Android: each method logs, then calls a named
 * method such as uInit or uPay on the activity object fetched once in the constructor. Java calls
 * go through the two CallSDK helpers, which catch any exception, log it as an error and, for calls
 * with a result, return the type's default. The one exception is the array building in
 * SdkGetProductDetail, which runs outside those helpers.
 */
using System.Linq;
using UnityEngine;

namespace ALRILIN
{
    public class UsdkAndroidApi : IUsdkApi
    {
        /// <summary>
        /// The activity object read from the static field uMainActivity; every CallSDK call targets
        /// it.
        /// </summary>
        private AndroidJavaObject javaObj = null;

        public UsdkAndroidApi()
        {
            // The class wrapper is disposed when the using block ends; the object read from its
            // static field is kept in javaObj.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.tiny.unity.UMainActivity"))
            {
                javaObj = jc.GetStatic<AndroidJavaObject>("uMainActivity");
            }
        }

        private T CallSDK<T>(string methodName, params object[] param)
        {
            try
            {
                // If javaObj is null or the Java method throws, the exception is still caught
                // inside this try.
                return javaObj.Call<T>(methodName, param);
            }
            catch (System.Exception e)
            {
                TLog.LogError(e);
            }
            // Reached only after a caught exception: for string results this is null, which
            // SdkGetConfig then hands to TSDKConfig.parseSDKConfig.
            return default(T);
        }

        private void CallSDK(string methodName, params object[] param)
        {
            try
            {
                javaObj.Call(methodName, param);
            }
            catch (System.Exception e)
            {
                TLog.LogError(e);
            }
        }

        public void SdkInit()
        {
            TLog.Log("ANDROID ==> SdkInit call.");
            // Sets up the result receiver before uInit starts, so it already exists when the Java
            // side begins its init.
            ALRILINCallBack.InitSDKCallback();
            CallSDK("uInit");
        }

        public void SdkLogin()
        {
            TLog.Log("ANDROID ==> SdkLogin call.");
            CallSDK("uLogin");
        }

        public void SdKBindAccount(int bindAction)
        {
            TLog.Log("ANDROID ==> SdKBindAccount call.");
            CallSDK("uBindAccount", bindAction);
        }

        public void SdkPay(TPayInfo payInfo)
        {
            TLog.Log("ANDROID ==> SdkPay call.\npayInfo ==> " + payInfo.InfoToJson());
            // Java receives the pay data as one JSON string rather than as separate fields.
            CallSDK("uPay", payInfo.InfoToJson());
        }

        public void SdkSubmitInfo(TSubmitInfo submitInfo, int submitAction)
        {
            TLog.Log("ANDROID ==> SdkSubmitInfo call.\nsubmitInfo ==> " + submitInfo.InfoToJson() + "\nsubmitAction ==> " + submitAction);
            // Two arguments go to Java: the role JSON, which holds no submit type, and the action
            // as an int.
            CallSDK("uSubmitInfo", submitInfo.InfoToJson(), submitAction);
        }

        public void SdkExit()
        {
            TLog.Log("ANDROID ==> SdkExit call.");
            CallSDK("uExit");
        }

        public TSDKConfig SdkGetConfig()
        {
            TLog.Log("ANDROID ==> SdkGetConfig call.");
            string retJson = CallSDK<string>("uGetConfig");
            return TSDKConfig.parseSDKConfig(retJson);
        }

        public void SdkGetNotice(int type, string serverId)
        {
            TLog.Log("ANDROID ==> SdkGetNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId);
            CallSDK("uGetNotice", type, serverId);
        }

        public void SdkGetNotice(int type, string serverId, string ext)
        {
            TLog.Log("ANDROID ==> SdkGetNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId + "\next ==> " + ext);
            CallSDK("uGetNotice", type, serverId, ext);
        }

        public void SdkShowNotice(int type, string serverId)
        {
            TLog.Log("ANDROID ==> SdkShowNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId);
            CallSDK("uShowNotice", type, serverId);
        }

        public void SdkShowNotice(int type, string serverId, string ext)
        {
            TLog.Log("ANDROID ==> SdkShowNotice call.\ntype ==> " + type + "\nserverId ==>" + serverId + "\next ==> " + ext);
            CallSDK("uShowNotice", type, serverId, ext);
        }

        public void SdkHideBallView()
        {
            TLog.Log("ANDROID ==> SdkHideBallView call.");
            CallSDK("uHideBallView");
        }

        public void SdkShowBallView()
        {
            TLog.Log("ANDROID ==> SdkShowBallView call.");
            CallSDK("uShowBallView");
        }

        public void SdkToHelpCenter()
        {
            TLog.Log("ANDROID ==> SdkToHelpCenter call.");
            CallSDK("uToHelpCenter");
        }

        public void SdkToUserCenter()
        {
            TLog.Log("ANDROID ==> SdkToUserCenter call.");
            CallSDK("uToUserCenter");
        }

        public void SdkSetLangCode(string landCode)
        {
            TLog.Log("ANDROID ==> SdkSetLandCode call.");
            CallSDK("uSetLanguageCode", landCode);
        }

        public void SdkTrackAds(string adsId, int stepId)
        {
            TLog.Log("ANDROID ==> SdkTrackAds call.\nadsId --> " + adsId + "\nstepId --> " + stepId);
            CallSDK("uTrackAds", adsId, stepId);
        }

        public string SdkGetDev()
        {
            TLog.Log("ANDROID ==> SdkGetDev call.");
            return CallSDK<string>("uGetDev");
        }

        public string SdkGetNetType()
        {
            TLog.Log("ANDROID ==> SdkGetNetType call.");
            return CallSDK<string>("uGetNetType");
        }

        public string SdkGetLangCode()
        {
            TLog.Log("ANDROID ==> SdkGetLangCode call.");
            return CallSDK<string>("uGetLangCode");
        }

        public void SdkGetProductDetail(string[] productIds)
        {
            TLog.Log("ANDROID ==> SdkGetProductDetail call.\nproductIds --> " + string.Join(",", productIds));
            
            AndroidJavaClass JArray = new AndroidJavaClass("java.lang.reflect.Array");
            // Creates a Java String[] of the same length through
            // java.lang.reflect.Array.newInstance, passing the String class as the element type;
            // for {"p1", "p2"} that is a String[2].
            AndroidJavaObject javaArrayObject = JArray.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.String"), productIds.Count());
            for (int i = 0; i < productIds.Count(); i++)
            {
                // Each slot i gets a new java.lang.String built from productIds[i], written with
                // Array.set.
                JArray.CallStatic("set", javaArrayObject, i, new AndroidJavaObject("java.lang.String", productIds[i]));
            }
            // Only this final call is wrapped by CallSDK; errors while building the array
            // propagate to the caller.
            CallSDK("uGetProductDetail", javaArrayObject);
        }

        public void SdkCheckObb() 
        {
            TLog.Log("ANDROID ==> SdkCheckObb call.");
            // Sets up the OBB receiver right before uObbCheck, the only place in these files where
            // that happens.
            TUObbCallBack.InitObbCallback();
            CallSDK("uObbCheck");
        }

        public void SdkSendDeepLink(string url)
        {
            TLog.Log("ANDROID ==> SdkSendDeepLink call. url --> " + url);
            CallSDK("uSendDeepLink", url);
        }

        public void SdkSetHandleAntiInJudgeStatus()
        {
            TLog.Log("ANDROID ==> SdkSetHandleAntiInJudgeStatus call.");
            // TUManger has already set up the anti-indulgence receiver before this call.
            CallSDK("uSetHandleAntiInJudgeStatus");
        }

        public void SdkVerifyIdCard(string name, string idCard)
        {
            TLog.Log("ANDROID ==> SdkVerifyIdCard call.\nname --> " + name + "\nidCard --> ***");
            // The full ID card number goes to Java; only the log line masks it.
            CallSDK("uVerifyIdCard", name, idCard);
        }
    }
}
