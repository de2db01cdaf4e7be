/*
 * Static entry point the game calls for every SDK feature: each public method logs its arguments
 * through TLog and forwards the call to one IUsdkApi instance chosen by GetUsdkApi. That instance
 * is created on first use for the current platform and kept in usdkApi for the rest of the run.
 * Results come back through the public static delegate fields, which the game assigns; nothing in
 * this class invokes them. Receivers are set up by the calls that need them: SdkInit on Android
 * and the default platform, SdkCheckObb on Android, and SdkSetHandleAntiInJudgeStatus here on
 * every platform.
 */
using System.Collections.Generic;
using ALRILIN.MiniJSON;
using UnityEngine;

namespace ALRILIN
{
    public class TUManger
    {
        /// <summary>
        /// Null until the first call through GetUsdkApi; after that, every facade method reuses the
        /// same object.
        /// </summary>
        private static IUsdkApi usdkApi = null;

        /// <summary>
        /// SDK初始化成功回调
        /// </summary>
        public delegate void InitSucHandler();
        /// <summary>
        /// Each handler field is a public static slot that the game fills before calling the
        /// matching method; an unassigned slot stays null.
        /// </summary>
        public static InitSucHandler initSucHandler;

        /// <summary>
        /// SDK登陆成功回调
        /// </summary>
        public delegate void LoginSucHandler(TUser userRet);
        public static LoginSucHandler loginSucHandler;

        /// <summary>
        /// SDK登陆失败回调
        /// </summary>
        public delegate void LoginFailHandler(int code, string msg);
        public static LoginFailHandler loginFailHandler;

        /// <summary>
        /// SDK登出回调
        /// </summary>
        public delegate void LogoutHandler();
        public static LogoutHandler logoutHandler;

        /// <summary>
        /// SDK支付成功回调
        /// </summary>
        public delegate void PaySucHandler();
        public static PaySucHandler paySucHandler;

        /// <summary>
        /// SDK支付失败回调
        /// </summary>
        public delegate void PayFailHandler(int code, string msg);
        public static PayFailHandler payFailHandler;

        /// <summary>
        /// SDK获取公告成功
        /// </summary>
        public delegate void GetNoticeHandler(string url);
        public static GetNoticeHandler getNoticeHandler;

        /// <summary>
        /// SDK显示公告成功回调
        /// </summary>
        public delegate void ShowNoticeHandler(string url);
        public static ShowNoticeHandler showNoticeHandler;

        /// <summary>
        /// 防沉迷-需要实名认证
        /// </summary>
        public delegate void OnNeedRealNameHandler(bool isForce, string tipsMsg);
        public static OnNeedRealNameHandler onNeedRealNameHandler;

        /// <summary>
        /// 防沉迷-不在允许游戏时间
        /// </summary>
        public delegate void OnNotAllowTimeHandler(string tipsMsg);
        public static OnNotAllowTimeHandler onNotAllowTimeHanlder;

        /// <summary>
        /// 防沉迷-超过单次允许时长
        /// </summary>
        public delegate void OnGameTimeTooLongHandler(string tipsMsg);
        public static OnGameTimeTooLongHandler onGameTimeTooLongHandler;
        
        /// <summary>
        /// 防沉迷-实名认证成功
        /// </summary>
        public delegate void OnVerifyIdCardSuccHandler(string tipsMsg);
        public static OnVerifyIdCardSuccHandler onVerifyIdCardSuccHandler;

        /// <summary>
        /// 防沉迷-实名认证失败
        /// </summary>
        public delegate void OnVerifyIdCardFailHandler(int code, string msg);
        public static OnVerifyIdCardFailHandler onVerifyIdCardFailHandler;

        /// <summary>
        /// 账号绑定成功
        /// </summary>
        public delegate void BindSucHandler(TUser userRet);
        public static BindSucHandler bindSucHandler;

        /// <summary>
        /// 账号绑定失败
        /// </summary>
        public delegate void BindFailHandler(int code, string msg);
        public static BindFailHandler bindFailHandler;

        /// <summary>
        /// 商品详情查询
        /// </summary>
        public delegate void GetProductDetailHandler(Dictionary<string, object> detailInfo);
        public static GetProductDetailHandler getProductDetailHandler;

        /// <summary>
        /// 检查obb文件完成
        /// </summary>
        public delegate void CheckObbSucHandler();
        public static CheckObbSucHandler checkObbSucHandler;

        /// <summary>
        /// 检查obb文件失败
        /// </summary>
        public delegate void CheckObbFailHandler(string msg);
        public static CheckObbFailHandler checkObbFailHandler;

        /// <summary>
        /// Chooses the implementation from Application.platform: Android gets UsdkAndroidApi,
        /// iPhone gets UsdkiOSApi, and every other platform, the Unity editor included, gets
        /// UsdkDefaultApi. Each branch creates an instance only when usdkApi is null, so whichever
        /// is made first is returned from then on.
        /// </summary>
        private static IUsdkApi GetUsdkApi()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (usdkApi == null)
                {
                    // Constructing UsdkAndroidApi fetches the Java activity object once; later
                    // calls reuse it through the cached instance.
                    usdkApi = new UsdkAndroidApi();
                }
                return usdkApi;

            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (usdkApi == null)
                {
                    usdkApi = new UsdkiOSApi();
                }
                return usdkApi;

            }
            else
            {
                if (usdkApi == null)
                {
                    usdkApi = new UsdkDefaultApi();
                }
                return usdkApi;
            }
        }


	    /// <summary>
        /// 初始化SDK
        /// </summary>
        public static void SdkInit() {
            // On Android and the default platform, the implementation sets up the ALRILINCallBack
            // receiver as part of this call; the iOS implementation only logs.
            TLog.Log("call api --> SdkInit.");
            GetUsdkApi().SdkInit();
        }

	    /// <summary>
        /// 登录游戏
        /// </summary>
        public static void SdkLogin() {
            TLog.Log("call api --> SdkLogin.");
            GetUsdkApi().SdkLogin();
        }

        /// <summary>
        /// 游戏支付
        /// 当游戏开启了充值功能时必须调用此接口
        /// 当游戏自身没有充值功能时不需要调用
        /// </summary>
        /// <param name="payInfo"></param>
        public static void SdkPay(TPayInfo payInfo)
        {
            // payInfo.InfoToJson is called for the log line before forwarding, so a null payInfo
            // throws here and never reaches the platform layer.
            TLog.Log("call api --> SdkPay.\npayInfo --> " + payInfo.InfoToJson());
            GetUsdkApi().SdkPay(payInfo);
        }

        /// <summary>
        /// 上报角色数据
        /// </summary>
        /// <param name="submitInfo"></param>
        /// <param name="submitAction"></param>
        public static void SdkSubmitInfo(TSubmitInfo submitInfo, int submitAction) {
            // submitInfo is serialized for the log before forwarding; the Android layer serializes
            // it again and sends submitAction as a separate argument, not inside the JSON.
            TLog.Log("call api --> SdkSubmitInfo.\nsubmitInfo --> " + submitInfo.InfoToJson() + "\nsubmitAction --> " + submitAction);
            GetUsdkApi().SdkSubmitInfo(submitInfo, submitAction);
        }

        /// <summary>
        /// SDK退出游戏
        /// </summary>
        public static void SdkExit() {
            TLog.Log("call api --> SdkExit.");
            GetUsdkApi().SdkExit();
        }	

        /// <summary>
        /// SDK的参数配置
        /// </summary>
        /// <returns></returns>
        public static TSDKConfig SdkGetConfig() {
            TLog.Log("call api --> TSDKConfig.");
            // The result depends on the platform: Android parses the Java JSON with
            // TSDKConfig.parseSDKConfig, the default platform returns fixed values of "1", and iOS
            // returns a TSDKConfig made by its parameterless constructor.
            return GetUsdkApi().SdkGetConfig();
        }

        /// <summary>
        /// 直接弹出公告按钮
        /// </summary>
        /// <param name="type"></param>
        /// <param name="serverId"></param>
        public static void SdkShowNotice(int type, string serverId)
        {
            // The overloads with ext forward it as a third argument; on Android both reach the
            // same Java method, uShowNotice, with two or three arguments.
            TLog.Log("call api --> SdkShowNotice.\ntype --> " + type + "\nserverId --> " + serverId);
            GetUsdkApi().SdkShowNotice(type, serverId);
        }

        public static void SdkShowNotice(int type, string serverId,string ext)
        {
            TLog.Log("call api --> SdkShowNotice.\ntype --> " + type + "\nserverId --> " + serverId + "\next --> " + ext);
            GetUsdkApi().SdkShowNotice(type, serverId,ext);
        }

        /// <summary>
        /// 获取公告Url
        /// </summary>
        /// <param name="type"></param>
        /// <param name="serverId"></param>
        public static void SdkGetNotice(int type, string serverId)
        {
            TLog.Log("call api --> SdkShowNotice.\ntype --> " + type + "\nserverId --> " + serverId);
            // Returns nothing; Android forwards to uGetNotice and the other platforms only log.
            GetUsdkApi().SdkGetNotice(type, serverId);
        }

        public static void SdkGetNotice(int type, string serverId, string ext)
        {
            TLog.Log("call api --> SdkGetNotice.\ntype --> " + type + "\nserverId --> " + serverId + "\next --> " + ext);
            GetUsdkApi().SdkGetNotice(type, serverId, ext);
        }

        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <returns></returns>
        public static string SdkGetDev()
        {
            TLog.Log("call api --> SdkGetDev.");
            // Android returns the Java string, or null when that call throws; the default and iOS
            // layers return a fixed string.
            return GetUsdkApi().SdkGetDev();
        }

        /// <summary>
        /// 获取当前的网络连接类型
        /// </summary>
        /// <returns></returns>
        public static string SdkGetNetType()
        {
            TLog.Log("call api --> SdkGetNetType.");
            // Same pattern: the Java result on Android, null if that call throws, and a fixed
            // string elsewhere.
            return GetUsdkApi().SdkGetNetType();
        }

 
        /// <summary>
        /// 获取语言区域
        /// </summary>
        /// <returns></returns>
        public static string SdkGetLangCode()
        {
            TLog.Log("call api --> SdkGetLangCode.");
            return GetUsdkApi().SdkGetLangCode();
        }

        /// <summary>
        /// 发送应用启动协议指令url
        /// </summary>
        /// <param name="url"></param>
        public static void SdkSendDeepLink(string url) {
            TLog.Log("call api --> SdkSendDeepLink. url --> " + url);
            GetUsdkApi().SdkSendDeepLink(url);
        }

        /// <summary>
        /// 防沉迷回调设置
        /// </summary>
        public static void SdkSetHandleAntiInJudgeStatus() {
            TLog.Log("call api --> SdkSetHandleAntiInJudgeStatus");
            // The anti-indulgence receiver is set up here, on every platform, before the platform
            // call, unlike the OBB receiver, which only the Android layer sets up inside
            // SdkCheckObb.
            TUAntiIndulgeCallback.InitAntiIndulgeCallback();
            GetUsdkApi().SdkSetHandleAntiInJudgeStatus();
        }

        /// <summary>
        /// 实名认证
        /// </summary>
        /// <param name="name"></param>
        /// <param name="idCard"></param>
        public static void SdkVerifyIdCard(string name, string idCard) {
            // The ID card number is replaced by *** in this log line and in every platform's log;
            // only the real argument is forwarded.
            TLog.Log("call api --> SdkVerifyIdCard\nname --> " + name + "\nidCard --> ***");
            GetUsdkApi().SdkVerifyIdCard(name, idCard);
        }

        /// <summary>
        /// 显示悬浮窗
        /// </summary>
        public static void  SdkShowBallView() {
            TLog.Log("call api --> SdkShowBallView.");
            GetUsdkApi().SdkShowBallView();
        }

        /// <summary>
        /// 隐藏悬浮窗
        /// </summary>
        public static void  SdkHideBallView() {
            TLog.Log("call api --> SdkHideBallView.");
            GetUsdkApi().SdkHideBallView();
        }

        /// <summary>
        /// 跳转个人中心页面
        /// </summary>
        public static void  SdkToUserCenter() {
            TLog.Log("call api --> SdkToUserCenter.");
            GetUsdkApi().SdkToUserCenter();
        }

        /// <summary>
        /// 跳转绑定指引页面
        /// 绑定账号接口
        /// </summary>
        /// <param name="bindAction">绑定指引参数</param>
        public static void SdKBindAccount(int bindAction) {
            TLog.Log("call api --> SdkBindAccount.\nbindAction --> " + bindAction);
            // bindAction is forwarded unchanged; on Android it becomes the int argument of
            // uBindAccount.
            GetUsdkApi().SdKBindAccount(bindAction);
        }

        /// <summary>
        /// 检查obb文件接口
        /// </summary>
        public static void SdkCheckObb() {
            TLog.Log("call api --> SdkCheckObb.");
            // On Android, the OBB receiver is set up immediately before the Java check starts; the
            // other platforms only log and report nothing back.
            GetUsdkApi().SdkCheckObb();
        }

        /// <summary>
        /// 跳转帮助中心
        /// </summary>
        public static void SdkToHelpCenter(){
            TLog.Log("call api --> SdkToHelpCenter.");
            GetUsdkApi().SdkToHelpCenter();
        }


        /// <summary>
        /// 设置语言区域
        /// </summary>
        /// <param name="landCode"></param>
        public static void SdkSetLangCode(string landCode) {
            TLog.Log("call api --> SdkSetLangCode.\nlandCode --> " + landCode);
            // Only Android forwards the code, to uSetLanguageCode; the default and iOS layers
            // ignore it, and their SdkGetLangCode keeps returning a fixed value.
            GetUsdkApi().SdkSetLangCode(landCode);
        }

        /// <summary>
        /// 第三方广告参数上报接口
        /// </summary>
        /// <param name="adsId"></param>
        /// <param name="stepId"></param>
        public static void SdkTrackAds(string adsId, int stepId) {
            TLog.Log("call api --> SdkTrackAds.\nadsId --> " + adsId + "\nstepId --> " + stepId);
            GetUsdkApi().SdkTrackAds(adsId, stepId);
        }


        public static void SdkGetProductDetail(string[] productIds) {
            // Null or empty input returns here without logging, which keeps the platform layers
            // from calling string.Join or Count on null and keeps Android from sending Java an
            // empty array.
            if (productIds == null || productIds.Length == 0) {
                return;
            }
            // For {"a", "b"}, the log shows productId --> a,b.
            TLog.Log("call api --> SdkGetProductDetail.\nproductId --> " + string.Join(",", productIds));
            GetUsdkApi().SdkGetProductDetail(productIds);
        }


    }
}
