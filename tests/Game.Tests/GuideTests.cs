using FairyGUI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Guide group 1 on "main": step 101 focuses the manual tab, step 102 the level tab. Group 2 (step 201) is the guide
    // level's finger.
    public class GuideTests
    {
        static GameServer.PlayerProfile Profile
        {
            get { return Host.Boot.Server.Logic.Profile; }
        }

        // The guide's spotlight sits on the object.
        static bool Focused(string path)
        {
            GObject rect = GameHost.Shown("Guide/RectMask/Rect"), target = GameHost.Shown(path);
            if (rect == null)
                return false;
            Vector2 corner = target.TransformPoint(new Vector2(0, 0), rect.parent);
            return rect.width == target.width && rect.height == target.height
                && Mathf.Abs(rect.position.x - corner.x) < 1 && Mathf.Abs(rect.position.y - corner.y) < 1;
        }

        // Logs in again after the change to the server's profile, as a restart of the program does.
        static void LogInAgainAfter(System.Action change)
        {
            GameHost.LogIn();
            GameHost.RunUntil(() => false, 1f);
            lock (Host.Boot.Server.Logic.SyncRoot)
                change();
            GameManager.Instance.BackToLogin();
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Login/btn_login") != null, 5));
            Assert.True(Host.Ui.Click("Login/btn_login"));
        }

        [Fact]
        public void AFreshProfileIsWalkedThroughTheFirstGroupOnMainAndTheServerKeepsItFinished()
        {
            LogInAgainAfter(() =>
            {
                Profile.GuideGroups.Remove(1);
                Profile.GuideGroupStatus.Remove(1);
            });

            Assert.True(GameHost.RunUntil(() => Focused("Main/navigationbar/4"), 10), "the group did not start");
            Assert.Equal("rect", GameHost.Shown("Guide").asCom.GetController("shape").selectedPage);
            Assert.True(GameHost.RunUntil(() => Profile.GuideId == 101 && Profile.GuideGroupStatus[1] == GuideModel.GroupStart, 2));

            Assert.True(Host.Ui.Click("Main/navigationbar/4"));
            // The manual tab closes "level" once "manual" has opened; until then the level tab's click finds "level" open.
            Assert.True(GameHost.RunUntil(() => Focused("Main/navigationbar/2") && GameHost.Shown("Level") == null, 5), "the step did not advance");

            Assert.True(Host.Ui.Click("Main/navigationbar/2"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Guide") == null && GuideManager.Instance.CheckGroupFinish(1), 5));
            Assert.Equal(102, Profile.GuideId);
            Assert.Equal(GuideModel.GroupFinish, Profile.GuideGroupStatus[1]);
            Assert.Contains(1, Profile.GuideData().group_list);
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Level/levellist") != null, 5));
        }

        // Level 1-1 without a star is the guide level: once an enemy has come its triggers pause the fight, show group 2's
        // finger and let only the swordsman (the first card of its fixed hand) onto tile 23. The hand can be dragged once
        // the next card shows.
        [Fact]
        public void TheGuideLevelRefusesADragToAnotherTileAndTakesTheGuidedOne()
        {
            LogInAgainAfter(() =>
            {
                Profile.LevelStars.Remove(16010001);
                Profile.GuideGroups.Remove(2);
                Profile.GuideGroupStatus.Remove(2);
            });
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Main/time") != null, 10));
            PresenterMgr.Instance.GetPresenter<LevelPresent>("level").GetModel<LevelModel>().C2S_DungeonStart(16010001, 1, false);
            Assert.True(GameHost.RunUntil(() => MapGuide.Instance != null && MapGuide.Instance.isGamePause && GameHost.Shown("Guide/GuideFinger") != null
                && GameHost.Shown("Fight/nextcard") != null, 20), "the guide did not start");
            BattlePlayer player = MapGuide.Instance.localPlayer;

            Assert.True(Host.Ui.Drag("Fight/HeroCard_01 tile 24"));
            Assert.False(GameHost.RunUntil(() => player.HeroList.Count > 0, 1), "a drag to another tile was taken");

            Assert.True(Host.Ui.Drag("Fight/HeroCard_01 tile 23"));
            Assert.True(GameHost.RunUntil(() => player.GetHero(23) != null && !MapGuide.Instance.isGamePause && GameHost.Shown("Guide") == null, 2));
            Assert.True(GameHost.RunUntil(() => Profile.GuideGroups.Contains(2) && Profile.GuideGroupStatus[2] == GuideModel.GroupSave, 2));
            LevelTests.BackToMain();
        }
    }
}
