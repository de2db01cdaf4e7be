/*
 * A ScriptableObject asset that holds a list of named server endpoints and the name of the
 * selected one. Instance returns the object that the constructor cached, or loads the asset called
 * "ServerConfig" from Resources. OnChange defaults the selection to the first entry and builds a
 * display string in CurrentServer. GetSelectedServer returns the matching entry, or falls back to
 * the first entry and rewrites SelectedServer.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Data
{
    [CreateAssetMenuAttribute(fileName = "ServerConfig", menuName = "Create ServerConfig")]
    public class ServerConfig : SerializedScriptableObject
    {
        #region static
        private static ServerConfig _inst;

        public static ServerConfig Instance
        {
            get { return _inst ?? Resources.Load<ServerConfig>("ServerConfig"); }
        }
        #endregion

        [System.Serializable]
        public class ConfigItem
        {
            public string Name;
            public string IP;
            public int Port;
        }

        public IEnumerable<string> SeverNames => IPs.Select<ConfigItem, string>(l => l.Name);
        public string Indication = "当前连接服务器:";
        public string CurrentServer = "";
        public List<ConfigItem> IPs = new List<ConfigItem>();

        [UnityEngine.SerializeField]
        public string SelectedServer = "";

        private ServerConfig()
        {
            // Unity runs this constructor when it creates the asset, so loading the asset once
            // fills the static cache.
            _inst = this;
        }

        public void OnChange()
        {
            if (string.IsNullOrEmpty(SelectedServer) && IPs.Count > 0)
            {
                SelectedServer = IPs[0].Name;
            }
            if (string.IsNullOrEmpty(SelectedServer)) { return; }
            string ip = "";
            string port = "";
            for (int i = 0; i < IPs.Count; i++)
            {
                if (IPs[i].Name == SelectedServer)
                {
                    ip = IPs[i].IP;
                    port = IPs[i].Port.ToString();
                    break;
                }
            }
            CurrentServer = "【" + SelectedServer + "】" + ip + ":" + port;
        }

        public ConfigItem GetSelectedServer()
        {
            if (IPs.Count == 0)
            {
                return null;
            }
            for (int i = 0; i < IPs.Count; i++)
            {
                if (IPs[i].Name == SelectedServer)
                {
                    return IPs[i];
                }
            }

            // When no entry has the selected name, the selection is reset to the first entry so
            // that later lookups agree.
            SelectedServer = IPs[0].Name;
            return IPs[0];
        }
    }
}
