using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void EntryLoadsTheLoginSceneAndItsOwnSceneIsUnloaded()
        {
            GameObject built = null;
            EngineLoop.RegisterScene("Login", () => built = new GameObject("LoginRoot"));
            GameObject boot = new GameObject("Entry");
            boot.AddComponent<Entry>();

            Frames.Run(2 * Frames.FrameTime);

            Assert.NotNull(built);
            Assert.Same(built, GameObject.Find("LoginRoot"));
            Assert.True(boot == null);
        }

        [Fact]
        public void AutoDisableHidesAfterItsTimeAndRestartsTheTimerOnEnable()
        {
            GameObject go = new GameObject("tip");
            AutoDisable auto = go.AddComponent<AutoDisable>();
            auto._autoDestroy = false;
            auto._time = 1f;

            Frames.Run(0.9f);
            Assert.True(go.activeSelf);
            Frames.Run(0.2f);
            Assert.False(go.activeSelf);

            go.SetActive(true);
            Frames.Run(0.9f);
            Assert.True(go.activeSelf);
            Object.Destroy(go);
        }

        [Fact]
        public void AutoDisableDestroysWhenAskedTo()
        {
            GameObject go = new GameObject("effect");
            AutoDisable auto = go.AddComponent<AutoDisable>();
            auto._time = 0.5f;

            Frames.Run(0.6f);

            Assert.True(go == null);
        }
    }
}
