/*
 * Drives the card collection, card info and team views through FairyGUI clicks, touches and
 * presenter calls, then checks the result against config data, the client models and the server's
 * profile. Each test logs in through GameHost first. Waits are GameHost.RunUntil calls with a
 * timeout in seconds, so replies and view changes land while frames run. Profile reads the
 * server's record and Cards reads the client's card model, which lets a test see a change reach
 * both. Open, WaitClosed, Claim and ItemOf are the shared steps.
 */
using System.Collections.Generic;
using FairyGUI;
using protobuf;
using Xunit;

namespace Game.Tests
{
    public class CardTests
    {
        internal static GameServer.PlayerProfile Profile { get { return Host.Boot.Server.Logic.Profile; } }

        internal static CardGroupModel Cards
        {
            get { return PresenterMgr.Instance.GetPresenter<CardGroupPresent>(AllView.CardGroupP).GetModel<CardGroupModel>(); }
        }

        // Opens a view as a click would and waits until its component is shown.
        internal static GComponent Open(string view, string component)
        {
            PresenterMgr.Instance.OpenView(view);
            Assert.True(GameHost.RunUntil(() => GameHost.Shown(component) != null, 5), view + " did not open");
            return (GComponent)GameHost.Shown(component);
        }

        internal static void WaitClosed(string component)
        {
            Assert.True(GameHost.RunUntil(() => GameHost.Shown(component) == null, 5), component + " did not close");
        }

        // Items the server keeps for the notice, claimed through the notice view (7001), which then closes.
        internal static void Claim(params int[] pairs)
        {
            // pairs is read as id, count, id, count; an odd length throws at pairs[i + 1]. For
            // example, Claim(a, 30, b, 300) adds two notice rewards.
            for (int i = 0; i < pairs.Length; i += 2)
                Host.Boot.Server.Logic.AddNoticeReward(pairs[i], pairs[i + 1]);
            bool got = false;
            // The listener is attached before the notice opens so that a GetRewardItem sent while
            // it opens is not missed. The wait needs both that message and the claim button.
            MessageCenter.MessageDelivery claimed = kv => got = true;
            MessageCenter.AddMsgListener("GetRewardItem", claimed);
            PresenterMgr.Instance.GetPresenter<NoticePresent>(AllView.NoticeP).OpenNotice();
            Assert.True(GameHost.RunUntil(() => got && GameHost.Shown("Notice/btn_get") != null, 5));
            MessageCenter.RemoveMsgListener("GetRewardItem", claimed);
            Assert.True(Host.Ui.Click("Notice/btn_get"));
            WaitClosed("Notice");
        }

        static GButton ItemOf(GList list, int id)
        {
            // This is a linear search by config id that gives null when no item matches. Every
            // child must carry a config_card, since the as-cast's null would throw on .id.
            for (int i = 0; i < list.numChildren; i++)
                if ((list.GetChildAt(i).data as config_card).id == id)
                    return list.GetChildAt(i).asButton;
            return null;
        }

        [Fact]
        public void TheCollectionListsOwnedCardsFirstAndOpensTheInfoAndTheTip()
        {
            GameHost.LogIn();
            GComponent view = Open("cardgroup", "CardGroup");
            GList list = view.GetChild("cardlist").asList;
            Assert.Equal(Data.Cards.Count, list.numChildren);
            // Owned first, then higher level, higher quality, lower id.
            long last = long.MinValue;
            for (int i = 0; i < list.numChildren; i++)
            {
                GButton item = list.GetChildAt(i).asButton;
                config_card card = item.data as config_card;
                pbCard mine = Profile.GetCard(card.id);
                bool owned = mine != null && mine.lv > 0;
                // Each criterion has its own bit range, so one long comparison orders by all of
                // them. For example, card 10010002, owned at level 3 with quality 4, gives 96 <<
                // 32 | 5 << 28 | 10002. An unowned card sets bit 40 and sorts after every owned
                // one. Requiring key > last also rejects equal keys.
                long key = (owned ? 0L : 1L) << 40 | (long)(99 - (owned ? mine.lv.Value : 0)) << 32 | (long)(9 - card.quality) << 28 | (long)(card.id % 10000000);
                Assert.True(key > last, "card " + card.id + " is out of order");
                last = key;
                Assert.Equal(owned ? "owned" : "notowned", item.GetController("composite").selectedPage);
                Assert.Equal(owned ? mine.lv + "级" : "", item.GetChild("level").text);
            }

            // Opening CardInfo closes CardGroup, so the collection is opened again below.
            Assert.True(Host.Ui.Click("CardGroup/cardlist/0"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("CardInfo/name") != null, 5));
            Assert.Equal((list.GetChildAt(0).data as config_card).name, GameHost.Shown("CardInfo/name").text);
            WaitClosed("CardGroup");
            Assert.True(Host.Ui.Click("CardInfo/btn_close"));
            WaitClosed("CardInfo");

            view = Open("cardgroup", "CardGroup");
            GObject first = view.GetChild("cardlist").asList.GetChildAt(0);
            // A held touch shows the tip instead. It is released only once the tip is up, and
            // CardInfo must not have opened.
            Assert.True(Stage.inst.SimulateTouchBegin(first));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("CardTips/tipsinfo/name") != null, 5));
            Stage.inst.SimulateTouchEnd();
            Assert.Equal((first.data as config_card).name, GameHost.Shown("CardTips/tipsinfo/name").text);
            Assert.Null(GameHost.Shown("CardInfo"));
            Assert.True(Host.Ui.Click("CardTips/tipsinfo/btn_close"));
            WaitClosed("CardTips");
            PresenterMgr.Instance.CloseView("cardgroup");
            WaitClosed("CardGroup");
        }

        [Fact]
        public void CardInfoLevelsUpBreaksThroughAndChangesTheTroopShape()
        {
            GameHost.LogIn();
            int id = 10010002;
            config_card_unit unit = Data.GetCardUnit(id, 1);
            // Claims 30 of item id + 10000000 and 300 gold before the level-ups below, which spend
            // gold.
            Claim(id + 10000000, 30, (int)DXSubType.Gold, 300);
            int lv = Profile.GetCard(id).lv.Value;
            GList list = Open("cardgroup", "CardGroup").GetChild("cardlist").asList;
            if (lv < 3)
                Assert.Equal("can", ItemOf(list, id).GetController("upgrade").selectedPage);
            ItemOf(list, id).SimulateClick();
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("CardInfo/name") != null, 5));
            // Each pass is one click and one level, up to 3; from level 1 that is two clicks. Gold
            // must fall by the first extra cost entry of the unit at the new level.
            for (; lv < 3; lv++)
            {
                ulong gold = Profile.Gold;
                Assert.True(Host.Ui.Click("CardInfo/btn_upgrade"));
                Assert.True(GameHost.RunUntil(() => GameHost.Shown("CardInfo/level").text == (lv + 1) + "级", 5));
                Assert.Equal(lv + 1, Cards.GetCard(id).lv);
                Assert.Equal(gold - (ulong)Data.GetCardUnit(id, lv + 1).level_cost_other[0][1], Profile.Gold);
            }
            // An unset step counts as 0, and one break raises it by one on both the label and the
            // server.
            int step = Profile.GetCard(id).step.GetValueOrDefault();
            Assert.True(Host.Ui.Click("CardInfo/btn_break"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("CardInfo/class").text == "+" + (step + 1), 5));
            Assert.Equal(step + 1, Profile.GetCard(id).step);

            // Picks the queue not in use: index 0 when the card holds queue[1], otherwise 1. The
            // client model is waited on, then the server is read.
            int other = Profile.GetCard(id).queue_id.GetValueOrDefault() == unit.queue[1] ? 0 : 1;
            Assert.True(Host.Ui.Click("CardInfo/troopslist/" + other));
            Assert.True(GameHost.RunUntil(() => Cards.GetCard(id).queue_id == unit.queue[other], 5));
            Assert.Equal(unit.queue[other], Profile.GetCard(id).queue_id);
            Assert.True(Host.Ui.Click("CardInfo/btn_close"));
            WaitClosed("CardInfo");

            list = Open("cardgroup", "CardGroup").GetChild("cardlist").asList;
            // The reopened list must show exactly level 3, so a card that started above 3 fails
            // here.
            Assert.Equal("3级", ItemOf(list, id).GetChild("level").text);
            Assert.Equal("+" + (step + 1), ItemOf(list, id).GetChild("class").text);
            PresenterMgr.Instance.CloseView("cardgroup");
            WaitClosed("CardGroup");
        }

        [Fact]
        public void LevelUpIsRefusedWithATipWhenFragmentsAreShort()
        {
            GameHost.LogIn();
            config_card card = Data.Cards[10010001];
            pbCard owned = Cards.GetCard(card.id);
            // A card already at level 3 or above ends the test unchecked. The card must be in the
            // client model, or owned is null.
            if (owned.lv >= 3)
                return;
            // Draws may have given fragments: the server and the game both hold none for this card.
            Profile.GetCard(card.id).frag = 0;
            owned.frag = 0;
            // Opened through the presenter with the card as its parameter, not from the list.
            BaseView info = PresenterMgr.Instance.OpenView("cardinfo");
            info.SetParam(new List<object> { card });
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("CardInfo/btn_upgrade") != null, 5));
            int lv = owned.lv.Value;
            Assert.True(Host.Ui.Click("CardInfo/btn_upgrade"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("tipsbar_001/tips") != null, 2));
            Assert.Equal(Data.GetLanguage("card_lack_frag"), GameHost.Shown("tipsbar_001/tips").text);
            // Half a second of frames runs regardless, so a level-up, had one been sent, would
            // reach the server before the level is compared.
            GameHost.RunUntil(() => false, 0.5f);
            Assert.Equal(lv, Profile.GetCard(card.id).lv);
            Assert.True(Host.Ui.Click("CardInfo/btn_close"));
            WaitClosed("CardInfo");
        }

        [Fact]
        public void TheTroopsAndRangesAreLoadedFromTheirLabels()
        {
            GameHost.LogIn();
            foreach (config_card_unit unit in Data.CardUnits)
            {
                // Every unit's attack range must be listed, and each of its queues must give a
                // troop for its id and level.
                Assert.True(Data.AllAttackRanges.ContainsKey(unit.att_area));
                foreach (int queue in unit.queue)
                    Assert.NotNull(Data.GetTroopByQueue(unit.id, unit.level, queue));
            }
        }

        [Fact]
        public void TheTeamSwapsASlotWithAReserveCardAndTheServerKeepsTheDeck()
        {
            GameHost.LogIn();
            Open("team", "Team");
            // The tab at index 1 selects the deck read below as deck 2.
            Assert.True(Host.Ui.Click("Team/totalcardlist/0/teamlist/1"));
            pbCardDeck before = Profile.GetDeck(2);
            int slotCard = before.card_list[0];
            GList reserve = GameHost.Shown("Team/totalcardlist/1/reservecardlist").asCom as GList;
            Assert.True(GameHost.RunUntil(() => reserve.numChildren > 0, 2));
            Assert.True(Host.Ui.Click("Team/totalcardlist/0/teamcardlist/0"));
            // Selecting slot 0 puts the first reserve item in its exchange state; clicking that
            // item swaps it in.
            Assert.Equal("exchange", reserve.GetChildAt(0).asCom.GetController("change").selectedPage);
            Assert.True(Host.Ui.Click("Team/totalcardlist/1/reservecardlist/0"));
            TeamModel team = PresenterMgr.Instance.GetPresenter<TeamPresent>(AllView.TeamP).GetModel<TeamModel>();
            // The client model changes at once, while the server's deck is waited on and must no
            // longer hold the old card.
            int newCard = team.GetDeck(2).card_list[0];
            Assert.NotEqual(slotCard, newCard);
            Assert.True(GameHost.RunUntil(() => Profile.GetDeck(2).card_list[0] == newCard, 5));
            Assert.DoesNotContain(slotCard, Profile.GetDeck(2).card_list);
            Assert.True(Host.Ui.Click("Team/btn_return"));
            WaitClosed("Team");
            Assert.Equal(Data.GetLanguage("team_update"), GameHost.Shown("tipsbar_001/tips").text);
        }

        [Fact]
        public void TheTeamSavesNoDeckWhenNothingChanged()
        {
            GameHost.LogIn();
            GameHost.RunUntil(() => false, 0.3f);
            int saves = 0;
            MessageCenter.MessageDelivery count = kv => saves++;
            MessageCenter.AddMsgListener("CardDeckChange", count);
            Open("team", "Team");
            Assert.True(Host.Ui.Click("Team/totalcardlist/0/teamlist/2"));
            // The second click on the same slot makes no swap, so the deck ends as it began.
            // Returning must then send no CardDeckChange within the half second of frames below.
            Assert.True(Host.Ui.Click("Team/totalcardlist/0/teamcardlist/1"));
            Assert.True(Host.Ui.Click("Team/totalcardlist/0/teamcardlist/1"));
            Assert.True(Host.Ui.Click("Team/btn_return"));
            WaitClosed("Team");
            GameHost.RunUntil(() => false, 0.5f);
            MessageCenter.RemoveMsgListener("CardDeckChange", count);
            Assert.Equal(0, saves);
        }
    }
}
