/*
 * Logs in through the in-process server and checks that main shows the server profile's diamonds
 * and vigor, and that its vigor countdown text ticks.
 */
using FairyGUI;
using Xunit;

namespace Game.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void LoginThroughTheServerOpensMainWithTheServersCurrencies()
        {
            GameHost.LogIn();

            GameServer.PlayerProfile profile = Host.Boot.Server.Logic.Profile;
            GComponent main = (GComponent)GameHost.Shown("Main");
            // Main's groups "2" and "4" each hold a "num" text, for the diamond and vigor counts
            // respectively.
            Assert.Equal(profile.Diamond.ToString(), main.GetChildInGroup(main.GetChild("2").asGroup, "num").text);
            Assert.Equal(profile.Vigor.ToString(), main.GetChildInGroup(main.GetChild("4").asGroup, "num").text);
            // Page "countdown" means vigor is refilling, which is what makes the time text change.
            Assert.Equal("countdown", main.GetController("vigor_status").selectedPage);
            string before = ((GTextField)GameHost.Shown("Main/time")).shownText;
            // The countdown's timer and the server clock each tick once a second, in their own phases.
            Assert.True(GameHost.RunUntil(() => ((GTextField)GameHost.Shown("Main/time")).shownText != before, 2.5f));
        }
    }
}
