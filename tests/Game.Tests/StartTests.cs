/*
 * Checks game start-up: starting the host opens the login view and writes a settings file, a later
 * Data.StartUp reads saved settings back, and the shipped config tables hold the rows start-up
 * uses. It also checks how AutoDisable hides or destroys its object once its time has passed.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartOpensTheLoginViewAndWritesTheSettings()
        {
            GameHost.Start();

            Assert.NotNull(GameManager.Instance);
            Assert.Null(GameObject.Find("Entry"));
            Assert.Contains("btn_login [GButton]\n    title [GTextField] \"Login\"", GameHost.StartScreen);
            Assert.True(File.Exists(PathUtil.GameSettingPath));
        }

        [Fact]
        public void TheNextStartReadsTheSavedSettings()
        {
            GameHost.Start();
            Data.Setting._bgmVolume = 0.25f;
            Data.SaveGameSetting();
            // The live value is reset to 1 so that 0.25 can only come back by reading the saved
            // file.
            Data.Setting._bgmVolume = 1f;

            bool done = false;
            Data.StartUp(() => done = true);
            // StartUp reports completion only through its callback, so the test waits on the flag,
            // up to a limit of 5.
            Assert.True(GameHost.RunUntil(() => done, 5));

            Assert.Equal(0.25f, Data.Setting._bgmVolume);
        }

        [Fact]
        public void ShippedTablesHaveTheRowsTheStartNeeds()
        {
            ConfigTable table = ScriptableObject.CreateInstance<ConfigTable>();
            table.Load();

            Assert.Single(table.Constant);
            Assert.NotNull(table.Chapter_stars);
            Assert.Contains(table.Views, v => v.view_name == "Login" && v.menu != null);
        }

        [Fact]
        public void AutoDisableHidesAfterItsTimeAndRestartsTheTimerOnEnable()
        {
            GameObject go = new GameObject("tip");
            AutoDisable auto = go.AddComponent<AutoDisable>();
            auto._autoDestroy = false;
            auto._time = 1f;

            // 0.9 is under the 1 second time, so the object stays active; adding 0.2 makes 1.1,
            // which passes the time and hides it.
            Frames.Run(0.9f);
            Assert.True(go.activeSelf);
            Frames.Run(0.2f);
            Assert.False(go.activeSelf);

            go.SetActive(true);
            // Another 0.9 after re-enabling keeps it active, so the timer restarted from zero
            // instead of continuing from 1.1.
            Frames.Run(0.9f);
            Assert.True(go.activeSelf);
            Object.Destroy(go);
        }

        [Fact]
        public void AutoDisableDestroysWhenAskedTo()
        {
            GameObject go = new GameObject("effect");
            AutoDisable auto = go.AddComponent<AutoDisable>();
            auto._time = 0.5f;

            Frames.Run(0.6f);

            // _autoDestroy is left at its default here; Unity's overloaded == makes a destroyed
            // object compare equal to null.
            Assert.True(go == null);
        }
    }
}
