using System.Collections.Generic;
using ALRILIN.MiniJSON;

namespace ALRILIN
{
    /// <summary>
    /// Parameters of the SDK build as the native layer reports them.
    /// </summary>
    public class TSDKConfig
    {
        public string gameId;
        public string ptId;
        public string refer;
        public string sdkVersion;

        public string print()
        {
            return "gameId = " + gameId + " , ptId = " + ptId + " , refer = " + refer + " , sdkVersion = " + sdkVersion;
        }

        /// <summary>
        /// Returns null when the input is not a JSON object; missing keys stay null.
        /// </summary>
        public static TSDKConfig parseSDKConfig(string retJson)
        {
            Dictionary<string, object> dict = Json.Deserialize(retJson) as Dictionary<string, object>;
            if (dict == null)
            {
                return null;
            }
            TSDKConfig config = new TSDKConfig();
            config.gameId = GetString(dict, TConstants.SDK_GID);
            config.ptId = GetString(dict, TConstants.SDK_PTID);
            config.refer = GetString(dict, TConstants.SDK_REFER);
            config.sdkVersion = GetString(dict, TConstants.SDK_VERSION);
            return config;
        }

        private static string GetString(Dictionary<string, object> dict, string key)
        {
            object value;
            if (dict.TryGetValue(key, out value) && value != null)
            {
                return value.ToString();
            }
            return null;
        }
    }
}
