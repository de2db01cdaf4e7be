using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FairyGUI;
using protobuf;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Starts the game once per test run as the host does (Host.Boot, with the server stand-in), with the settings in a
    // folder of its own, and runs its frames at real-time pace as the host does, so that the network keeps up.
    public static class GameHost
    {
        static bool s_Started;

        // The screen as it was when the Login view had opened.
        public static string StartScreen;

        public static void Start()
        {
            // Like the host, the game runs with no synchronization context: its async void loads resume in the player
            // loop, and xunit does not wait for them after the test.
            SynchronizationContext.SetSynchronizationContext(null);
            if (s_Started)
                return;
            s_Started = true;
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(data);
            EngineLoop.SetPersistentDataPath(data);
            Host.Boot.Start();
            Assert.True(RunUntil(() => Host.Ui.Find("Login/btn_login") != null, 10), "the Login view did not open");
            StartScreen = Host.Ui.Screen();
        }

        // Starts the game and logs in through the Login view once; afterwards "main" is open. The first login finds the
        // guide groups finished (GuideTests walks the first one again).
        public static void LogIn()
        {
            Start();
            if (Host.Boot.Server.Logic.Profile == null)
                FinishGuideGroups();
            if (GameManager.Instance != null && Shown("Login/btn_login") != null)
                Assert.True(Host.Ui.Click("Login/btn_login"));
            Assert.True(RunUntil(() => Shown("Main/time") != null, 10), "main did not open");
        }

        // A fresh profile meets the first guide group on "main": the profile is created and every group finished through
        // the server's own requests before the game logs in.
        static void FinishGuideGroups()
        {
            GameServer.GameLogic logic = Host.Boot.Server.Logic;
            logic.Handle(GameServer.GameLogic.Login, GameServer.Reply.Serialize(new pbLoginReq { account = "tests" }));
            foreach (config_guide step in Data.Guides.Values)
                logic.Handle(GameServer.GameLogic.GuideGroup, GameServer.Reply.Serialize(new pbGuideGroupReq { group_id = step.group_id, status = GuideModel.GroupFinish }));
        }

        // Runs frames until the condition holds or the time runs out.
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            Stopwatch clock = Stopwatch.StartNew();
            for (float t = 0; t < seconds; t += Frames.FrameTime)
            {
                if (condition())
                    return true;
                EngineLoop.Frame(Frames.FrameTime);
                int ahead = (int)(t * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0)
                    Thread.Sleep(ahead);
            }
            return condition();
        }

        public static GObject Shown(string path)
        {
            return Host.Ui.Find(path);
        }
    }
}
