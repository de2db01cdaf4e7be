/*
 * Checks how the game connection keeps itself alive. An idle, logged-in client must stay connected
 * through a long quiet period with no net tip shown. A login whose request the server drops must
 * time out, show the nettips_1 tip, and reach main once the tip's button reconnects. ShownTip
 * returns the tip text only while the tip window is active, otherwise null.
 */
using TinyNet;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NetworkLinkTests
    {
        static string ShownTip()
        {
            return NetTips.Inst.Win.activeInHierarchy ? NetTips.Inst.Tip.text : null;
        }

        [Fact]
        public void TheHeartbeatKeepsTheLinkPastItsTimeout()
        {
            GameHost.LogIn();

            // Seventeen seconds with no traffic but what the client sends by itself.
            GameHost.RunUntil(() => false, 17f);

            Assert.False(GameNetManager.GetClient(ClientType.Game).isTcpClose);
            Assert.Null(ShownTip());
            Assert.NotNull(GameHost.Shown("Main/time"));
        }

        [Fact]
        public void ALoginWithNoReplyTimesOutShowsTheNetTipAndIsSentAgainOnReconnect()
        {
            GameHost.LogIn();
            GameHost.RunUntil(() => false, 1f);
            GameManager.Instance.BackToLogin();
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Login/btn_login") != null, 5));

            // The server drops requests with this id, here the login that the click sends.
            Host.Boot.Server.DropRequest = 1001;
            Assert.True(Host.Ui.Click("Login/btn_login"));
            // The tip must stay hidden for the first 4.5 s and appear within the next 3 s.
            Assert.False(GameHost.RunUntil(() => ShownTip() != null, 4.5f), "the tip came before the timeout");
            Assert.True(GameHost.RunUntil(() => ShownTip() != null, 3f), "no net tip");
            Assert.Equal(Data.GetLanguage("nettips_1"), ShownTip());
            Assert.Null(GameHost.Shown("Main/time"));
            Assert.True(Host.Ui.Click("NetTips(Clone)/Win/Btn1"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Main/time") != null, 10), "main did not open after the reconnect");
            Assert.Null(ShownTip());
            GameHost.RunUntil(() => false, 1f);
        }
    }
}
