/*
 * Drives the level tab, chapter box, idle reward, level info and challenge views through clicks
 * and model requests against the in-process server, then checks both what is shown and the
 * server's own profile. Clear raises a level to a star count through the result model before a
 * test relies on it. OpenLevelTab brings the level list up from whatever state an earlier test
 * left. BackToMain leaves a started fight and waits until main's view and music are back. Direct
 * edits to the server profile are made under the server logic's SyncRoot lock, and the idle test
 * puts back the cleared levels it pins.
 */
using System.Collections.Generic;
using FairyGUI;
using protobuf;
using Xunit;

namespace Game.Tests
{
    // Levels 16010001..16010006 form chapter 16000001 (16010101.. chapter 16000002); the tests clear
    // 16010001 and 16010005 as a finished fight does (level settle 5003), never 16010002, so 16010003
    // stays locked.
    public class LevelTests
    {
        /// <summary>
        /// The chapter that levels 16010001..16010006 belong to; GetChapterBoxNum, C2S_ChapterBox
        /// and the server's ChapterBoxes are all keyed by it.
        /// </summary>
        const int Chapter = 16000001;

        /// <summary>
        /// Looked up by name on every read, so it always returns the presenter PresenterMgr holds
        /// at that moment.
        /// </summary>
        static LevelPresent Level
        {
            get { return PresenterMgr.Instance.GetPresenter<LevelPresent>("level"); }
        }

        static ChallengeModel Challenge
        {
            get { return PresenterMgr.Instance.GetPresenter<ChallengePresent>("challenge").GetModel<ChallengeModel>(); }
        }

        /// <summary>
        /// The server-side profile is read directly, so assertions compare what the client shows
        /// against the server's own record rather than the client's copy.
        /// </summary>
        static GameServer.PlayerProfile Profile
        {
            get { return Host.Boot.Server.Logic.Profile; }
        }

        /// <summary>
        /// Raises a level to at least the given stars by sending the result request a finished
        /// fight sends. It never lowers stars: a level already at or above star is left alone. It
        /// returns only once the client's star count has caught up, so later assertions see the new
        /// stars.
        /// </summary>
        internal static void Clear(int level, int star)
        {
            if (Level.GetLevelStar(level) >= star)
                return;
            PresenterMgr.Instance.GetPresenter<ResultPresent>("result").GetModel<ResultModel>().C2S_LevelResult(level, star);
            Assert.True(GameHost.RunUntil(() => Level.GetLevelStar(level) >= star, 5));
        }

        // Logs in, closes the level pop-ups and opens the level tab as its button does.
        static void OpenLevelTab()
        {
            // Logging in first makes the presenters and main view exist before any view is closed
            // or clicked.
            GameHost.LogIn();
            foreach (string v in new[] { "levelinfo", "chapterbox", "leveloffline" })
                PresenterMgr.Instance.CloseView(v);
            // The tab button is clicked only when level is neither open nor opening, so a tab
            // already shown is reused.
            if (!PresenterMgr.Instance.IsViewOpenOrOpening("level"))
                Assert.True(Host.Ui.Click("Main/navigationbar/btn_level"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Level/levellist") != null, 5), "level did not open");
        }

        // Waits for the started fight to show its view, once its loading transition has ended, and
        // leaves it as the pause menu's exit does.
        internal static void BackToMain()
        {
            // EndMap is called only after the Transitions view is gone, so the fight is left once
            // its loading has ended.
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Fight") != null && GameHost.Shown("Transitions") == null, 20), "the fight did not open");
            GameMap.Instance.EndMap();
            WaitForMain();
        }

        // Main is back once its tab has ended the transition and its music has faded in.
        internal static void WaitForMain()
        {
            // All three conditions must hold: main's time field is shown, the transition is over,
            // and clip 180001 has a source whose volume has reached its clip volume. A following
            // test therefore starts from main with its music at full fade-in.
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Main/time") != null && GameHost.Shown("Transitions") == null
                && SoundMgr.Instance.Clips.Exists(c => c.Id == 180001 && c.AudioSrc != null && c.AudioSrc.volume >= c.Volume), 10), "main did not come back");
        }

        [Fact]
        public void TheLevelTabShowsStarsAndLocksAndALevelOpensItsInfo()
        {
            GameHost.LogIn();
            // Two stars on 1-1 open 1-2 at index 1, while 1-3 at index 2 stays locked because
            // 16010002 is never cleared.
            Clear(16010001, 2);
            OpenLevelTab();

            GList list = GameHost.Shown("Level/levellist").asList;
            // One row for each of the chapter's six levels, 16010001..16010006.
            Assert.Equal(6, list.numChildren);
            GComponent first = list.GetChildAt(0).asCom;
            Assert.Equal("1-1", first.GetChild("title").text);
            // The expected text comes from the server's stars, not from 2, because another test
            // clears 1-1 with three stars and Clear never lowers them.
            Assert.Equal(Profile.LevelStars[16010001].ToString(), first.GetChild("star").text);
            Assert.Equal("open", first.GetController("lock").selectedPage);
            Assert.Equal("open", list.GetChildAt(1).asCom.GetController("lock").selectedPage);
            Assert.Equal("locked", list.GetChildAt(2).asCom.GetController("lock").selectedPage);

            // The first row opens LevelInfo, whose handuptime field carries the level's name.
            Assert.True(Host.Ui.Click("Level/levellist/0"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("LevelInfo/handuptime") != null, 5));
            Assert.Equal("1-1", GameHost.Shown("LevelInfo/handuptime").text);
            Assert.True(Host.Ui.Click("LevelInfo/btn_close"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("LevelInfo") == null, 2));
        }

        [Fact]
        public void ALockedLevelDoesNotOpenItsInfo()
        {
            OpenLevelTab();
            // The model must agree that 1-3 is locked before its row is clicked.
            Assert.False(Level.CheckLevelUnlock(16010003));

            Assert.True(Host.Ui.Click("Level/levellist/2"));
            // A one-second run during which LevelInfo must stay closed.
            Assert.False(GameHost.RunUntil(() => GameHost.Shown("LevelInfo") != null, 1));
        }

        [Fact]
        public void AChapterBoxIsClaimableOnce()
        {
            GameHost.LogIn();
            // Three stars on 1-1 make box 1 claimable; the next line requires that no box of the
            // chapter has been claimed yet.
            Clear(16010001, 3);
            OpenLevelTab();
            Assert.Equal(0, Level.GetChapterBoxNum(Chapter));
            Assert.Equal("claimable", GameHost.Shown("Level/btn_box").asButton.GetController("status").selectedPage);
            Assert.True(Host.Ui.Click("Level/btn_box"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("ChapterBox/reward/0") != null, 5));
            Assert.Equal("claimable", GameHost.Shown("ChapterBox/reward/0/btn_get").asButton.GetController("status").selectedPage);

            long gold = (long)Profile.Gold;
            Assert.True(Host.Ui.Click("ChapterBox/reward/0/btn_get"));
            // The client's claimed count goes from 0 to 1, and the server records 1 in
            // ChapterBoxes with 200 gold added.
            Assert.True(GameHost.RunUntil(() => Level.GetChapterBoxNum(Chapter) == 1, 5));
            Assert.Equal(gold + 200, (long)Profile.Gold);
            Assert.Equal(1, Profile.ChapterBoxes[Chapter]);
            // Rows start after the claimed box: box 1 is the last row now, shown as claimed.
            GList rows = GameHost.Shown("ChapterBox/reward").asList;
            GButton claimed = rows.GetChildAt(rows.numChildren - 1).asCom.GetChild("btn_get").asButton;
            Assert.Equal("claimed", claimed.GetController("status").selectedPage);

            // Asking for box 1 again is refused and gives nothing.
            Level.GetModel<LevelModel>().C2S_ChapterBox(Chapter, 1);
            // Runs the game for half a second so any reply to the repeated request has arrived
            // before gold and the count are checked.
            GameHost.RunUntil(() => false, 0.5f);
            Assert.Equal(gold + 200, (long)Profile.Gold);
            Assert.Equal(1, Level.GetChapterBoxNum(Chapter));
            // The notice view is closed before the chapter box view is closed by its own button.
            PresenterMgr.Instance.CloseView("notice");
            Assert.True(Host.Ui.Click("ChapterBox/btn_close"));
        }

        [Fact]
        public void TheIdleRewardGrowsWithTimeAndIsClaimed()
        {
            OpenLevelTab();
            // The rate is the last cleared level's: the server's cleared levels are pinned (none) until the claim.
            SortedDictionary<int, int> cleared;
            // The elapsed time is set on the server inside the lock. The reward is expected to
            // grow by whole minutes: 150 s counts as 2 minutes and 630 s as 10, so the later
            // amount is 5 times the first. The extra 30 s keep a moment of running from moving the
            // count into the next minute.
            lock (Host.Boot.Server.Logic.SyncRoot)
            {
                cleared = new SortedDictionary<int, int>(Profile.LevelStars);
                Profile.LevelStars.Clear();
                Profile.IdleTakeTs = Host.Boot.Server.Logic.Clock() - 150;
            }
            Assert.True(Host.Ui.Click("Level/btn_offline"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("LevelOffLine/rewardlist/0") != null, 5));
            // The first reward row's amount after the 150 s elapsed time.
            int twoMinutes = int.Parse(GameHost.Shown("LevelOffLine/rewardlist/0/propnum01").text);
            // Page "collecting" means the idle store has not filled yet.
            Assert.Equal("collecting", ((GComponent)GameHost.Shown("LevelOffLine")).GetController("full").selectedPage);
            Assert.Matches(@"^\d\d:\d\d:\d\d$", GameHost.Shown("LevelOffLine/time").text);
            Assert.True(Host.Ui.Click("LevelOffLine/btn_close"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("LevelOffLine") == null, 2));

            lock (Host.Boot.Server.Logic.SyncRoot)
                Profile.IdleTakeTs = Host.Boot.Server.Logic.Clock() - 630;
            Assert.True(Host.Ui.Click("Level/btn_offline"));
            // Reopening can still show the old figure, so the wait ends only when the first row's
            // text differs from the 150 s amount.
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("LevelOffLine/rewardlist/0/propnum01") != null
                && GameHost.Shown("LevelOffLine/rewardlist/0/propnum01").text != twoMinutes.ToString(), 5));
            int tenMinutes = int.Parse(GameHost.Shown("LevelOffLine/rewardlist/0/propnum01").text);
            Assert.Equal(5 * twoMinutes, tenMinutes);

            long gold = (long)Profile.Gold;
            Assert.True(Host.Ui.Click("LevelOffLine/btn_get"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("LevelOffLine") == null, 5), "the claim did not close the pop-up");
            // Cleared levels are put back only after the claim has closed the pop-up, so the claim
            // is paid at the same rate as the amounts shown.
            lock (Host.Boot.Server.Logic.SyncRoot)
            {
                Profile.LevelStars.Clear();
                foreach (var level in cleared)
                    Profile.LevelStars[level.Key] = level.Value;
            }
            // The gold gained equals the 630 s amount that was shown.
            Assert.Equal(gold + tenMinutes, (long)Profile.Gold);
            // The claim resets the server's IdleTakeTs, and the client's dungeon data must carry
            // the same timestamp.
            Assert.Equal(Profile.IdleTakeTs, Level.GetModel<LevelModel>().allDungeonData.idle_rewards_take_ts);
            PresenterMgr.Instance.CloseView("notice");
        }

        [Fact]
        public void LevelInfoShowsEnemiesAndDecksAndFightStartsTheLevel()
        {
            OpenLevelTab();
            Assert.True(Host.Ui.Click("Level/levellist/0"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("LevelInfo/monsterlist/0") != null, 5));
            Assert.Equal("Lv.1", GameHost.Shown("LevelInfo/monsterlist/0/num").text);
            Assert.Equal("5", GameHost.Shown("LevelInfo/energynum").text);
            // The team list has one row per deck in the server profile.
            Assert.Equal(Profile.Decks.Count, GameHost.Shown("LevelInfo/team/teamlist").asList.numChildren);

            // Vigor is read before the fight so the 5 shown as energynum can be checked as the
            // amount taken.
            int vigor = Profile.Vigor;
            Assert.True(Host.Ui.Click("LevelInfo/btn_fight"));
            // The wait ends when GameMap.Instance has been replaced by a MapFight.
            Assert.True(GameHost.RunUntil(() => GameMap.Instance is MapFight, 5), "the fight map did not start");
            Assert.Equal(16010001, ((MapFight)GameMap.Instance).LevelId);
            Assert.Equal(vigor - 5, Profile.Vigor);
            BackToMain();
        }

        [Fact]
        public void ChallengeShowsTriesAndLocksStartsAFightAndSettles()
        {
            GameHost.LogIn();
            // One star on 16010005 opens stage 1, while stage 2 stays locked with a tip naming
            // level 1-6.
            Clear(16010005, 1);
            Assert.True(Host.Ui.Click("Main/navigationbar/btn_challenge"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Challenge/num") != null, 5), "challenge did not open");
            // Tries come from the client's challenge data; the next line checks that main's
            // challenge view shows the server's count.
            int tries = Challenge.ChallengeData.rest_times.Value;
            Assert.Equal(Profile.ChallengeTimes.ToString(), GameHost.Shown("Challenge/num").text);
            Assert.Equal("open", GameHost.Shown("Challenge/stage01").asCom.GetController("status").selectedPage);
            GComponent stage2 = GameHost.Shown("Challenge/stage02").asCom;
            Assert.Equal("locked", stage2.GetController("status").selectedPage);
            Assert.Contains("1-6", ((GTextField)stage2.GetChild("tips")).shownText);

            Assert.True(Host.Ui.Click("Challenge/stage01"));
            // LevelInfo is reused for challenges, with its status controller set to "challenge".
            Assert.True(GameHost.RunUntil(() => (GameHost.Shown("LevelInfo") as GComponent)?.GetController("status").selectedPage == "challenge", 5));
            Assert.True(Host.Ui.Click("LevelInfo/btn_fight"));
            // The wait covers both the fight map starting and the client's rest_times dropping by
            // one.
            Assert.True(GameHost.RunUntil(() => GameMap.Instance is MapFight && Challenge.ChallengeData.rest_times == tries - 1, 5));
            Assert.Equal(16100001, ((MapFight)GameMap.Instance).LevelId);
            Assert.Equal(tries - 1, Profile.ChallengeTimes);
            BackToMain();

            // The settle request is built by hand, as a finished challenge fight sends it, after
            // the fight map has already been left.
            pbChallengeSettleReq req = new pbChallengeSettleReq();
            req.challenge_id = 16100001;
            req.star = 2;
            req.score = Data.Constant.challenge_hp[0] * 2;
            Challenge.C2S_ChallengeFinish(req);
            Assert.True(GameHost.RunUntil(() => Challenge.ChallengeData.challenge_list.Exists(d => d.id == 16100001 && d.star == 2), 5));
            Assert.Equal(20, Profile.ChallengeScores[16100001]);
        }

        [Fact]
        public void AChallengeRestartCostsNoTry()
        {
            GameHost.LogIn();
            int tries = Profile.ChallengeTimes;
            // The third argument asks for a restart, which must leave both the server's and the
            // client's try counts unchanged.
            Challenge.C2S_ChallengeStart(16100001, 0, true);
            Assert.True(GameHost.RunUntil(() => GameMap.Instance is MapFight, 5), "the fight map did not start");
            Assert.Equal(tries, Profile.ChallengeTimes);
            Assert.Equal(tries, Challenge.ChallengeData.rest_times.Value);
            BackToMain();
        }
    }
}
