/*
 * Receives the native OBB check result as Unity messages on a single callback object and forwards
 * it to the success or failure handler stored on TUManger.
 */
using UnityEngine;

namespace ALRILIN
{
    /// <summary>
    /// Receiver of the native OBB check result, on the GameObject named
    /// TConstants.USDK_ANDROID_OBB_OBJECT.
    /// </summary>
    public class TUObbCallBack : MonoBehaviour
    {
        private static TUObbCallBack _instance;

        /// <summary>
        /// Creates the receiver object on the first call and returns the cached component after
        /// that.
        /// </summary>
        public static TUObbCallBack InitObbCallback()
        {
            if (_instance == null)
            {
                _instance = ALRILINCallBack.InitCallbackObject<TUObbCallBack>(TConstants.USDK_ANDROID_OBB_OBJECT);
            }
            return _instance;
        }

        /// <summary>
        /// Clears the cache only when it holds this object, so a later InitObbCallback builds a new
        /// receiver instead of returning a destroyed one.
        /// </summary>
        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// The msg argument is ignored. With no handler set on TUManger, the result is only logged.
        /// </summary>
        public void OnCheckObbSuc(string msg)
        {
            TLog.Log("callback --> OnCheckObbSuc.");
            if (TUManger.checkObbSucHandler != null)
            {
                TUManger.checkObbSucHandler();
            }
        }

        public void OnCheckObbFail(string msg)
        {
            TLog.Log("callback --> OnCheckObbFail. msg --> " + msg);
            if (TUManger.checkObbFailHandler != null)
            {
                TUManger.checkObbFailHandler(msg);
            }
        }
    }
}
