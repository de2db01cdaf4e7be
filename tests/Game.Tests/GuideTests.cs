using FairyGUI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Guide group 1 on "main": step 101 focuses the manual tab, step 102 the level tab.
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

        [Fact]
        public void AFreshProfileIsWalkedThroughTheFirstGroupOnMainAndTheServerKeepsItFinished()
        {
            GameHost.LogIn();
            GameHost.RunUntil(() => false, 1f);
            lock (Host.Boot.Server.Logic.SyncRoot)
            {
                Profile.GuideGroups.Remove(1);
                Profile.GuideGroupStatus.Remove(1);
            }
            GameManager.Instance.BackToLogin();
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Login/btn_login") != null, 5));
            Assert.True(Host.Ui.Click("Login/btn_login"));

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
    }
}
