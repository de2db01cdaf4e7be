/*
 * Wraps Unity's Debug log calls behind one static switch, ShowLog, and prefixes every message with
 * a local timestamp built by getHead. The object overloads convert their argument with ToString
 * and pass it to the string overloads, which check the switch again before writing.
 */
using System.Diagnostics;
using System;
using UnityEngine;

namespace ALRILIN
{
    public static class TLog
    {
        /// <summary>
        /// 是否打印
        /// </summary>
        public static bool ShowLog = true;

        /// <summary>
        /// The format gives the date, the time to the second, a space and three-digit milliseconds
        /// inside brackets, followed by one space.
        /// </summary>
        private static String getHead()
        {
        return "[" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + "] ";
        }

        /// <summary>
        /// When ShowLog is true, a null argument throws, because ToString is called on it before
        /// anything else.
        /// </summary>
        public static void Log(object log)
        {
            if (ShowLog)
            {
                Log(log.ToString());
            }
        }

        public static void Log(string log)
        {
            if (ShowLog)
            {
                UnityEngine.Debug.Log(getHead() + log);
            }
        }
        /// <summary>
        /// Joins the string forms of all arguments with tabs and drops the final tab, so (1, "a")
        /// logs "1\ta" and a call with no arguments logs just the timestamp.
        /// </summary>
        public static void LogObjs(params object[] objs)
        {
            if (ShowLog)
            {
                String str = "";
                foreach (var obj in objs)
                {
                    str += obj + "\t";
                }
                if (str.Length > 0)
                {
                    str = str.Remove(str.Length - 1);
                }
                Log(str);
            }

        }
        public static void LogWarning(object log)
        {
            if (ShowLog)
            {
                LogWarning(log.ToString());
            }
        }
        public static void LogWarning(String log)
        {
            if (ShowLog)
            {
                UnityEngine.Debug.LogWarning(getHead() + log);
            }

        }
        public static void LogError(object log)
        {
            if (ShowLog)
            {
                LogError(log.ToString());
            }
        }

        public static void LogError(String log)
        {
            if (ShowLog)
            {
                UnityEngine.Debug.LogError(getHead() + log);
            }

        }

        private static string GetStackTrace()
        {
            return new StackTrace(true).ToString();
        }
    }
}
