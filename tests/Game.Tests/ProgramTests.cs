/*
 * Exercises the platform-facing entry points. An SDK logout message sent by object name must bring
 * back Login as the only visible view apart from the background, and must leave no SDK account.
 * The SDK demo panel's login button must reach the default backend, leaving one GUIWrapper on the
 * demo object. Each test puts back what it disturbs: it logs in again, or restores the console,
 * destroys the demo object and initialises the SDK interface again.
 */
using System;
using System.IO;
using System.Linq;
using ALRILIN;
using UnityEngine;
using UWA.Android;
using Xunit;

namespace Game.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void AnSdkLogoutSentToTheCallbackObjectReturnsToLoginWithTheViewsTornDown()
        {
            GameHost.LogIn();
            GameHost.RunUntil(() => false, 1f);

            // Send delivers OnLogout with an empty JSON body to the object named UsdkSDKCallBack.
            Assert.True(Host.Ui.Send("UsdkSDKCallBack", "OnLogout", "{}"));
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Login/btn_login") != null, 5), "Login did not open");
            // A fight's end leaves the common background shown behind every view.
            Assert.Equal("Login", Assert.Single(FairyGUI.GRoot.inst._children, c => c.visible && c.name != "Background").name);
            Assert.False(Singleton<TinySDKInterface>.Instance.HasSDKAccount());

            // Logging in again leaves main open for later tests.
            GameHost.LogIn();
            GameHost.RunUntil(() => false, 1f);
        }

        [Fact]
        public void TheSdkDemoPanelCallsTheDefaultBackendByItsButtonsAndKeepsOneUwaWrapper()
        {
            GameHost.Start();
            GameObject demo = new GameObject("SDKDemo");
            demo.AddComponent<SDKDemoHandler>();
            demo.AddComponent<UWA_Launcher>();
            // Console output is redirected only around the click, and the original writer is
            // restored in finally.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            try
            {
                Assert.True(GameHost.RunUntil(() => GUI.buttonLabels.Contains("SDK登录"), 2), "the panel was not drawn");
                // With both the demo handler and the UWA launcher added, the object must carry
                // exactly one GUIWrapper.
                Assert.Single(demo.GetComponents<GUIWrapper>());
                Console.SetOut(log);
                GUI.Click("SDK登录");
                GameHost.RunUntil(() => false, 0.1f);
                Assert.Contains("default ==> SdkLogin call.", log.ToString());
            }
            finally
            {
                Console.SetOut(console);
                UnityEngine.Object.Destroy(demo);
                // The SDK interface is initialised again after the demo object is destroyed, and a
                // short run lets the destroy take effect.
                Singleton<TinySDKInterface>.Instance.Init();
                GameHost.RunUntil(() => false, 0.1f);
            }
        }
    }
}
