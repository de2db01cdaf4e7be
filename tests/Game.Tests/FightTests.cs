using System.Collections.Generic;
using System.Linq;
using Fighting.PathFind;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Level 16010001 (1-1) on the scene's 5 x 10 formation: enemies spawn on row 0 and walk to the
    // end row 9, where each costs the wall one of its 3 hp.
    public class FightTests
    {
        // Logs in, starts level 1-1 from its model as the level info's fight button does and waits
        // for its first enemy. 1-1 has a star first: without one it is the guide level (GuideTests).
        static MapFight StartLevel()
        {
            GameHost.LogIn();
            LevelTests.Clear(16010001, 1);
            PresenterMgr.Instance.GetPresenter<LevelPresent>("level").GetModel<LevelModel>().C2S_DungeonStart(16010001, 0, false);
            Assert.True(GameHost.RunUntil(() => MapFight.Instance != null && MapFight.Instance.Find<GameEnemy>().Count > 0, 20), "no enemy came");
            return MapFight.Instance;
        }

        [Fact]
        public void ThePathToTheEndGoesAroundABlock()
        {
            MapData map = StartLevel().LocalGameStage.mapData;
            for (int x = 0; x < 4; x++)
                map.SetTileWalkable(x, 5, false);

            List<Point> path = map.FindPathToNearestExit(new Point(0, 0)).Select(p => map.GetMapPoint(p)).ToList();
            Assert.Contains(new Point(4, 5), path);
            Assert.DoesNotContain(path, p => p.y == 5 && p.x < 4);
            Assert.Equal(new Point(0, 9), path.Last());
            LevelTests.BackToMain();
        }

        [Fact]
        public void TheWallsLostHpEndTheLevelWhichSettlesAndShowsTheLoss()
        {
            MapFight fight = StartLevel();
            fight.localPlayer.ChangeHP(-fight.localPlayer.Hp);
            Assert.True(GameHost.RunUntil(() => fight.LocalGameStage.IsFinish, 2), "the failure trigger did not end the level");

            // The result opens when the settle (5003) has been answered.
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Result") != null, 10), "no result");
            Assert.Equal("lose", (GameHost.Shown("Result") as FairyGUI.GComponent).GetController("status").selectedPage);
            Assert.True(Host.Ui.Click("Result/lose_btnlist/quit"));
            LevelTests.WaitForMain();
        }
    }
}
