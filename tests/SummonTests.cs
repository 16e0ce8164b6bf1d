using System.Linq;
using Start;
using Telreto.FxR;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SummonTests
    {
        const string BoardPage = "Page/Gotcha/GotchaPanel";
        const string ShopPage = "Page/Gotcha/GotchaNewPanel";

        static InventoryStorage Inventory => ModelManager.Instance.InventoryStorage;

        /// <summary>The bottom bar's summon button: the gotcha table, then the board page.</summary>
        static void OpenBoardPage(Launch launch)
        {
            launch.Host.Press("BottomBar/Hidable/GotchaButton");
            launch.WaitForPage(BoardPage);
        }

        /// <summary>
        /// The summon guide the main page queues after every third run, and its button to the summon shop: a
        /// run that makes the third is played and its result page closed.
        /// </summary>
        static void OpenShopPageFromTheGuide(Launch launch)
        {
            FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", 2);
            launch.OpenReadyPopup();
            launch.StartRun();
            Assert.True(launch.Host.FramesUntil(() => launch.Active("GameOverItem/Root/NoButton"), 6000), launch.Host.Show());
            launch.Host.Press("GameOverItem/Root/NoButton");
            Assert.True(launch.Host.FramesUntil(() => launch.Active("ResultStatPanel/Buttons/CloseButton"), 1200), launch.Host.Show());
            launch.Host.Press("ResultStatPanel/Buttons/CloseButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("SummonInfoPopPanel"), 600), launch.Host.Show());
            launch.Host.Press("SummonInfoPopPanel/GoButton");
            launch.WaitForPage(ShopPage);
        }

        /// <summary>The OK of the alert on top (the OK/Cancel kind, or the single OK).</summary>
        static void Confirm(Launch launch)
        {
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
            launch.Host.Press(launch.Active("AlertPopupPanel/Double/OkButton") ? "AlertPopupPanel/Double/OkButton" : "AlertPopupPanel/Single/OkButton");
            launch.Host.Frames(5);
        }

        static void PassShopTutorial()
        {
            ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha = 1;
        }

        [Fact]
        public void ABoardDrawTakesAStoneAndShowsTheDrawnItemWhichStaysInTheSavedInventory()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                PassShopTutorial();
                FxRPlayerPrefs.SetInt("SummonStone_Silver", 1);
                OpenBoardPage(launch);
                Assert.Equal("1", Launch.Label("GotchaPanel/Stones/MidStoneBuyButton/Count"));
                int items = Inventory.Actors.Count + Inventory.Weapons.Count;

                Random.InitState(11);
                launch.Host.Press("GotchaPanel/Draws/MidGotchaButton");
                Confirm(launch);
                Assert.True(launch.PopupOpen("TouchBlocker"));
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaPopupPanel"), 600), launch.Host.Show());
                launch.Host.Frames(5);

                Assert.False(launch.PopupOpen("TouchBlocker"));
                Assert.Equal("0", Launch.Label("GotchaPanel/Stones/MidStoneBuyButton/Count"));
                Assert.Equal(items + 1, Inventory.Actors.Count + Inventory.Weapons.Count);
                string drawn = Launch.Label("GotchaPopupPanel/ItemName");
                var names = Inventory.Actors.Select(a => TextManager.Instance["Hero." + a.Id + ".Name"])
                    .Concat(Inventory.Weapons.Select(w => TextManager.Instance["Weapon." + w.Id + ".Name"]));
                Assert.Contains(drawn, names);

                launch.Host.Press("GotchaPopupPanel/CloseButton");
                launch.Host.Frames(5);
                Assert.False(launch.PopupOpen("GotchaPopupPanel"));

                launch.Relaunch();
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
                Assert.Equal(items + 1, Inventory.Actors.Count + Inventory.Weapons.Count);
                Assert.Equal(0, FxRPlayerPrefs.GetInt("SummonStone_Silver"));
            }
        }

        [Fact]
        public void ARefreshForCrystalsRenewsTheBoardsAndRestartsTheRefreshTime()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                PassShopTutorial();
                OfflineManager.Instance.Crystal = 10;
                OpenBoardPage(launch);
                int price = ModelManager.Instance.GotchaStorage.GotchaRefreshPrice;
                Assert.Equal(price.ToString(), Launch.Label("GotchaPanel/Refresh2Button/Price"));
                launch.Host.Frames(300);
                Assert.NotEqual("59:59", Launch.Label("GotchaPanel/RefreshTime"));

                Random.InitState(5);
                launch.Host.Press("GotchaPanel/Refresh2Button");
                Confirm(launch);
                launch.Host.Frames(30);

                Assert.Equal(10 - price, OfflineManager.Instance.Crystal);
                Assert.Equal("59:59", Launch.Label("GotchaPanel/RefreshTime"));
                Assert.Equal(3, ModelManager.Instance.GotchaStorage.GoldGotchaModelList.Count);
                Assert.All(ModelManager.Instance.GotchaStorage.GoldGotchaModelList, m => Assert.True(m.DrawAble));
            }
        }

        [Fact]
        public void TheFirstVisitsShopTutorialRefreshesTheBoardsForFree()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha = 0;
                launch.Host.Press("BottomBar/Hidable/GotchaButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == BoardPage, 300), launch.Host.Show());
                launch.Host.Frames(10);
                Assert.Equal(TutorialManager.PhaseType.SHOP, TutorialManager.Instance.currenPhaseType);
                Assert.Equal(TextManager.Instance["Ingame.Revivaltutorial"], Launch.Label("GotchaPanel/Refresh2Button/Price"));

                launch.Host.Press("GotchaPanel/Refresh2Button");
                Confirm(launch);
                launch.Host.Frames(30);
                Assert.Equal(0, OfflineManager.Instance.Crystal);
                Assert.Equal("59:59", Launch.Label("GotchaPanel/RefreshTime"));

                // Any other button asks to leave the tutorial first.
                launch.Host.Press("GotchaPanel/Draws/LowGotchaButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 30), launch.Host.Show());
                Assert.Equal(TextManager.Instance["Tutorial.Quit.Title"], Launch.Label("AlertPopupPanel/Title"));
            }
        }
    }
}
