// Stand-in for UnityEngine.Application (Unity engine): paths, platform and language of the running player.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_PersistentDataPath;

        /// <summary>
        /// Settable within the assembly, unlike Unity's read-only dataPath.
        /// </summary>
        public static string dataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Game");
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            internal set { s_PersistentDataPath = value; }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                    return RuntimePlatform.WindowsPlayer;
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                // Only Chinese and English are recognized; the invariant culture ("iv") counts as
                // English and any other language gives Unknown, while Unity reports many more
                // languages.
                if (lang == "zh")
                    return SystemLanguage.Chinese;
                return lang == "en" || lang == "iv" ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        public static bool isPlaying { get { return true; } }
        public static bool isConsolePlatform { get { return false; } }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Unknown = 43
    }
}
