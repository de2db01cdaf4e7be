// Stand-in for UnityEngine.SystemInfo, QualitySettings, SkinWeights, Cursor, CursorLockMode, Handheld and the
// FullScreenMovie enums (Unity engine): facts about the machine this runs on; no movie player exists.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        // Stable for this machine and user.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        // In MHz, from /proc/cpuinfo where there is one; 0 when unknown.
        public static int processorFrequency
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadLines("/proc/cpuinfo"))
                    {
                        if (line.StartsWith("cpu MHz"))
                            return (int)double.Parse(line.Substring(line.IndexOf(':') + 1), System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                return 0;
            }
        }
    }

    public static class QualitySettings
    {
        public static SkinWeights skinWeights { get; set; } = SkinWeights.FourBones;
    }

    /// <summary>
    /// Unity also declares None, OneBone, TwoBones and Unlimited. FourBones keeps Unity's value 4.
    /// </summary>
    public enum SkinWeights
    {
        FourBones = 4
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>
    /// Of Unity's lock modes, only None exists here, and lockState is only stored, so no cursor is
    /// ever locked.
    /// </summary>
    public enum CursorLockMode
    {
        None = 0
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("[Handheld] PlayFullScreenMovie \"" + path + "\": no movie player here, skipped");
            return false;
        }
    }

    public enum FullScreenMovieControlMode
    {
        CancelOnInput = 2
    }

    public enum FullScreenMovieScalingMode
    {
        AspectFill = 2
    }
}
