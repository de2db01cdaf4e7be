/*
 * Receives the native real-name and play-time results on its own named object, separate from
 * ALRILINCallBack's, and forwards each to its TUManger handler when one is set. It reuses
 * ALRILINCallBack's creation and JSON helpers. A message that is not a JSON object, or lacks a
 * key, yields defaults rather than an error: empty tips text, isForce false, and code -1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALRILIN
{
    /// <summary>
    /// Receiver of the native anti-indulgence (real-name and play-time) results, on the GameObject
    /// named TConstants.USDK_ANDROID_ANTI_INDULGE_OBJECT. Messages are JSON objects carrying
    /// "tipsMsg", plus "isForce" for a real-name request and "code"/"msg" for a failed
    /// verification.
    /// </summary>
    public class TUAntiIndulgeCallback : MonoBehaviour
    {
        /// <summary>
        /// Cleared in OnDestroy so that InitAntiIndulgeCallback can recreate the receiver.
        /// </summary>
        private static TUAntiIndulgeCallback _instance;

        public static TUAntiIndulgeCallback InitAntiIndulgeCallback()
        {
            if (_instance == null)
            {
                // A separate object name from the SDK receiver's, so the native side addresses
                // anti-indulgence messages to this object alone.
                _instance = ALRILINCallBack.InitCallbackObject<TUAntiIndulgeCallback>(TConstants.USDK_ANDROID_ANTI_INDULGE_OBJECT);
            }
            return _instance;
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        private static string GetTipsMsg(string jsonData)
        {
            return ALRILINCallBack.GetString(ALRILINCallBack.ParseJson(jsonData), TConstants.USDK_TIPS_MSG, "");
        }

        public void OnNeedRealName(string jsonData)
        {
            Dictionary<string, object> dict = ALRILINCallBack.ParseJson(jsonData);
            bool isForce = false;
            string forceText = ALRILINCallBack.GetString(dict, TConstants.USDK_IS_FORCE, null);
            if (forceText != null)
            {
                bool parsed;
                // Accepts a JSON boolean (text "True" or "False"), "true" or "false" in any case,
                // or "1" for true. Any other text, e.g. "0" or "yes", is false, as is a missing
                // key.
                isForce = bool.TryParse(forceText, out parsed) ? parsed : forceText == "1";
            }
            string tipsMsg = ALRILINCallBack.GetString(dict, TConstants.USDK_TIPS_MSG, "");
            TLog.Log("callback --> OnNeedRealName. isForce --> " + isForce + " tipsMsg --> " + tipsMsg);
            if (TUManger.onNeedRealNameHandler != null)
            {
                TUManger.onNeedRealNameHandler(isForce, tipsMsg);
            }
        }

        public void OnNotAllowTime(string jsonData)
        {
            string tipsMsg = GetTipsMsg(jsonData);
            TLog.Log("callback --> OnNotAllowTime. tipsMsg --> " + tipsMsg);
            if (TUManger.onNotAllowTimeHanlder != null)
            {
                TUManger.onNotAllowTimeHanlder(tipsMsg);
            }
        }

        public void OnGameTimeTooLong(string jsonData)
        {
            string tipsMsg = GetTipsMsg(jsonData);
            TLog.Log("callback --> OnGameTimeTooLong. tipsMsg --> " + tipsMsg);
            if (TUManger.onGameTimeTooLongHandler != null)
            {
                TUManger.onGameTimeTooLongHandler(tipsMsg);
            }
        }

        public void OnVerifyIdCardSucc(string jsonData)
        {
            string tipsMsg = GetTipsMsg(jsonData);
            TLog.Log("callback --> OnVerifyIdCardSucc. tipsMsg --> " + tipsMsg);
            if (TUManger.onVerifyIdCardSuccHandler != null)
            {
                TUManger.onVerifyIdCardSuccHandler(tipsMsg);
            }
        }

        public void OnVerifyIdCardFail(string jsonData)
        {
            int code;
            string msg;
            // Code and msg fall back to -1 and TConstants.USDK_ERR when they are absent or
            // unreadable.
            ALRILINCallBack.ParseError(jsonData, out code, out msg);
            TLog.Log("callback --> OnVerifyIdCardFail. code --> " + code + " msg --> " + msg);
            if (TUManger.onVerifyIdCardFailHandler != null)
            {
                TUManger.onVerifyIdCardFailHandler(code, msg);
            }
        }
    }
}
