/*
 * Takes the native SDK's results, which arrive as string messages addressed by object and method
 * name, and passes each to the matching static handler in TUManger. InitSDKCallback must run
 * before any message arrives, so that the receiver object exists. TUAntiIndulgeCallback shares
 * InitCallbackObject, ParseJson, GetString and ParseError from here. Each callback logs the event,
 * reads its JSON where needed, and calls its handler only when one is set, so an unset handler
 * drops the result. A login or bind success that yields no TUser is sent down the failure path
 * instead.
 */
using System.Collections.Generic;
using ALRILIN.MiniJSON;
using UnityEngine;

namespace ALRILIN
{
    /// <summary>
    /// Receiver of the native SDK's results. It lives on the GameObject named
    /// TConstants.USDK_ANDROID_SDK_OBJECT, which the native side addresses by UnitySendMessage
    /// (object name, method name, one string argument); each method hands the result to the
    /// matching TUManger handler.
    /// </summary>
    public class ALRILINCallBack : MonoBehaviour
    {
        /// <summary>
        /// Cached receiver. OnDestroy clears it so that the next InitSDKCallback builds a new one
        /// rather than returning a destroyed component.
        /// </summary>
        private static ALRILINCallBack _instance;

        /// <summary>
        /// Creates the receiver object once and keeps it across scene loads; later calls return the
        /// same component.
        /// </summary>
        public static ALRILINCallBack InitSDKCallback()
        {
            if (_instance == null)
            {
                _instance = InitCallbackObject<ALRILINCallBack>(TConstants.USDK_ANDROID_SDK_OBJECT);
            }
            return _instance;
        }

        internal static T InitCallbackObject<T>(string objectName) where T : Component
        {
            // An object that already has the name is reused, so native messages keep a single
            // target. Unity's GameObject.Find sees only active objects. Only a newly created
            // object is marked DontDestroyOnLoad.
            GameObject callback = GameObject.Find(objectName);
            if (callback == null)
            {
                callback = new GameObject(objectName);
                UnityEngine.Object.DontDestroyOnLoad(callback);
            }
            // The component is added only if it is missing. A second copy would receive every
            // message twice, because Ui.Send invokes the method on each matching component.
            T component = callback.GetComponent<T>();
            if (component == null)
            {
                component = callback.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Null when the message is not a JSON object.
        /// </summary>
        internal static Dictionary<string, object> ParseJson(string json)
        {
            // The cast turns anything other than a JSON object, such as an array, string or
            // number, into null.
            return Json.Deserialize(json) as Dictionary<string, object>;
        }

        internal static string GetString(Dictionary<string, object> dict, string key, string defaultValue)
        {
            object value;
            // A null dictionary is accepted, so callers may pass ParseJson's result without
            // checking it. Non-string values come back through ToString, e.g. the number 1001 as
            // "1001".
            if (dict != null && dict.TryGetValue(key, out value) && value != null)
            {
                return value.ToString();
            }
            return defaultValue;
        }

        /// <summary>
        /// Reads "code" and "msg" of a failure message; a message that cannot be read gives -1 and
        /// TConstants.USDK_ERR.
        /// </summary>
        internal static void ParseError(string json, out int code, out string msg)
        {
            Dictionary<string, object> dict = ParseJson(json);
            // Example: {"code":1001,"msg":"x"} gives 1001 and "x". {"code":"abc"} gives -1 and
            // TConstants.USDK_ERR, because code stays -1 unless its text parses as an int.
            code = -1;
            msg = GetString(dict, TConstants.USDK_MSG, TConstants.USDK_ERR);
            string codeText = GetString(dict, TConstants.USDK_CODE, null);
            int parsed;
            if (codeText != null && int.TryParse(codeText, out parsed))
            {
                code = parsed;
            }
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// The message text is not used; only the event is forwarded. OnLogout and OnPaySuc work
        /// the same way.
        /// </summary>
        public void OnInitSuc(string msg)
        {
            TLog.Log("callback --> OnInitSuc.");
            if (TUManger.initSucHandler != null)
            {
                TUManger.initSucHandler();
            }
        }

        public void OnLoginSuc(string jsonData)
        {
            TLog.Log("callback --> OnLoginSuc.");
            // A success message that gives no user counts as a failure: the same text goes to
            // OnLoginFail, and loginSucHandler is not called.
            TUser user = TUser.parseLoginRet(jsonData);
            if (user == null)
            {
                OnLoginFail(jsonData);
                return;
            }
            if (TUManger.loginSucHandler != null)
            {
                TUManger.loginSucHandler(user);
            }
        }

        public void OnLoginFail(string jsonData)
        {
            int code;
            string msg;
            ParseError(jsonData, out code, out msg);
            TLog.Log("callback --> OnLoginFail. code --> " + code + " msg --> " + msg);
            if (TUManger.loginFailHandler != null)
            {
                TUManger.loginFailHandler(code, msg);
            }
        }

        public void OnLogout(string msg)
        {
            TLog.Log("callback --> OnLogout.");
            if (TUManger.logoutHandler != null)
            {
                TUManger.logoutHandler();
            }
        }

        public void OnPaySuc(string msg)
        {
            TLog.Log("callback --> OnPaySuc.");
            if (TUManger.paySucHandler != null)
            {
                TUManger.paySucHandler();
            }
        }

        public void OnPayFail(string jsonData)
        {
            int code;
            string msg;
            ParseError(jsonData, out code, out msg);
            TLog.Log("callback --> OnPayFail. code --> " + code + " msg --> " + msg);
            if (TUManger.payFailHandler != null)
            {
                TUManger.payFailHandler(code, msg);
            }
        }

        /// <summary>
        /// The url is logged and passed on unchanged, as it is in OnShowNotice.
        /// </summary>
        public void OnGetNotice(string url)
        {
            TLog.Log("callback --> OnGetNotice. url --> " + url);
            if (TUManger.getNoticeHandler != null)
            {
                TUManger.getNoticeHandler(url);
            }
        }

        public void OnShowNotice(string url)
        {
            TLog.Log("callback --> OnShowNotice. url --> " + url);
            if (TUManger.showNoticeHandler != null)
            {
                TUManger.showNoticeHandler(url);
            }
        }

        public void OnBindSuc(string jsonData)
        {
            TLog.Log("callback --> OnBindSuc.");
            // Same fallback as OnLoginSuc: if the message gives no user, it goes to OnBindFail.
            TUser user = TUser.parseLoginRet(jsonData);
            if (user == null)
            {
                OnBindFail(jsonData);
                return;
            }
            if (TUManger.bindSucHandler != null)
            {
                TUManger.bindSucHandler(user);
            }
        }

        public void OnBindFail(string jsonData)
        {
            int code;
            string msg;
            ParseError(jsonData, out code, out msg);
            TLog.Log("callback --> OnBindFail. code --> " + code + " msg --> " + msg);
            if (TUManger.bindFailHandler != null)
            {
                TUManger.bindFailHandler(code, msg);
            }
        }

        /// <summary>
        /// The message is a JSON object keyed by product id, each value an object with the
        /// product's type, price, title and description.
        /// </summary>
        public void OnGetProductDetail(string jsonData)
        {
            // A message that is not a JSON object is only logged as an error;
            // getProductDetailHandler is not called.
            Dictionary<string, object> detailInfo = ParseJson(jsonData);
            if (detailInfo == null)
            {
                TLog.LogError("callback --> OnGetProductDetail. " + TConstants.USDK_ERR);
                return;
            }
            // Count is the number of product ids in the message.
            TLog.Log("callback --> OnGetProductDetail. count --> " + detailInfo.Count);
            if (TUManger.getProductDetailHandler != null)
            {
                TUManger.getProductDetailHandler(detailInfo);
            }
        }
    }
}
