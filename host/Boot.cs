// The part of Unity the host plays before the first frame: the data path, the screen, the scene and the asset that
// Unity's project and editor would hold, the game server stand-in on ServerConfig's address, and the boot object with
// Entry (Unity's first scene). StartScene starts one of the project's other programs instead: the SDK demo or the skill
// editor.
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
            Prepare();
            if (startServer)
            {
                Server = new GameServer.GameServer();
                Server.Start(ServerConfig.Instance.GetSelectedServer().Port);
            }
            EngineLoop.RegisterScene("Login", () => new GameObject("GameManager").AddComponent<GameManager>());
            new GameObject("Entry").AddComponent<Entry>();
        }

        // "SDKDemo": the SDK's test panel with the UWA launcher; "SkillEditor": the skill editor's scene (its map prefab,
        // named GameMap as in the scene, holding SkillEditorEngine).
        public static void StartScene(string scene)
        {
            Prepare();
            if (scene == "SDKDemo")
            {
                GameObject demo = new GameObject("SDKDemo");
                demo.AddComponent<SDKDemoHandler>();
                demo.AddComponent<UWA_Launcher>();
            }
            else if (scene == "SkillEditor")
            {
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SkillEditor")).name = "GameMap";
            }
            else
            {
                throw new ArgumentException("no scene " + scene + " (SDKDemo, SkillEditor)");
            }
        }

        static void Prepare()
        {
            EngineLoop.SetDataPath(Path.Combine(AppContext.BaseDirectory, "Assets"));
            Screen.SetSize(720, 1280);
            EngineLoop.RegisterAsset("config", () =>
            {
                ConfigTable table = ScriptableObject.CreateInstance<ConfigTable>();
                table.Load();
                return table;
            });
        }
    }
}
