/*
 * Launches the game to check how it starts: the logo scene giving way to the login page, a guest's
 * first and later logins, and a login through the server. Each test owns its launch, and disposing
 * it quits the game and stops its server.
 */
using System.IO;
using Start;
using Telreto.FxR;
using Telreto.FxR.Api;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LoginTests
    {
        static string Label(string path) => Launch.Label(path);

        [Fact]
        public void BootMovesFromTheLogoSceneToTheLoginPage()
        {
            using (var launch = new Launch())
            {
                // Right after the launch is made, the intro scene is loaded; only the wait for the
                // login page moves the game on to the out-game scene.
                Assert.Equal(Scenes.Intro, Application.loadedLevelName);
                launch.WaitForPage("Page/Login/LoginPanel");
                Assert.Equal(Scenes.OutGame, Application.loadedLevelName);
                Assert.Equal("Play as Guest", Label("LoginPanel/GuestButton/Label"));
            }
        }

        [Fact]
        public void GuestLoginCreatesTheSaveAndOpensTheOpeningOnTheFirstRunAndTheMainPageLater()
        {
            using (var launch = new Launch())
            {
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                // A first run shows the opening page with an image popup, writes the save slot
                // under local_data in the data folder and stays in offline mode.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ImagePopupPanel"), 300), launch.Host.Show());
                Assert.Equal("Page/Opening/OpeningPanel", launch.PagePath);
                Assert.True(File.Exists(Path.Combine(launch.Data, "local_data", "Slot.json")));
                Assert.True(OfflineManager.Instance.IsOfflineMode);

                // A returning player: the first run's tutorial is behind them, and they kept some ruby.
                ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameNormal = 1;
                // The tutorial flag and ruby set before the relaunch must survive it, as the top
                // bar's 250 then shows.
                OfflineManager.Instance.Ruby = 250;
                launch.Relaunch();
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
                launch.Host.Frames(10);
                Assert.Equal("250", Label("TopBar/RubyButton/Label"));
                Assert.Equal("0", Label("TopBar/CrystalButton/Label"));
                Assert.Equal("Lv.1Cole", Label("MainPanel/Slots/Slot0/HeroName"));
            }
        }

        [Fact]
        public void OnlineLoginRunsItsChainAgainstTheServerAndGoesOnToTheGame()
        {
            using (var launch = new Launch())
            {
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/LoginButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Opening/OpeningPanel", 600), launch.Host.Show());
                // The login button takes the online path: the game leaves offline mode and the
                // account gets a UID other than "-1".
                Assert.False(OfflineManager.Instance.IsOfflineMode);
                Assert.NotEqual("-1", ModelManager.Instance.UserDataStorage.UID);
            }
        }
    }
}
