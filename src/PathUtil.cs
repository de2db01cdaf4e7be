using System.IO;
using UnityEngine;

public class PathUtil
{
    /// <summary>
    /// The saved GameSetting (protobuf), under Application.persistentDataPath.
    /// </summary>
    public static string GameSettingPath
    {
        get { return Path.Combine(Application.persistentDataPath, "GameSetting.bytes"); }
    }
}
