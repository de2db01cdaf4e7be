// The part of Unity the host plays before the first frame: the data path, the screen, the scene and the asset that
// Unity's project and editor would hold, the game server stand-in on ServerConfig's address, and the boot object with
// Entry (Unity's first scene).
using System;
using System.IO;
using Assets.Scripts.Data;
using UnityEngine;

namespace Host
{
    public static class Boot
    {
        public static GameServer.GameServer Server;

        public static void Start(bool startServer = true)
        {
            EngineLoop.SetDataPath(Path.Combine(AppContext.BaseDirectory, "Assets"));
            if (startServer)
            {
                Server = new GameServer.GameServer();
                Server.Start(ServerConfig.Instance.GetSelectedServer().Port);
            }
            Screen.SetSize(720, 1280);
            EngineLoop.RegisterAsset("config", () =>
            {
                ConfigTable table = ScriptableObject.CreateInstance<ConfigTable>();
                table.Load();
                return table;
            });
            EngineLoop.RegisterScene("Login", () => new GameObject("GameManager").AddComponent<GameManager>());
            new GameObject("Entry").AddComponent<Entry>();
        }
    }
}
