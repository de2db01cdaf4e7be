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
            Assert.Equal(profile.Diamond.ToString(), main.GetChildInGroup(main.GetChild("2").asGroup, "num").text);
            Assert.Equal(profile.Vigor.ToString(), main.GetChildInGroup(main.GetChild("4").asGroup, "num").text);
            Assert.Equal("countdown", main.GetController("vigor_status").selectedPage);
            string before = ((GTextField)GameHost.Shown("Main/time")).shownText;
            GameHost.RunUntil(() => false, 1.1f);
            Assert.NotEqual(before, ((GTextField)GameHost.Shown("Main/time")).shownText);
        }
    }
}
