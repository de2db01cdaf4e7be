/*
 * Demo MonoBehaviour that drives the TUManger SDK facade from an immediate-mode GUI and logs each
 * callback it registers. Awake assigns a logging lambda to each static handler field on TUManger,
 * so the results of calls made later are reported through sendLog. OnGUI draws three labelled
 * sections of buttons: common calls, domestic-only calls and overseas-only calls. Each click
 * invokes one TUManger method with fixed sample data. Four calls return a value that is logged in
 * the same click: config, device ID, network type and language code. The rest return nothing here,
 * so any outcome can only show up through the handlers set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using ALRILIN;
using System;

public class SDKDemoHandler : MonoBehaviour
{

    public object UPSDK
    {
        get;
        private set;
    }

    /// <summary>
    /// Every log line passes through here, so each entry carries the "SDKDemoHandler --&gt; "
    /// prefix before it reaches TLog.Log.
    /// </summary>
    private void sendLog(string msg)
    {
        TLog.Log("SDKDemoHandler --> " + msg);
    }

    // Use this for initialization
    void Awake()
    {
        //SDK初始化回调
        TUManger.initSucHandler = () =>
            {
                // This lambda and the ones below run only when TUManger invokes them. Awake sets
                // them before OnGUI can issue SdkInit, so callbacks from the first calls already
                // have a target. Each "=" replaces any earlier handler rather than adding to it.
                sendLog("OnInitSuc.");
            };
        //SDK登录成功回调
        TUManger.loginSucHandler = (user) =>
            {
                // user.print() is called without a null check, so a login success must deliver a
                // user object.
                sendLog("OnLoginSuc.\nuser --> " + user.print());
            };
        //SDK登录失败回调
        TUManger.loginFailHandler = (code, msg) =>
            {
                // code and msg are concatenated as they are, and C# string concatenation renders a
                // null msg as nothing. The failure is only logged; no retry or UI follows.
                sendLog("OnLoginFail.\ncode --> " + code + "\nmsg --> " + msg);
            };
        //SDK注销回调
        TUManger.logoutHandler = () =>
            {
                sendLog("onSdkLogout.");
            };
        //SDK支付成功回调
        TUManger.paySucHandler = () =>
            {
                sendLog("OnSdkPaySucc.");
            };
        //SDK支付失败回调
        TUManger.payFailHandler = (code, msg) =>
            {
                sendLog("OnSdkPayFail.\ncode --> " + code + "\nmsg --> " + msg);
            };
        //SDK获取公告回调
        TUManger.getNoticeHandler = (url) =>
            {
                // Both notice handlers only log the URL they receive; nothing in this class opens
                // or stores it.
                sendLog("OnSdkGetNotice.\nurl --> " + url);
            };
        //SDK展示公告回调
        TUManger.showNoticeHandler = (url) =>
            {
                sendLog("OnSdkShowNotice.\nurl --> " + url);
            };
        //SDK需要实名认证回调
        TUManger.onNeedRealNameHandler = (isForce, tipsMsg) =>
            {
                // isForce is only written to the log through ToString. The handler takes no action
                // even when a forced real-name check is requested.
                sendLog("OnSdkNeedRealName.\nisForce --> " + isForce.ToString() + "\ntipsMsg --> " + tipsMsg);
            };
        //SDK未成年未处于游戏允许时间回调
        TUManger.onNotAllowTimeHanlder = (tipsMsg) =>
            {
                sendLog("OnSdkNotAllowTime.\ntipsMsg --> " + tipsMsg);
            };
        //SDK游戏时长超时回调
        TUManger.onGameTimeTooLongHandler = (tipsMsg) =>
            {
                sendLog("OnSdkGameTimeTooLong.\ntipsMsg --> " + tipsMsg);
            };
        //SDK用户实名认证成功回调
        TUManger.onVerifyIdCardSuccHandler = (tipsMsg) =>
            {
                sendLog("OnSdkVerifyIdCardSucc.\ntipsMsg --> " + tipsMsg);
            };
        //SDK用实名认证失败回调
        TUManger.onVerifyIdCardFailHandler = (code, msg) =>
            {
                sendLog("OnSdkVerifyIdCardFail.\ncode -->" + code + "\nmsg --> " + msg);
            };
        //SDK绑定账户成功回调
        TUManger.bindSucHandler = (user) =>
            {
                // The same rule as on login applies: user must be non-null, because print() is
                // called on it directly.
                sendLog("OnSdkBindSucc.\nuser --> " + user.print());
            };
        //SDK绑定账户失败回调
        TUManger.bindFailHandler = (code, msg) =>
            {
                sendLog("OnSdkBindFail.\ncode --> " + code + "\nmsg --> " + msg);
            };
        //SDK获取产品信息回调
        TUManger.getProductDetailHandler = (detailInfo) =>
            {
                // detailInfo maps each product ID to an inner dictionary of that product's fields.
                // The loop writes one pipe-separated line per product after this header.
                sendLog("OnSdkGetProductPrice. \n");
                foreach (KeyValuePair<string, object> pair in detailInfo)
                {
                    string productID = pair.Key;
                    // The as-cast gives null when a value is not a Dictionary<string, object>, and
                    // the indexers below throw KeyNotFoundException for a missing key. So every
                    // entry must carry type, price, title and description.
                    Dictionary<string, object> productInfo = pair.Value as Dictionary<string, object>;
                    string pType = Convert.ToString(productInfo["type"]);
                    // Only the exact string inapp takes this branch. Any other type goes to the
                    // else branch, which also requires a subscriptionPeriod entry. Example:
                    // product 6 with type inapp logs "6|inapp|<price>|<title>|<description>".
                    if (pType.Equals("inapp"))
                    {
                        string price = Convert.ToString(productInfo["price"]);
                        string title = Convert.ToString(productInfo["title"]);
                        string desc = Convert.ToString(productInfo["description"]);
                        sendLog(productID + "|" + pType + "|" + price + "|" + title + "|" + desc);
                    }
                    else
                    {
                        string price = Convert.ToString(productInfo["price"]);
                        string title = Convert.ToString(productInfo["title"]);
                        string desc = Convert.ToString(productInfo["description"]);
                        string period = Convert.ToString(productInfo["subscriptionPeriod"]);
                        // Non-inapp lines add a sixth field, giving
                        // ID|type|price|title|description|period.
                        sendLog(productID + "|" + pType + "|" + price + "|" + title + "|" + desc + "|" + period);
                    }
                }
            };
        //SDK检测ObbSuc回调
        TUManger.checkObbSucHandler = () =>
            {
                sendLog("OnSdkCheckObbSuc.");
            };
        //SDK检测ObbFail回调
        TUManger.checkObbFailHandler = (msg) =>
            {
                sendLog("OnSdkCheckObbFail.\nmsg --> " + msg);
            };
    }

    void OnGUI()
    {
        // OnGUI can run several times per frame, and GUI.Button returns true only for the event in
        // which a click completes, so each SDK call fires once per click. The TextField return
        // values are ignored, so these banners only mark sections and discard any edits. The
        // overseas pay button identifies the item by PayGoodsId; the domestic one sets PayMoney,
        // PayOrderName and PayTestEv = true instead. The four role buttons send the same
        // TSubmitInfo with event code 1 (create), 2 (enter game), 3 (level up, adding RoleTimeUp)
        // or 4 (rename, new RoleName plus LastRoleName).
        GUI.TextField(new Rect(50, 20, 1000, 20), "----------------------------------------------------------------------------------------------------->通用接口 开始<-----------------------------------------------------------------------------------------------------");
        //SDK初始化按钮
        if (GUI.Button(new Rect(50, 50, 100, 50), "SDK初始化"))
            TUManger.SdkInit();
        //SDK登录按钮
        if (GUI.Button(new Rect(200, 50, 100, 50), "SDK登录"))
            TUManger.SdkLogin();
        //SDK支付按钮
        if (GUI.Button(new Rect(50, 120, 100, 50), "SDK海外支付"))
            TUManger.SdkPay(new TPayInfo() { PayGoodsId = 6, PayOrderId = "100000", PayExt = "支付扩展字段", PayRoleId = "101010", PayRoleName = "炖土豆", PayRoleLevel = 10, PayServerId = "100", PayServerName = "全球征战", PayRoleVip = 10, PayRoleBalance = 100 });
        //SDK国内支付按钮
        if (GUI.Button(new Rect(200, 120, 100, 50), "SDK国内支付"))
            TUManger.SdkPay(new TPayInfo() { PayMoney = 1, PayOrderName = "1元支付测试", PayOrderId = "100000", PayExt = "支付扩展字段", PayRoleId = "101010", PayRoleName = "炖土豆", PayRoleLevel = 10, PayServerId = "100", PayServerName = "全球征战", PayRoleVip = 10, PayRoleBalance = 100, PayTestEv = true });
        //SDK退出游戏按钮
        if (GUI.Button(new Rect(350, 120, 100, 50), "SDK退出游戏"))
            TUManger.SdkExit();
        //SDK角色创建
        if (GUI.Button(new Rect(50, 190, 100, 50), "角色创建"))
            TUManger.SdkSubmitInfo(new TSubmitInfo() { RoleId = "101010", RoleName = "炖土豆", RoleLevel = 10, ServerId = "100", ServerName = "全球征战", RoleBalance = 100, RoleVip = 10, RoleParty = "土豆是一家", RoleTimeCreate = 154627200, Ext = "游戏扩展字段" }, 1);
        //SDK角色进入游戏
        if (GUI.Button(new Rect(200, 190, 100, 50), "角色进入游戏"))
            TUManger.SdkSubmitInfo(new TSubmitInfo() { RoleId = "101010", RoleName = "炖土豆", RoleLevel = 10, ServerId = "100", ServerName = "全球征战", RoleBalance = 100, RoleVip = 10, RoleParty = "土豆是一家", RoleTimeCreate = 154627200, Ext = "游戏扩展字段" }, 2);
        //SDK角色升级
        if (GUI.Button(new Rect(350, 190, 100, 50), "角色升级"))
            TUManger.SdkSubmitInfo(new TSubmitInfo() { RoleId = "101010", RoleName = "炖土豆", RoleLevel = 10, ServerId = "100", ServerName = "全球征战", RoleBalance = 100, RoleVip = 10, RoleParty = "土豆是一家", RoleTimeCreate = 154627200, Ext = "游戏扩展字段", RoleTimeUp = 154627211 }, 3);
        //SDK角色改名
        if (GUI.Button(new Rect(500, 190, 100, 50), "角色改名"))
            TUManger.SdkSubmitInfo(new TSubmitInfo() { RoleId = "101010", RoleName = "炖大鹅", RoleLevel = 10, ServerId = "100", ServerName = "全球征战", RoleBalance = 100, RoleVip = 10, RoleParty = "土豆是一家", RoleTimeCreate = 154627200, Ext = "游戏扩展字段", LastRoleName = "炖土豆" }, 4);
        //获取公告按钮
        if (GUI.Button(new Rect(50, 260, 100, 50), "获取公告"))
            TUManger.SdkGetNotice(2, "demo01");
        //展示公告按钮
        if (GUI.Button(new Rect(200, 260, 100, 50), "展示公告"))
            TUManger.SdkShowNotice(2, "demo01");
        //打印sdk配置按钮
        if (GUI.Button(new Rect(50, 330, 100, 50), "获取SDK配置"))
        {
            // print() is called directly on the result, so SdkGetConfig must return a non-null
            // config.
            TSDKConfig sdkConfig = TUManger.SdkGetConfig();
            sendLog(sdkConfig.print());
        }
        //获取设备ID
        if (GUI.Button(new Rect(200, 330, 100, 50), "获取设备ID"))
        {
            // The device ID, network type and language code calls return strings at once. They are
            // logged in the same click, not through an Awake handler.
            string devID = TUManger.SdkGetDev();
            sendLog(devID);
        }
        //获取联网类型按钮
        if (GUI.Button(new Rect(350, 330, 100, 50), "获取网络类型"))
        {
            // The string is logged exactly as returned.
            string str = TUManger.SdkGetNetType();
            sendLog(str);
        }
        //获取语言按钮
        if (GUI.Button(new Rect(500, 330, 100, 50), "获取语言代码"))
        {
            // This reads the code currently in effect, so it reflects any earlier SdkSetLangCode
            // click in the overseas section.
            string langcode = TUManger.SdkGetLangCode();
            sendLog(langcode);
        }
        //发送深度链接
        if (GUI.Button(new Rect(650, 330, 100, 50), "发送深链"))
            TUManger.SdkSendDeepLink("https://play.google.com/store/account/subscriptions?sku=com.example.app.googleplay.12&package=com.example.app.googleplay");
        // All rectangles use fixed pixel positions and sizes, with banners at y 20, 390, 420, 520,
        // 560 and 950. Nothing here scales them by screen size.
        GUI.TextField(new Rect(50, 390, 1000, 20), "----------------------------------------------------------------------------------------------------->通用接口 结束<-----------------------------------------------------------------------------------------------------");

        // Domestic-only section: floating-ball visibility, the user centre, setup of
        // anti-addiction status handling, and real-name verification with a fixed name and ID
        // number. Verification results reach onVerifyIdCardSuccHandler or
        // onVerifyIdCardFailHandler as registered in Awake.
        GUI.TextField(new Rect(50, 420, 1000, 20), "----------------------------------------------------------------------------------------------------->国内专属接口 开始<-----------------------------------------------------------------------------------------------------");
        //隐藏悬浮球按钮
        if (GUI.Button(new Rect(50, 450, 100, 50), "隐藏悬浮球"))
            TUManger.SdkHideBallView();
        //显示悬浮球按钮
        if (GUI.Button(new Rect(200, 450, 100, 50), "显示悬浮球"))
            TUManger.SdkShowBallView();
        //进入用户中心按钮
        if (GUI.Button(new Rect(350, 450, 150, 50), "打开SDK用户中心"))
            TUManger.SdkToUserCenter();
        //设置处理防沉迷回调按钮
        if (GUI.Button(new Rect(550, 450, 150, 50), "设置处理防沉迷回调"))
            TUManger.SdkSetHandleAntiInJudgeStatus();
        //实名认证按钮
        if (GUI.Button(new Rect(750, 450, 150, 50), "实名认证"))
            TUManger.SdkVerifyIdCard("小明", "000000200001010000");
        // End of the domestic section; the next banner starts 40 pixels lower.
        GUI.TextField(new Rect(50, 520, 1000, 20), "----------------------------------------------------------------------------------------------------->国内专属接口 结束<-----------------------------------------------------------------------------------------------------");

        // Overseas-only section. SdKBindAccount takes 1, 2 or 3 for the three bind buttons in the
        // order they are drawn, and the bind handlers from Awake log the outcome. SdkSetLangCode
        // is given zh-Hans or en.
        GUI.TextField(new Rect(50, 560, 1000, 20), "----------------------------------------------------------------------------------------------------->海外专属接口 开始<-----------------------------------------------------------------------------------------------------");
        //绑定账户按钮
        if (GUI.Button(new Rect(50, 600, 100, 50), "绑定帐号"))
            TUManger.SdKBindAccount(1);
        //绑定Facebook按钮
        if (GUI.Button(new Rect(200, 600, 100, 50), "绑定Facebook"))
            TUManger.SdKBindAccount(2);
        //绑定Google按钮
        if (GUI.Button(new Rect(350, 600, 100, 50), "绑定Google"))
            TUManger.SdKBindAccount(3);
        //打开FAQ按钮
        if (GUI.Button(new Rect(50, 670, 100, 50), "打开帮助中心"))
            TUManger.SdkToHelpCenter();
        //设置简体语言按钮
        if (GUI.Button(new Rect(200, 670, 100, 50), "设置简体语言"))
            TUManger.SdkSetLangCode("zh-Hans");
        //设置英文语言按钮
        if (GUI.Button(new Rect(350, 670, 100, 50), "设置英文语言"))
            TUManger.SdkSetLangCode("en");
        //获取产品详情
        if (GUI.Button(new Rect(50, 740, 200, 50), "获取产品详情"))
        {
            // The array is first filled with 5 through 16.
            string[] productIDs = { "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "15", "16" };
            // The last two slots are then overwritten, so the array actually sent is 5 to 14, then
            // 18, then 17. IDs 15 and 16 are never requested.
            productIDs[10] = "18";
            productIDs[11] = "17";
            // Details delivered to getProductDetailHandler are logged as one line per product.
            TUManger.SdkGetProductDetail(productIDs);
        }
        //检测OBB文件
        if (GUI.Button(new Rect(50, 810, 200, 50), "开始检测OBB"))
        {
            // The check's result is reported through checkObbSucHandler or checkObbFailHandler.
            TUManger.SdkCheckObb();
        }
        //广告变现转化追踪
        if (GUI.Button(new Rect(50, 880, 200, 50), "广告变现步骤转化追踪"))
        {
            // One click sends all four free_gift steps, 1 through 4, back to back and in that
            // order.
            TUManger.SdkTrackAds("free_gift", 1);
            TUManger.SdkTrackAds("free_gift", 2);
            TUManger.SdkTrackAds("free_gift", 3);
            TUManger.SdkTrackAds("free_gift", 4);
        }
        // The closing banner sits below the last button row, whose top is at 880 and bottom at
        // 930.
        GUI.TextField(new Rect(50, 950, 1000, 20), "----------------------------------------------------------------------------------------------------->海外专属接口 结束<-----------------------------------------------------------------------------------------------------");
    }
}
