/*
 * Exercises main's navigation tabs, the unlock tip on a locked tab, the settings pop-up, music
 * ducking under sound effects, and the analytics calls, reading SoundMgr's clips and
 * ThinkingAnalyticsAPI.Recorded directly. Tests that swap out the level data or flip the settings
 * toggles put them back before they end, and tab tests finish on the level tab so the next test
 * finds main as it is after login.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using protobuf;
using ThinkingAnalytics;
using Xunit;

namespace Game.Tests
{
    // The main view's tabs and settings, the sound they play and the analytics they send.
    public class MainTests
    {
        /// <summary>
        /// One cleared entry for this level is enough to unlock the cards tab at index 0, but not
        /// tab 3.
        /// </summary>
        const int UnlockLevel = 16010004;

        static LevelModel Levels
        {
            get { return PresenterMgr.Instance.GetPresenter<LevelPresent>(AllView.LevelP).GetModel<LevelModel>(); }
        }

        /// <summary>
        /// Returns the last matching clip in SoundMgr's list whose source is playing, or null when
        /// none is; callers use null to decide whether to start the music.
        /// </summary>
        static SoundClip Music(int id)
        {
            return SoundMgr.Instance.Clips.LastOrDefault(c => c.Id == id && c.AudioSrc != null && c.AudioSrc.isPlaying);
        }

        // Opens the level tab again so the next test finds main as after login.
        static void BackToLevelTab()
        {
            // Tab index 2 is the level tab; the wait also requires Manual to have closed.
            Assert.True(Host.Ui.Click("Main/navigationbar/2"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Level") != null && GameHost.Shown("Manual") == null, 5));
        }

        [Fact]
        public void TheManualTabOpensManualAndTheLevelTabTakesOver()
        {
            GameHost.LogIn();

            Assert.True(Host.Ui.Click("Main/navigationbar/4"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Manual") != null && GameHost.Shown("Level") == null, 5));
            Assert.Equal(4, PresenterMgr.Instance.GetPresenter<MainPresent>(AllView.MainP).TabSelect);

            BackToLevelTab();
            Assert.Equal(2, PresenterMgr.Instance.GetPresenter<MainPresent>(AllView.MainP).TabSelect);
        }

        [Fact]
        public void ALockedTabShowsTheUnlockTipWithTheLevelNameAndDoesNotSwitch()
        {
            GameHost.LogIn();
            // The client's level data is copied before being cleared, so that with nothing cleared
            // InitUnlockStatus locks the tabs; the copy is put back at the end.
            var saved = new Dictionary<int, pbDungeon>(Levels.allLevelData);
            Levels.allLevelData.Clear();
            MainView main = (MainView)PresenterMgr.Instance.GetView(AllView.MainV);
            main.InitUnlockStatus();
            GButton cards = (GButton)GameHost.Shown("Main/navigationbar/0");
            Assert.Equal("locked", cards.GetController("status").selectedPage);

            Assert.True(Host.Ui.Click("Main/navigationbar/0"));

            // The tip names level 1-4, the level in the chapter's numbering that UnlockLevel
            // holds.
            Assert.Equal("通关1-4后解锁", ((GTextField)GameHost.Shown("tipsbar_001/tips")).text);
            Assert.False(PresenterMgr.Instance.IsViewOpenOrOpening("cardgroup"));
            // The refused click leaves the level tab, index 2, selected.
            Assert.Equal(2, PresenterMgr.Instance.GetPresenter<MainPresent>(AllView.MainP).TabSelect);

            // A one-star entry for UnlockLevel unlocks the cards tab, while tab 3 stays locked.
            Levels.allLevelData[UnlockLevel] = new pbDungeon { id = UnlockLevel, star = 1 };
            main.InitUnlockStatus();
            Assert.Equal("unlocked", cards.GetController("status").selectedPage);
            Assert.Equal("locked", ((GButton)GameHost.Shown("Main/navigationbar/3")).GetController("status").selectedPage);

            Levels.allLevelData.Clear();
            foreach (var level in saved)
                Levels.allLevelData[level.Key] = level.Value;
            // Recomputing after the restore returns the tabs to their real unlock state.
            main.InitUnlockStatus();
        }

        [Fact]
        public void SettingsShowTheUserIdAndTheTogglesSetTheVolumesAndAreKeptOverAStart()
        {
            GameHost.LogIn();
            Assert.True(Host.Ui.Click("Main/btn_set"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Setting/n18") != null, 5));
            Assert.Equal(Host.Boot.Server.Logic.Profile.Uid.ToString(), GameHost.Shown("Setting/n18").text);
            // The starting toggles are recorded, and each button click flips one of them. For
            // example, with music on, the click sets BgmVolume to 0 and the music button's page to
            // "down".
            bool music = Data.Setting._bgmEnabled, sound = Data.Setting._soundFxEnabled;

            Assert.True(Host.Ui.Click("Setting/btn_music"));
            Assert.True(Host.Ui.Click("Setting/btn_sound"));
            Assert.Equal(music ? 0f : 1f, SoundMgr.Instance.BgmVolume);
            Assert.Equal(sound ? 0f : 1f, SoundMgr.Instance.FXVolume);
            Assert.Equal(music ? "down" : "up", ((GButton)GameHost.Shown("Setting/btn_music")).GetController("button").selectedPage);

            bool done = false;
            // StartUp loads the settings again; finding the flipped values afterwards shows they
            // were saved, along with the zero or full music volume.
            Data.StartUp(() => done = true);
            Assert.True(GameHost.RunUntil(() => done, 5));
            Assert.Equal(!music, Data.Setting._bgmEnabled);
            Assert.Equal(!sound, Data.Setting._soundFxEnabled);
            Assert.Equal(music ? 0f : 1f, Data.Setting._bgmVolume);

            // Clicking both toggles a second time returns them to their starting values.
            Assert.True(Host.Ui.Click("Setting/btn_music"));
            Assert.True(Host.Ui.Click("Setting/btn_sound"));
            Assert.Equal(music, Data.Setting._bgmEnabled);
            Assert.Equal(sound, Data.Setting._soundFxEnabled);
            Assert.True(Host.Ui.Click("Setting/btn_close"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Setting") == null, 5));
        }

        [Fact]
        public void MainPlaysItsMusicAndAnEffectDucksItAndLetsItBack()
        {
            GameHost.LogIn();
            // Full volumes and enabled effects give a known baseline; the music is started only
            // when it is not already playing.
            SoundMgr.Instance.BgmVolume = 1;
            SoundMgr.Instance.FXVolume = 1;
            Data.Setting._soundFxEnabled = true;
            if (Music(180001) == null)
                SoundMgr.Instance.PlayBgMusic(180001);
            Assert.True(GameHost.RunUntil(() => Music(180001) != null && Music(180001).AudioSrc.volume > 0.79f, 3));

            SoundMgr.Instance.PlaySoundEffect(182003);
            // The effect must pull the music below 0.25 within a second, then let it rise back
            // above 0.79 within four.
            Assert.True(GameHost.RunUntil(() => Music(180001).AudioSrc.volume < 0.25f, 1));
            Assert.True(GameHost.RunUntil(() => Music(180001).AudioSrc.volume > 0.79f, 4));
            Assert.True(GameHost.RunUntil(() => !SoundMgr.Instance.IsPlaying(182003), 2));
        }

        [Fact]
        public void WithMusicOffDuckingKeepsItSilentAndWithSoundOffNoEffectPlays()
        {
            GameHost.LogIn();
            if (Music(180001) == null)
                SoundMgr.Instance.PlayBgMusic(180001);
            Assert.True(GameHost.RunUntil(() => Music(180001) != null, 3));
            // With music volume 0, the effect's end and a further 0.6 s must still leave the music
            // at exactly 0.
            SoundMgr.Instance.BgmVolume = 0;

            SoundMgr.Instance.PlaySoundEffect(182001);
            Assert.True(GameHost.RunUntil(() => !SoundMgr.Instance.IsPlaying(182001), 3));
            GameHost.RunUntil(() => false, 0.6f);
            Assert.Equal(0f, Music(180001).AudioSrc.volume);

            Data.Setting._soundFxEnabled = false;
            // A short run after disabling effects, before the play request that must not start.
            GameHost.RunUntil(() => false, 0.2f);
            SoundMgr.Instance.PlaySoundEffect(182004);
            Assert.False(SoundMgr.Instance.IsPlaying(182004));
            Data.Setting._soundFxEnabled = true;
            SoundMgr.Instance.BgmVolume = 1;
            // Setting BgmVolume to 1 puts the music at 0.8 at once, checked to three decimal
            // places with no frame run in between.
            Assert.Equal(0.8f, Music(180001).AudioSrc.volume, 3);
        }

        [Fact]
        public void LoginAndOpenedViewsReachAnalytics()
        {
            GameHost.LogIn();
            Assert.Contains(ThinkingAnalyticsAPI.Recorded, c => c.Name == "login" && c.Properties.ContainsKey("#account_id"));
            // Calls recorded before this point are skipped, so only those caused by the tab click
            // are inspected.
            int before = ThinkingAnalyticsAPI.Recorded.Count;

            Assert.True(Host.Ui.Click("Main/navigationbar/4"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Manual") != null, 5));

            // Single requires exactly one open_view call after the click.
            ThinkingAnalyticsAPI.Call open = ThinkingAnalyticsAPI.Recorded.Skip(before).Single(c => c.Name == "open_view");
            Assert.Equal("manual", open.Properties["view_name"]);
            Assert.Equal(Host.Boot.Server.Logic.Profile.Uid, open.Properties["role_id"]);
            BackToLevelTab();
        }
    }
}
