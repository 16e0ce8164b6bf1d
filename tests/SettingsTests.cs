/*
 * Tests the settings page and what it reaches: switches, support and contact, account deletion,
 * nickname, backup and restore, the help tabs, the session timeout and the Escape key. Most tests
 * start from OnSettingsPage. LogInAgain relaunches on the same save and returns to the main page,
 * so persistence can be checked. Alerts are read through AlertMessage only after WaitForAlert.
 * Tests that need two launches on one server start a GameServer themselves, pass it in and stop it
 * in a finally block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Start;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The settings page and what it opens, the tabbed help, the session timeout and the back key.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// This is the path PagePath reports while the settings page is current, and the one
        /// WaitForPage is given.
        /// </summary>
        const string SettingPage = "Page/Setting/SettingPanel";

        /// <summary>
        /// Builds a Launch with the given server, logs in as a returning guest with the given ruby
        /// and opens settings. A null server is passed on unchanged.
        /// </summary>
        static Launch OnSettingsPage(GameServer server = null, int ruby = 0)
        {
            var launch = new Launch(server: server);
            launch.LoginAsGuest(returning: true, ruby: ruby);
            OpenSettings(launch);
            return launch;
        }

        /// <summary>
        /// Used for the first entry and again after returning from other pages, so it always waits
        /// for the page to be current.
        /// </summary>
        static void OpenSettings(Launch launch)
        {
            launch.Host.Press("BottomBar/Hidable/OptionButton");
            launch.WaitForPage(SettingPage);
        }

        /// <summary>Quits, starts the game (and its own server, if serverToo) again on the same save and logs in as the guest again.</summary>
        static void LogInAgain(Launch launch, bool serverToo = false)
        {
            if (serverToo) launch.RelaunchWithTheServer();
            else launch.Relaunch();
            launch.WaitForPage("Page/Login/LoginPanel");
            launch.Host.Press("LoginPanel/GuestButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
            // Thirty frames give a notice popup time to appear, and it is closed only if it is
            // open, so the helper works either way.
            launch.Host.Frames(30);
            if (launch.PopupOpen("NoticePopupPanel")) launch.Host.Press("NoticePopupPanel/CloseButton");
            launch.WaitForPage("Page/Main/MainPanel");
        }

        /// <summary>
        /// Reads a switch from its background sprite name, btn_switch_on or btn_switch_off, so
        /// checks see what the page shows.
        /// </summary>
        static string Switch(string name) => GameHost.Find("SettingPanel/Switches/" + name + "/Bg").GetComponent<UISprite>().spriteName;

        /// <summary>
        /// Music counts as playing whenever the current BGM type is anything other than NONE.
        /// </summary>
        static bool MusicPlaying => Telreto.FxR.SoundController.Instance.currentBGMType != Telreto.FxR.SoundController.CurrentBGMType.NONE;

        static string AlertMessage => Launch.Label("AlertPopupPanel/Message");

        /// <summary>Runs frames until the alert is up and the loading overlays are gone.</summary>
        static void WaitForAlert(Launch launch)
        {
            // The overlay must also be gone, so the alert is read only once no loading overlay is
            // open beside it.
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel") && !launch.PopupOpen("LoadingOverlayPopupPanel"), 300),
                launch.Host.Show());
        }

        #region Settings page

        [Fact]
        public void EachToggleIsSavedShownAndStillSoAfterARelaunch()
        {
            using (var launch = OnSettingsPage())
            {
                // On a fresh save the four switches are on and low specification is off.
                foreach (var name in new[] { "SoundEffect", "Bgm", "Vibration", "Push" }) Assert.Equal("btn_switch_on", Switch(name));
                Assert.Equal("btn_switch_off", Switch("LowSpecification"));
                // The menu's music started with the scene.
                Assert.True(MusicPlaying);

                // Each press flips one switch, and all five are flipped before frames run.
                launch.Host.Press("SettingPanel/Switches/SoundEffect");
                launch.Host.Press("SettingPanel/Switches/Bgm");
                launch.Host.Press("SettingPanel/Switches/Vibration");
                launch.Host.Press("SettingPanel/Switches/Push");
                launch.Host.Press("SettingPanel/Switches/LowSpecification");
                launch.Host.Frames(5);

                var settings = ModelManager.Instance.SettingStorage;
                // The stored flags must change too, not only the sprites.
                Assert.False(settings.EffectSound || settings.BGM || settings.Vibration || settings.Push);
                Assert.True(settings.IsLowsSecificationMode);
                Assert.False(MusicPlaying);
                foreach (var name in new[] { "SoundEffect", "Bgm", "Vibration", "Push" }) Assert.Equal("btn_switch_off", Switch(name));
                Assert.Equal("btn_switch_on", Switch("LowSpecification"));

                // After the relaunch, the switches and music come from the saved settings.
                LogInAgain(launch);
                Assert.False(MusicPlaying);
                OpenSettings(launch);
                foreach (var name in new[] { "SoundEffect", "Bgm", "Vibration", "Push" }) Assert.Equal("btn_switch_off", Switch(name));
                Assert.Equal("btn_switch_on", Switch("LowSpecification"));

                // Turning BGM back on must restart the music at once, not only flip the sprite.
                launch.Host.Press("SettingPanel/Switches/Bgm");
                launch.Host.Frames(5);
                Assert.Equal("btn_switch_on", Switch("Bgm"));
                Assert.True(MusicPlaying);
            }
        }

        [Fact]
        public void SupportOpensItsLinkContactShowsItsAlertTenVersionTapsShowTheBuildAndRatingShowsItsImage()
        {
            using (var launch = OnSettingsPage())
            {
                var urls = new List<string>();
                // Keeps what follows the 21-character prefix Application.OpenURL plus its space,
                // so only the URL is stored.
                System.Action<string> logged = line => { if (line.StartsWith("Application.OpenURL: ")) urls.Add(line.Substring(21)); };
                Debug.Logged += logged;
                try
                {
                    launch.Host.Press("SettingPanel/CsButton");
                }
                finally
                {
                    // The handler is removed in finally, so a failing press can't leave it on
                    // Debug.Logged.
                    Debug.Logged -= logged;
                }
                // Exactly one URL must open, and it must carry the client version as the p2 query
                // parameter between ampersands.
                Assert.Single(urls);
                Assert.Contains("&p2=" + ModelManager.Instance.SettingStorage.Version.Client + "&", urls[0]);

                // This path differs from CsButton above only in letter case and names another
                // button, the one that shows the contact alert.
                launch.Host.Press("SettingPanel/CSButton");
                WaitForAlert(launch);
                Assert.Equal("Write to the support team from the Support page.", AlertMessage);
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.WaitForPage(SettingPage);

                // Nine taps must leave the build line hidden, and the tenth must reveal it.
                for (int i = 0; i < 9; i++) launch.Host.Press("SettingPanel/VersionName");
                launch.Host.Frames(2);
                Assert.False(launch.Active("SettingPanel/BuildCommit"));
                launch.Host.Press("SettingPanel/VersionName");
                launch.Host.Frames(2);
                Assert.Equal("build(1), commit(00000)", Launch.Label("SettingPanel/BuildCommit"));

                launch.Host.Press("SettingPanel/GRBButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ImagePopupPanel"), 60));
                // Any UITexture in the scene whose texture is named GRB shows that the image popup
                // displays it.
                Assert.Contains(Object.FindObjectsOfType<UITexture>(), t => t.mainTexture != null && t.mainTexture.name == "GRB");
            }
        }

        [Fact]
        public void UnregisterAsksFirstAndAFailureShowsItsAlert()
        {
            using (var launch = OnSettingsPage())
            {
                launch.Host.Press("SettingPanel/UnregisterButton");
                WaitForAlert(launch);
                Assert.Equal("Delete your account and all its data?", AlertMessage);
                // Cancel must return to settings and delete nothing.
                launch.Host.Press("AlertPopupPanel/Double/CancelButton");
                launch.WaitForPage(SettingPage);

                // The stand-in forgets the account, and the game clears and opens the login page.
                launch.Host.Press("SettingPanel/UnregisterButton");
                WaitForAlert(launch);
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                launch.WaitForPage("Page/Login/LoginPanel");
                // After OK, the login page opens and the user storage reports no login.
                Assert.False(ModelManager.Instance.UserDataStorage.IsLogined);

                // A new guest login gives a live account, so the failure path can be tried.
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
                OpenSettings(launch);
                // The server is stopped before the delete, so the request fails.
                launch.Server.Stop();
                launch.Host.Press("SettingPanel/UnregisterButton");
                WaitForAlert(launch);
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                // Two frames pass after OK, so the next wait finds the failure alert rather than
                // the confirm alert it just answered.
                launch.Host.Frames(2);
                WaitForAlert(launch);
                Assert.Equal("The account could not be deleted.", AlertMessage);
            }
        }

        #endregion

        #region Nickname

        static void OpenNickname(Launch launch)
        {
            launch.Host.Press("SettingPanel/UserIdSettingButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("NicknamePopupPanel"), 60));
        }

        /// <summary>
        /// Reads the nickname input's current text.
        /// </summary>
        static string NicknameInput => GameHost.Find("NicknamePopupPanel/Input").GetComponent<UIInput2>().text;

        static void SubmitNickname(Launch launch, string name)
        {
            launch.Host.Type("NicknamePopupPanel/Input", name);
            launch.Host.Press("NicknamePopupPanel/SubmitButton");
            launch.Host.Frames(2);
        }

        [Fact]
        public void ANicknameIsOfferedAtRandomSetOnTheServerAndShownOnThePageAndInTheRanking()
        {
            using (var launch = OnSettingsPage())
            {
                OpenNickname(launch);
                // Both the popup's first offer and the one after RandomButton must come from the
                // local RandomNickname list.
                var names = ModelManager.Instance.LocalDataStorage.NickNamesHashTable["RandomNickname"] as ArrayList;
                Assert.Contains(NicknameInput, names.Cast<string>());
                launch.Host.Press("NicknamePopupPanel/RandomButton");
                Assert.Contains(NicknameInput, names.Cast<string>());

                // The padding is trimmed, so the input "  Runner " is saved and shown as Runner.
                SubmitNickname(launch, "  Runner ");
                WaitForAlert(launch);
                Assert.Equal("Your name has been changed.", AlertMessage);
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.WaitForPage(SettingPage);
                Assert.Equal("Runner", Launch.Label("SettingPanel/UserId"));

                OpenNickname(launch);
                Assert.Equal("Runner", NicknameInput);
                launch.Host.Press("NicknamePopupPanel/CancelButton");

                launch.Host.Press("TopBar/MainButton");
                launch.WaitForPage("Page/Main/MainPanel");
                // The main page's ranking item must show the new name.
                Assert.Equal("Runner", Launch.Label("MainRankingItem(Clone)/UserName"));

                // A relaunch meets the same server: the one the start runs keeps its state in the data folder.
                LogInAgain(launch, serverToo: true);
                Assert.Equal("Runner", Launch.Label("MainRankingItem(Clone)/UserName"));
            }
        }

        [Fact]
        public void ABlankNicknameSendsNothingAndOneAnotherPlayerHoldsIsRefusedWithItsAlert()
        {
            // Both launches share one server, so the second player meets the name the first one
            // has taken.
            var server = GameServer.Start();
            try
            {
                using (var first = OnSettingsPage(server))
                {
                    OpenNickname(first);
                    SubmitNickname(first, "Runner");
                    WaitForAlert(first);
                }
                using (var second = OnSettingsPage(server))
                {
                    OpenNickname(second);
                    // A name of only spaces sends nothing: after 60 frames the popup is still open
                    // and no alert has appeared.
                    SubmitNickname(second, "   ");
                    second.Host.Frames(60);
                    Assert.True(second.PopupOpen("NicknamePopupPanel"));
                    Assert.False(second.PopupOpen("AlertPopupPanel"));

                    SubmitNickname(second, "Runner");
                    WaitForAlert(second);
                    Assert.Equal("This name cannot be used.", AlertMessage);
                    // The refused name must not reach the local save, which still holds NONE.
                    Assert.Equal("NONE", OfflineManager.Instance.LoadNickName());
                }
            }
            finally
            {
                server.Stop();
            }
        }

        #endregion

        #region Backup and restore

        /// <summary>
        /// Restoring asks for confirmation before the code popup opens.
        /// </summary>
        static void OpenRestoreCode(Launch launch)
        {
            launch.Host.Press("SettingPanel/SaveDataInButton");
            WaitForAlert(launch);
            launch.Host.Press("AlertPopupPanel/Double/OkButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("BackUpCodePopupPanel"), 60));
        }

        static void Restore(Launch launch, string code)
        {
            OpenRestoreCode(launch);
            launch.Host.Type("BackUpCodePopupPanel/Input", code);
            launch.Host.Press("BackUpCodePopupPanel/OkButton");
            launch.Host.Frames(2);
            WaitForAlert(launch);
        }

        /// <summary>
        /// Sorts the ids and joins them with commas, so inventories compare regardless of order: b
        /// and a give a,b.
        /// </summary>
        static string Ids(IEnumerable<string> ids) => string.Join(",", ids.OrderBy(id => id));

        [Fact]
        public void ABackupRestoredOnAnotherSaveFolderBringsTheTeamHeroesWeaponsAndRubiesBack()
        {
            var server = GameServer.Start();
            try
            {
                string code;
                string heroes, weapons;
                // The first save starts with 500 ruby and its first two slots swapped, so the
                // restore has state to bring back.
                using (var first = OnSettingsPage(server, ruby: 500))
                {
                    first.Host.Press("TopBar/MainButton");
                    first.WaitForPage("Page/Main/MainPanel");
                    first.Host.Press("MainPanel/Slots/SwapButton0");
                    first.Host.Frames(60);
                    // The hero and weapon ids are recorded before the backup, for comparison after
                    // the restore.
                    heroes = Ids(ModelManager.Instance.InventoryStorage.Actors.Select(a => a.Id));
                    weapons = Ids(ModelManager.Instance.InventoryStorage.Weapons.Select(w => w.Id));
                    OpenSettings(first);

                    first.Host.Press("SettingPanel/SaveDataOutButton");
                    WaitForAlert(first);
                    first.Host.Press("AlertPopupPanel/Double/OkButton");
                    first.Host.Frames(2);
                    WaitForAlert(first);
                    // The code is the UID the server gave the account; the player reads it off the alert.
                    var shown = System.Text.RegularExpressions.Regex.Match(AlertMessage, "^Your backup code is (\\d+); keep it to restore your data\\.$");
                    Assert.True(shown.Success, AlertMessage);
                    code = shown.Groups[1].Value;
                    Assert.Equal(0, ModelManager.Instance.SettingStorage.UserRecord.TryBackUp);
                    first.Host.Press("AlertPopupPanel/Single/OkButton");
                    WaitForAlert(first);
                    Assert.Equal("The game will now close.", AlertMessage);
                    first.Host.Press("AlertPopupPanel/Single/OkButton");
                    // After the code, the game announces that it will close, and OK must set the
                    // quit flag within 30 frames.
                    Assert.True(first.Host.FramesUntil(() => Player.QuitRequested, 30));
                }
                using (var second = OnSettingsPage(server))
                {
                    // This launch starts with 0 ruby, so the 500 seen later can only come from the
                    // restore.
                    Assert.Equal(0, OfflineManager.Instance.Ruby);
                    Restore(second, code);
                    Assert.Equal("Your data has been restored.", AlertMessage);
                    second.Host.Press("AlertPopupPanel/Single/OkButton");

                    second.Host.Press("TopBar/MainButton");
                    second.WaitForPage("Page/Main/MainPanel");
                    // Ruby, the swapped first slot and both id lists must match the first save.
                    Assert.Equal(500, OfflineManager.Instance.Ruby);
                    Assert.Equal("Lv.1Dara", Launch.Label("MainPanel/Slots/Slot0/HeroName"));
                    Assert.Equal(heroes, Ids(ModelManager.Instance.InventoryStorage.Actors.Select(a => a.Id)));
                    Assert.Equal(weapons, Ids(ModelManager.Instance.InventoryStorage.Weapons.Select(w => w.Id)));

                    // The bar shows the save's rubies as the next login reads them.
                    LogInAgain(second);
                    Assert.Equal("Lv.1Dara", Launch.Label("MainPanel/Slots/Slot0/HeroName"));
                    // The top bar must show the restored 500 after a fresh login on this save.
                    Assert.Equal("500", Launch.Label("TopBar/RubyButton/Label"));

                    OpenSettings(second);
                    Restore(second, code);
                    // Using the same code a second time is refused.
                    Assert.Equal("This backup has already been restored.", AlertMessage);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ABlankRestoreCodeShowsItsAlertAndAnUnknownOneTheServersRefusal()
        {
            using (var launch = OnSettingsPage())
            {
                // A single space gets the same no-match alert as an unknown code.
                Restore(launch, " ");
                Assert.Equal("No backup matches this code.", AlertMessage);
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.WaitForPage(SettingPage);

                Restore(launch, "999999");
                Assert.Equal("No backup matches this code.", AlertMessage);
                // The refused restore must leave the ruby at 0.
                Assert.Equal(0, OfflineManager.Instance.Ruby);
            }
        }

        #endregion

        [Fact]
        public void EachHelpTabShowsItsPageAndImage()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                launch.Host.Press("TopBar/Hidables/HelpButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("HelpPopupPanel"), 60));
                // Tabs 1 to 7 are pressed in turn, and after each press only that tab's background
                // is tab_on.
                for (int tab = 1; tab <= 7; tab++)
                {
                    launch.Host.Press("HelpPopupPanel/Tabs/Tab" + tab);
                    launch.Host.Frames(2);
                    for (int other = 1; other <= 7; other++)
                        Assert.Equal(other == tab ? "tab_on" : "tab_off", GameHost.Find("HelpPopupPanel/Tabs/Tab" + other + "/Bg").GetComponent<UISprite>().spriteName);
                    // Single() requires exactly one UITexture in the list, and it must be named
                    // Help_ plus the tab number, e.g. Help_3.
                    var page = GameHost.Find("HelpPopupPanel/Scroll/List").GetComponentsInChildren<UITexture>().Single();
                    Assert.Equal("Help_" + tab, page.mainTexture.name);
                }
            }
        }

        [Fact]
        public void TheBackgroundPastTheSessionTimeOpensTheLoginPageAndInARunPausesIt()
        {
            using (var launch = OnSettingsPage())
            {
                launch.Host.Press("SettingPanel/GRBButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ImagePopupPanel"), 60));

                // A background of 1 stays under the session timeout, so the page and its popup
                // remain.
                launch.Host.Background(1);
                launch.Host.Frames(30);
                Assert.Equal(SettingPage, launch.PagePath);
                Assert.True(launch.PopupOpen("ImagePopupPanel"));

                // One past Scenes.SessionTimeout opens the login page with no popups left open.
                launch.Host.Background(Scenes.SessionTimeout + 1);
                launch.WaitForPage("Page/Login/LoginPanel");
                Assert.Equal(0, GUIController.Instance.PopupAmount);

                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
                launch.Host.Frames(30);
                if (launch.PopupOpen("NoticePopupPanel")) launch.Host.Press("NoticePopupPanel/CloseButton");
                launch.WaitForPage("Page/Main/MainPanel");
                launch.OpenReadyPopup();
                launch.StartRun();
                // The run's own pause skips the time the fade still hides the screen.
                Assert.True(launch.Host.FramesUntil(() => !VisualizationController.Instance.IsFadeHidingScreen, 300));
                Assert.Equal(GamePhase.PLAY, PhaseController.Instance.CurrentGamePhase);
                // Even a background of 0 during play moves the phase from PLAY to STOP and shows
                // the pause menu.
                launch.Host.Background(0);
                launch.Host.Frames(5);
                Assert.Equal(GamePhase.STOP, PhaseController.Instance.CurrentGamePhase);
                Assert.True(launch.Active("PauseMenu/ContinueButton"));
            }
        }

        [Fact]
        public void TheBackKeyAsksToExitOnAPageClosesTheFrontPopupAndPausesARun()
        {
            using (var launch = OnSettingsPage())
            {
                // On a page with no popup, Escape asks whether to quit.
                launch.Host.Key(KeyCode.Escape);
                WaitForAlert(launch);
                Assert.Equal("Do you want to quit the game?", AlertMessage);

                launch.Host.Press("SettingPanel/GRBButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ImagePopupPanel"), 60));
                // With the image popup in front, Escape closes only that popup, and the quit alert
                // behind it stays open.
                launch.Host.Key(KeyCode.Escape);
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("ImagePopupPanel"), 60));
                Assert.True(launch.PopupOpen("AlertPopupPanel"));
                // A third Escape closes the alert, and the game must not quit.
                launch.Host.Key(KeyCode.Escape);
                launch.WaitForPage(SettingPage);
                Assert.False(Player.QuitRequested);

                launch.Host.Press("TopBar/MainButton");
                launch.WaitForPage("Page/Main/MainPanel");
                launch.OpenReadyPopup();
                launch.StartRun();
                // During a run, Escape pauses the game instead of asking to quit.
                launch.Host.Key(KeyCode.Escape);
                launch.Host.Frames(5);
                Assert.Equal(GamePhase.STOP, PhaseController.Instance.CurrentGamePhase);
                Assert.True(launch.Active("PauseMenu/ContinueButton"));
            }
        }
    }
}
