/*
 * Drives the card draw and notice views through the UI host against the local server. A paid draw
 * must reveal three cards and allow a repeat. A draw without enough diamonds shows a tip and
 * charges nothing. A notice grants its reward and calls back on close. Reveal is shared by both
 * draws and checks the cards of whichever draw the model currently holds.
 */
using FairyGUI;
using protobuf;
using Xunit;

namespace Game.Tests
{
    public class SummonTests
    {
        // Plays the reveal of the shown draw, closing each "drawcardresult" a new card opens; checks the cards.
        static void Reveal(DrawCardModel model)
        {
            int results = 0;
            while (!GameHost.Shown("DrawCardShow/btn_get").visible)
            {
                if (GameHost.Shown("DrawCardResult/mask") != null)
                {
                    // RunUntil with a condition that is never true simply waits the full 0.6
                    // before the mask is clicked.
                    GameHost.RunUntil(() => false, 0.6f);
                    Assert.True(Host.Ui.Click("DrawCardResult/mask"));
                    results++;
                }
                // Each pass must reach either the next result screen or the finished show with
                // btn_get visible within 3, or the test fails.
                Assert.True(GameHost.RunUntil(() => GameHost.Shown("DrawCardResult/mask") != null || GameHost.Shown("DrawCardShow/btn_get").visible, 3));
            }
            int fresh = 0;
            for (int i = 0; i < 3; i++)
            {
                int id = model.GachaDo.reward_list[i].id.Value;
                Assert.True(GameHost.Shown("DrawCardShow/reward0" + (i + 1)).visible);
                Assert.True(CardTests.Cards.IsHasCard(id));
                Assert.True(CardTests.Profile.GetCard(id).lv > 0);
                // A card counts as new when it is absent from LastCardBag, the bag as it was
                // before the draw; only new cards should show the "yes" page.
                bool isNew = model.LastCardBag.card_list.Find(c => c.id == id) == null;
                Assert.Equal(isNew ? "yes" : "no", GameHost.Shown("DrawCardShow/reward0" + (i + 1)).asCom.GetController("new").selectedPage);
                fresh += isNew ? 1 : 0;
            }
            // Each new card opens one result screen, so two new cards among the three mean two
            // screens closed.
            Assert.Equal(fresh, results);
        }

        [Fact]
        public void ADrawPaysRevealsThreeCardsShowsNewOnesAndCanDrawAgain()
        {
            GameHost.LogIn();
            // 200 diamonds cover the two draws at a cost of 100 each.
            CardTests.Claim((int)DXSubType.Diamond, 200);
            int diamonds = CardTests.Profile.Diamond;
            CardTests.Open("drawcard", "DrawCard");
            Assert.Equal("100", GameHost.Shown("DrawCard/btn_wish03/cost").text);
            Assert.True(Host.Ui.Click("DrawCard/btn_wish03"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("DrawCardShow/reward01") != null, 6));
            Assert.Equal(diamonds - 100, CardTests.Profile.Diamond);
            DrawCardModel model = PresenterMgr.Instance.GetPresenter<DrawCardPresent>(AllView.DrawCardP).GetModel<DrawCardModel>();
            Reveal(model);
            pbGachaDo first = model.GachaDo;
            Assert.True(Host.Ui.Click("DrawCardShow/btn_again"));
            // Waiting for a different GachaDo object keeps the second Reveal from checking the
            // first draw's rewards again.
            Assert.True(GameHost.RunUntil(() => model.GachaDo != first && GameHost.Shown("DrawCardShow/reward01") != null, 8));
            Assert.Equal(diamonds - 200, CardTests.Profile.Diamond);
            Reveal(model);
            Assert.True(Host.Ui.Click("DrawCardShow/btn_get"));
            CardTests.WaitClosed("DrawCardShow");
            // The root must accept touches again before the draw view is closed.
            Assert.True(GameHost.RunUntil(() => GRoot.inst.touchable, 2));
            PresenterMgr.Instance.CloseView("drawcard");
            CardTests.WaitClosed("DrawCard");
        }

        [Fact]
        public void ADrawIsRefusedWithATipWhenTheCurrencyIsShort()
        {
            GameHost.LogIn();
            // 50 is below the draw cost of 100, so the draw must be refused.
            CardTests.Profile.Diamond = 50;
            CardTests.Claim((int)DXSubType.Gold, 1);
            CardTests.Open("drawcard", "DrawCard");
            Assert.True(Host.Ui.Click("DrawCard/btn_wish03"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("tipsbar_001/tips") != null, 2));
            Assert.Equal(Data.GetLanguage("not_enough_currency_2"), GameHost.Shown("tipsbar_001/tips").text);
            // The fixed half-second wait gives any late charge or view time to appear before the
            // checks.
            GameHost.RunUntil(() => false, 0.5f);
            Assert.Equal(50, CardTests.Profile.Diamond);
            Assert.Null(GameHost.Shown("DrawCardShow"));
            PresenterMgr.Instance.CloseView("drawcard");
            CardTests.WaitClosed("DrawCard");
            // Diamonds are topped back up after the refused draw.
            CardTests.Claim((int)DXSubType.Diamond, 250);
        }

        [Fact]
        public void TheNoticeClaimsItsRewardsAndClosesWithItsCallback()
        {
            GameHost.LogIn();
            ulong gold = CardTests.Profile.Gold;
            // A gold reward of 20 is queued on the server's notice, and the test expects it to be
            // granted when the notice opens.
            Host.Boot.Server.Logic.AddNoticeReward((int)DXSubType.Gold, 20);
            object called = null;
            bool got = false;
            MessageCenter.MessageDelivery claimed = kv => got = true;
            MessageCenter.AddMsgListener("GetRewardItem", claimed);
            PresenterMgr.Instance.GetPresenter<NoticePresent>(AllView.NoticeP).OpenNotice(p => called = p, "done");
            // The test waits for both the GetRewardItem message and the reward list to hold
            // exactly one entry.
            Assert.True(GameHost.RunUntil(() => got && GameHost.Shown("Notice/rewardlist") is GList l && l.numChildren == 1, 5));
            MessageCenter.RemoveMsgListener("GetRewardItem", claimed);
            Assert.Equal("20", GameHost.Shown("Notice/rewardlist/0/num").text);
            Assert.Equal(gold + 20, CardTests.Profile.Gold);
            Assert.True(Host.Ui.Click("Notice/btn_get"));
            CardTests.WaitClosed("Notice");
            // The callback passed to OpenNotice receives the "done" argument once the notice
            // closes.
            Assert.Equal("done", called);
        }
    }
}
