/*
 * Exercises the summon pages end to end through the simulated host. A returning guest is logged
 * in, stones, rubies, crystals or tutorial flags are written directly, and buttons are pressed by
 * object path. Draw outcomes are pinned by seeding UnityEngine.Random before the press. Results
 * are read back from the inventory model, player prefs, the wallet and the labels of the result
 * popups. Confirm answers whichever alert is on top, so a draw is usually a press, a Confirm and a
 * bounded wait for the result popup. Tests that use OpenShopPageFromTheGuide read their starting
 * balances only after it returns.
 */
using System.Linq;
using AndroidPlugins;
using Start;
using Telreto.FxR;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The summon jobs: the board page from the bottom bar (board draws, refresh, the item popup), the summon shop
    /// from the summon guide (count draws and their result), the mileage summon and the pages' other buttons.
    /// </summary>
    public class SummonTests
    {
        /// <summary>
        /// These are the page paths compared with launch.PagePath or passed to WaitForPage: the
        /// board page from the bottom bar, and the summon shop page reached from the guide.
        /// </summary>
        const string BoardPage = "Page/Gotcha/GotchaPanel";
        const string ShopPage = "Page/Gotcha/GotchaNewPanel";

        /// <summary>
        /// Re-read from ModelManager on every use, so counts taken before and after an action both
        /// come from the current storage.
        /// </summary>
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
            // The counter is seeded at 2, so the run played below completes the third.
            FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", 2);
            launch.OpenReadyPopup();
            launch.StartRun();
            launch.RunToTheResultPage();
            launch.Host.Press("ResultStatPanel/Buttons/CloseButton");
            // The main page's entry queue shows its notices one after the other; the guide comes last.
            for (int i = 0; i < 5 && !launch.PopupOpen("SummonInfoPopPanel"); i++)
            {
                // Each of up to five rounds waits up to 300 frames for some popup, then dismisses
                // it. A notice goes by its close button, an OK/Cancel alert by Cancel, and a
                // single alert by OK.
                launch.Host.FramesUntil(() => GUIController.Instance.PopupAmount > 0, 300);
                if (launch.PopupOpen("NoticePopupPanel")) launch.Host.Press("NoticePopupPanel/CloseButton");
                else if (launch.Active("AlertPopupPanel/Double/CancelButton")) launch.Host.Press("AlertPopupPanel/Double/CancelButton");
                else if (launch.Active("AlertPopupPanel/Single/OkButton")) launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Frames(10);
            }
            Assert.True(launch.PopupOpen("SummonInfoPopPanel"), launch.Host.Show());
            launch.Host.Press("SummonInfoPopPanel/GoButton");
            // The guide's button changes the page, and up to 600 frames are allowed before
            // PagePath must equal the shop page.
            Assert.True(launch.Host.FramesUntil(() => launch.PagePath == ShopPage, 600), launch.Host.Show());
            launch.Host.Frames(10);
        }

        /// <summary>The OK of the alert on top (the OK/Cancel kind, or the single OK).</summary>
        static void Confirm(Launch launch)
        {
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
            // The double alert's OK is pressed when it is active, otherwise the single OK; five
            // frames follow so the next popup can start opening.
            launch.Host.Press(launch.Active("AlertPopupPanel/Double/OkButton") ? "AlertPopupPanel/Double/OkButton" : "AlertPopupPanel/Single/OkButton");
            launch.Host.Frames(5);
        }

        [Fact]
        public void ABoardDrawTakesAStoneAndShowsTheDrawnItemWhichStaysInTheSavedInventory()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // One silver stone, shown as "1" on the mid stone button and expected at "0" after
                // the mid draw.
                FxRPlayerPrefs.SetInt("SummonStone_Silver", 1);
                OpenBoardPage(launch);
                Assert.Equal("1", Launch.Label("GotchaPanel/Stones/MidStoneBuyButton/Count"));
                // Heroes and weapons are counted together, since the name check below accepts
                // either kind of drawn item.
                int items = Inventory.Actors.Count + Inventory.Weapons.Count;

                // Seeding Unity's random keeps the drawn item the same from one test run to the
                // next.
                Random.InitState(11);
                launch.Host.Press("GotchaPanel/Draws/MidGotchaButton");
                Confirm(launch);
                // Right after the confirm, a TouchBlocker popup is open; it is expected gone once
                // the result popup shows.
                Assert.True(launch.PopupOpen("TouchBlocker"));
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaPopupPanel"), 600), launch.Host.Show());
                launch.Host.Frames(5);

                Assert.False(launch.PopupOpen("TouchBlocker"));
                Assert.Equal("0", Launch.Label("GotchaPanel/Stones/MidStoneBuyButton/Count"));
                Assert.Equal(items + 1, Inventory.Actors.Count + Inventory.Weapons.Count);
                // The drawn item's name label must match the localized name of some held hero
                // ("Hero.<Id>.Name") or weapon ("Weapon.<Id>.Name").
                string drawn = Launch.Label("GotchaPopupPanel/ItemName");
                var names = Inventory.Actors.Select(a => TextManager.Instance["Hero." + a.Id + ".Name"])
                    .Concat(Inventory.Weapons.Select(w => TextManager.Instance["Weapon." + w.Id + ".Name"]));
                Assert.Contains(drawn, names);

                launch.Host.Press("GotchaPopupPanel/CloseButton");
                launch.Host.Frames(5);
                Assert.False(launch.PopupOpen("GotchaPopupPanel"));

                // Relaunching and logging in as a guest again reloads saved data: the extra item
                // and the spent stone must both survive.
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
                OfflineManager.Instance.Crystal = 10;
                OpenBoardPage(launch);
                // The crystal refresh price comes from GotchaStorage. The 300 frames let the
                // countdown move off "59:59", so its reset can be seen.
                int price = ModelManager.Instance.GotchaStorage.GotchaRefreshPrice;
                Assert.Equal(price.ToString(), Launch.Label("GotchaPanel/Refresh2Button/Price"));
                launch.Host.Frames(300);
                Assert.NotEqual("59:59", Launch.Label("GotchaPanel/RefreshTime"));

                Random.InitState(5);
                launch.Host.Press("GotchaPanel/Refresh2Button");
                Confirm(launch);
                launch.Host.Frames(30);

                // Worked numbers: 10 crystals minus the refresh price. The countdown shows "59:59"
                // again, and the timer value is between 3590 and 3600.
                Assert.Equal(10 - price, OfflineManager.Instance.Crystal);
                Assert.Equal("59:59", Launch.Label("GotchaPanel/RefreshTime"));
                Assert.InRange(ModelManager.Instance.GotchaStorage.GotchaRefreshTimer, 3590, 3600);
                // The gold board is rebuilt with four entries, each of them drawable.
                Assert.Equal(4, ModelManager.Instance.GotchaStorage.GoldGotchaModelList.Count);
                Assert.All(ModelManager.Instance.GotchaStorage.GoldGotchaModelList, m => Assert.True(m.DrawAble));
            }
        }

        [Fact]
        public void ACashRefreshRenewsTheBoardsOnlyWhenTheBillingPays()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OpenBoardPage(launch);
                // For this guest the crystal refresh button is expected inactive, so the cash
                // RefreshButton is used.
                Assert.False(launch.Active("GotchaPanel/Refresh2Button"));
                launch.Host.Frames(300);

                // The first cash refresh is confirmed without PayNextPurchase: a second alert
                // appears and the countdown is not reset. CloseEntityAllPopups then closes every
                // popup before the next try.
                launch.Host.Press("GotchaPanel/RefreshButton");
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.NotEqual("59:59", Launch.Label("GotchaPanel/RefreshTime"));
                GUIController.Instance.CloseEntityAllPopups();
                launch.Host.Frames(5);

                launch.Host.Press("GotchaPanel/RefreshButton");
                // Set between the press and Confirm, so this purchase is paid: the countdown
                // resets and crystals stay 0.
                UnionBillingManager.PayNextPurchase = true;
                Confirm(launch);
                launch.Host.Frames(30);
                Assert.Equal("59:59", Launch.Label("GotchaPanel/RefreshTime"));
                Assert.Equal(0, OfflineManager.Instance.Crystal);
            }
        }

        [Fact]
        public void TheFirstVisitsShopTutorialRefreshesTheBoardsAndDrawsFromTheGoldBoardForFreeAndEnds()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // Tutorial_Gotcha at 0 makes the board visit start the SHOP tutorial phase.
                ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha = 0;
                launch.Host.Press("BottomBar/Hidable/GotchaButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == BoardPage, 300), launch.Host.Show());
                launch.Host.Frames(10);
                Assert.Equal(TutorialManager.PhaseType.SHOP, TutorialManager.Instance.currenPhaseType);
                // During the tutorial, the crystal refresh price label shows the localized
                // "Ingame.Revivaltutorial" text in place of a price.
                Assert.Equal(TextManager.Instance["Ingame.Revivaltutorial"], Launch.Label("GotchaPanel/Refresh2Button/Price"));

                launch.Host.Press("GotchaPanel/Refresh2Button");
                Confirm(launch);
                launch.Host.Frames(30);
                // The tutorial refresh costs nothing: crystals stay 0 while the countdown resets,
                // and the arrow tooltip points to the gold board.
                Assert.Equal(0, OfflineManager.Instance.Crystal);
                Assert.Equal("59:59", Launch.Label("GotchaPanel/RefreshTime"));
                Assert.Equal("Summon from the gold board: this one is free.", Launch.Label("ArrowTooltip/Label"));

                int items = Inventory.Actors.Count + Inventory.Weapons.Count;
                // The gold draw succeeds with no gold stones held. It adds one item, leaves the
                // gold stone count at 0 and ends the tutorial phase (NONE).
                launch.Host.Press("GotchaPanel/Draws/HighGotchaButton");
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaPopupPanel"), 600), launch.Host.Show());
                Assert.Equal(items + 1, Inventory.Actors.Count + Inventory.Weapons.Count);
                Assert.Equal(0, FxRPlayerPrefs.GetInt("SummonStone_Gold"));
                Assert.Equal(TutorialManager.PhaseType.NONE, TutorialManager.Instance.currenPhaseType);
            }
        }

        [Fact]
        public void ACountDrawFromTheSummonGuideRevealsEveryPortraitAndTakesTheRubies()
        {
            using (var launch = new Launch())
            {
                // 5000 rubies cover BuyButton2's 4500 price, and that draw is expected to give
                // five heroes.
                launch.LoginAsGuest(returning: true, ruby: 5000);
                OpenShopPageFromTheGuide(launch);
                int ruby = OfflineManager.Instance.Ruby;
                int actors = Inventory.Actors.Count;
                // The page shows the hero count as "held/MaxActor", and it is checked again after
                // the draw with five more.
                Assert.Equal(actors + "/" + Inventory.MaxActor, Launch.Label("GotchaNewPanel/Inventory/Characters"));

                launch.Host.Press("GotchaNewPanel/Low/CharacterButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaBuyPopupPanel"), 30), launch.Host.Show());
                Assert.Equal("4500", Launch.Label("GotchaBuyPopupPanel/Rows/BuyButton2/Price"));
                Random.InitState(3);
                launch.Host.Press("GotchaBuyPopupPanel/Rows/BuyButton2");
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaResultPopupPanel"), 60), launch.Host.Show());
                // The buy popup closes once the result opens. SummonCount stays empty until the
                // result is filled in, so that label is the wait condition.
                Assert.False(launch.PopupOpen("GotchaBuyPopupPanel"));
                Assert.True(launch.Host.FramesUntil(() => Launch.Label("GotchaResultPopupPanel/SummonCount") != "", 300), launch.Host.Show());

                Assert.Equal(ruby - 4500, OfflineManager.Instance.Ruby);
                Assert.Equal(actors + 5, Inventory.Actors.Count);
                Assert.Equal(string.Format(TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonResult"], 5), Launch.Label("GotchaResultPopupPanel/SummonCount"));
                // Five portraits, Portrait0 to Portrait4, are active and Portrait5 is not; the
                // selection ring starts on Portrait0.
                Assert.True(launch.Active("GotchaResultPopupPanel/List/Portrait4"));
                Assert.False(launch.Active("GotchaResultPopupPanel/List/Portrait5"));
                Assert.True(launch.Active("GotchaResultPopupPanel/List/Portrait0/SelectedRing"));
                Assert.Equal((actors + 5) + "/" + Inventory.MaxActor, Launch.Label("GotchaNewPanel/Inventory/Characters"));

                // A portrait focuses its hero: the ring moves and the info shows that hero.
                var drawn = Telreto.FxR.Api.ApiManager.Instance.Cache["UpdateGotchaList"] as System.Collections.ArrayList;
                var third = Inventory.GetActorByKey((drawn[3] as System.Collections.Hashtable)["InventoryIdx"].ToString());
                launch.Host.Press("GotchaResultPopupPanel/List/Portrait3");
                launch.Host.Frames(5);
                Assert.True(launch.Active("GotchaResultPopupPanel/List/Portrait3/SelectedRing"));
                Assert.False(launch.Active("GotchaResultPopupPanel/List/Portrait0/SelectedRing"));
                Assert.Equal(TextManager.Instance["Hero." + third.Id + ".Name"], Launch.Label("GotchaResultPopupPanel/InfoActor/Name"));
                // The rank label is compared with the hero's Rank value directly.
                Assert.Equal(third.Rank, Launch.Label("GotchaResultPopupPanel/Ribbon/RankName"));

                launch.Host.Press("GotchaResultPopupPanel/CloseButton");
                launch.Host.Frames(5);
                // Closing the result leaves no popup open. The mileage label must equal the
                // localized MileageGotcha format filled with 5 and 100.
                Assert.Equal(0, GUIController.Instance.PopupAmount);
                Assert.Equal(string.Format(TextManager.Instance["Gotcha.StableLabels.Gotcha.MileageGotcha"], 5, 100), Launch.Label("GotchaNewPanel/Mileage/Label"));

                // The team page lists the summoned heroes.
                launch.Host.Press("BottomBar/Hidable/TeamSettingButton");
                launch.WaitForPage("Page/Inventory/InventoryPanel");
                // The check passes if any active inventory row's ActorModel is that same hero
                // object.
                Assert.Contains(Object.FindObjectsOfType<InventoryItemController>(), r => r.gameObject.activeInHierarchy && r.ActorModel == third);
            }
        }

        [Fact]
        public void DrawsThatCannotBePaidLeadToTheirShops()
        {
            using (var launch = new Launch())
            {
                // No silver stone is given here, and the 500 rubies set at login are what the
                // second half relies on.
                launch.LoginAsGuest(returning: true, ruby: 500);
                OpenBoardPage(launch);
                int items = Inventory.Actors.Count + Inventory.Weapons.Count;

                // No silver stone: the summon-stone shop opens.
                launch.Host.Press("GotchaPanel/Draws/MidGotchaButton");
                Confirm(launch);
                // The not-enough alert's OK opens the stone shop, and the touch blocker is not
                // left open behind it.
                Assert.Equal(TextManager.Instance["Error.NotEnoughErrorPopupSummonStone.Title"], Launch.Label("AlertPopupPanel/Title"));
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("SmShopPopupPanel"), 60), launch.Host.Show());
                Assert.False(launch.PopupOpen("TouchBlocker"));
                GUIController.Instance.CloseEntityAllPopups();
                launch.Host.Frames(5);

                // 500 rubies for a 1000-ruby summon: the ruby shop opens.
                OpenShopPageFromTheGuide(launch);
                int ruby = OfflineManager.Instance.Ruby;
                launch.Host.Press("GotchaNewPanel/Low/WeaponButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaBuyPopupPanel"), 30), launch.Host.Show());
                launch.Host.Press("GotchaBuyPopupPanel/Rows/BuyButton1");
                Confirm(launch);
                Assert.Equal(TextManager.Instance["Error.NotEnoughErrorPopupRuby.Title"], Launch.Label("AlertPopupPanel/Title"));
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ShopPopupPanel"), 120), launch.Host.Show());
                // The refused summon opens no result, takes no rubies and adds no item. Since
                // items was counted before the guide run, that run must leave the item count
                // unchanged as well.
                Assert.False(launch.PopupOpen("GotchaResultPopupPanel"));
                Assert.Equal(items, Inventory.Actors.Count + Inventory.Weapons.Count);
                Assert.Equal(ruby, OfflineManager.Instance.Ruby);
            }
        }

        [Fact]
        public void ACountDrawIntoAFullInventoryOffersMoreSlots()
        {
            using (var launch = new Launch())
            {
                // 18000 rubies and seed 7, then BuyButton3 is pressed twice. The first draw's
                // result is awaited and closed, and the second press goes straight to the alert
                // checked after the loop.
                launch.LoginAsGuest(returning: true, ruby: 18000);
                OpenShopPageFromTheGuide(launch);
                int ruby = OfflineManager.Instance.Ruby;
                Random.InitState(7);
                for (int draw = 0; draw < 2; draw++)
                {
                    launch.Host.Press("GotchaNewPanel/Low/CharacterButton");
                    Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaBuyPopupPanel"), 30), launch.Host.Show());
                    launch.Host.Press("GotchaBuyPopupPanel/Rows/BuyButton3");
                    Confirm(launch);
                    if (draw == 0)
                    {
                        Assert.True(launch.Host.FramesUntil(() => Launch.Label("GotchaResultPopupPanel/SummonCount") != "", 300), launch.Host.Show());
                        launch.Host.Press("GotchaResultPopupPanel/CloseButton");
                        launch.Host.Frames(5);
                    }
                }
                // After both presses, 13 heroes are held, the alert is titled Inventory Full, and
                // the rubies are 9000 below the count taken before the loop.
                Assert.Equal(13, Inventory.Actors.Count);
                Assert.Equal(TextManager.Instance["Error.InventoryFullErrorPopup.Title"], Launch.Label("AlertPopupPanel/Title"));
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 120), launch.Host.Show());
                Assert.Equal(ruby - 9000, OfflineManager.Instance.Ruby);
            }
        }

        [Fact]
        public void TheItemPopupShowsABoardItemAndSellsOrRedrawsADrawnOne()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // Three Ruby stones are given, and after the two Low draws and the redraw below
                // the stone count is expected to be 0.
                FxRPlayerPrefs.SetInt("SummonStone_Ruby", 3);
                OpenBoardPage(launch);

                // A board platform: the INFO popup of what it holds.
                launch.Host.Press("GotchaPanel/Boards/SilverBoard/GotchaPlatform(Clone)");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaPopupPanel"), 30), launch.Host.Show());
                Assert.Equal(TextManager.Instance["Gotcha.GotchaTitle.Info"], Launch.Label("GotchaPopupPanel/Title"));
                Assert.Equal("A", Launch.Label("GotchaPopupPanel/Ribbon/RankName"));
                Assert.False(launch.Active("GotchaPopupPanel/ResultButtons"));
                launch.Host.Press("GotchaPopupPanel/OKButton");
                launch.Host.Frames(5);
                Assert.False(launch.PopupOpen("GotchaPopupPanel"));

                // A drawn item sold from its result: the rubies it fetches, the inventory without it.
                Random.InitState(2);
                int items = Inventory.Actors.Count + Inventory.Weapons.Count;
                launch.Host.Press("GotchaPanel/Draws/LowGotchaButton");
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaPopupPanel"), 600), launch.Host.Show());
                launch.Host.Frames(5);
                Assert.Equal(items + 1, Inventory.Actors.Count + Inventory.Weapons.Count);
                launch.Host.Press("GotchaPopupPanel/ResultButtons/SellButton");
                Confirm(launch);
                launch.Host.Frames(10);
                Assert.False(launch.PopupOpen("GotchaPopupPanel"));
                Assert.Equal(items, Inventory.Actors.Count + Inventory.Weapons.Count);
                Assert.True(OfflineManager.Instance.Ruby > 0);

                // Again: the same draw once more; Home goes to the main page.
                launch.Host.Press("GotchaPanel/Draws/LowGotchaButton");
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaPopupPanel"), 600), launch.Host.Show());
                launch.Host.Frames(5);
                // ReGotcha asks first, with the SummonStoneAlert text filled with the ruby stone's
                // name; confirming draws again.
                launch.Host.Press("GotchaPopupPanel/ResultButtons/ReGotchaButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 30), launch.Host.Show());
                Assert.Equal(string.Format(TextManager.Instance["Gotcha.SummonStoneAlert.Contents"], TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Ruby"]), Launch.Label("AlertPopupPanel/Message"));
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaPopupPanel"), 600), launch.Host.Show());
                launch.Host.Frames(5);
                Assert.Equal(0, FxRPlayerPrefs.GetInt("SummonStone_Ruby"));
                // The result popup's MainButton leaves the summon page for the main page.
                launch.Host.Press("GotchaPopupPanel/ResultButtons/MainButton");
                launch.WaitForPage("Page/Main/MainPanel");
            }
        }

        [Fact]
        public void FullMileageOpensTheMileageSummonWhichGivesAnSRankHero()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true, ruby: 1000);
                OpenShopPageFromTheGuide(launch);

                // Short of the maximum, the mileage summon is refused.
                launch.Host.Press("GotchaNewPanel/MileageGotchaButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("SpecialGotchaPopupPanel"), 30), launch.Host.Show());
                launch.Host.Press("SpecialGotchaPopupPanel/WinGotchaButton");
                Confirm(launch);
                Assert.Equal(TextManager.Instance["Error.NotEnougMileagePopup.Title"], Launch.Label("AlertPopupPanel/Title"));
                Confirm(launch);
                GUIController.Instance.CloseEntityAllPopups();
                launch.Host.Frames(5);

                // The summon that fills the mileage: closing its result opens the mileage summon.
                FxRPlayerPrefs.SetInt("GotchaMileage", 99);
                launch.Host.Press("GotchaNewPanel/Low/CharacterButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaBuyPopupPanel"), 30), launch.Host.Show());
                launch.Host.Press("GotchaBuyPopupPanel/Rows/BuyButton1");
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => Launch.Label("GotchaResultPopupPanel/SummonCount") != "", 300), launch.Host.Show());
                Assert.True(launch.Active("GotchaNewPanel/MileageGotchaButton/Badge"));
                Assert.Equal("1", Launch.Label("GotchaNewPanel/MileageGotchaButton/Badge/Label"));
                launch.Host.Press("GotchaResultPopupPanel/CloseButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("SpecialGotchaPopupPanel"), 30), launch.Host.Show());
                int actors = Inventory.Actors.Count;
                launch.Host.Press("SpecialGotchaPopupPanel/WinGotchaButton");
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => Launch.Label("GotchaResultPopupPanel/SummonCount") != "", 300), launch.Host.Show());
                Assert.False(launch.PopupOpen("SpecialGotchaPopupPanel"));
                // The mileage summon adds one hero of rank "S", closes the special popup and
                // resets GotchaMileage to 0.
                Assert.Equal(actors + 1, Inventory.Actors.Count);
                Assert.Equal("S", Launch.Label("GotchaResultPopupPanel/Ribbon/RankName"));
                Assert.Equal(0, ModelManager.Instance.GotchaStorage.GotchaMileage);
            }
        }

        [Fact]
        public void TheFirstShopVisitsTutorialGivesOneFreeSummon()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // With Tutorial_Gotcha at 0, the shop page is entered in the SHOP tutorial phase.
                ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha = 0;
                OpenShopPageFromTheGuide(launch);
                Assert.Equal(TutorialManager.PhaseType.SHOP, TutorialManager.Instance.currenPhaseType);
                int ruby = OfflineManager.Instance.Ruby;
                int actors = Inventory.Actors.Count;

                launch.Host.Press("GotchaNewPanel/High/CharacterButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaBuyPopupPanel"), 30), launch.Host.Show());
                // Twenty frames pass before BuyButton1 is pressed, and the alert that follows
                // carries the SummonStoneAlert2 text.
                launch.Host.Frames(20);
                launch.Host.Press("GotchaBuyPopupPanel/Rows/BuyButton1");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 30), launch.Host.Show());
                Assert.Equal(TextManager.Instance["Gotcha.SummonStoneAlert2.Contents"], Launch.Label("AlertPopupPanel/Message"));
                Confirm(launch);
                Assert.True(launch.Host.FramesUntil(() => Launch.Label("GotchaResultPopupPanel/SummonCount") != "", 300), launch.Host.Show());

                // The tutorial summon adds one hero, charges neither rubies nor crystals, and
                // marks Tutorial_Gotcha as 1.
                Assert.Equal(actors + 1, Inventory.Actors.Count);
                Assert.Equal(ruby, OfflineManager.Instance.Ruby);
                Assert.Equal(0, OfflineManager.Instance.Crystal);
                Assert.Equal(1, ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha);
            }
        }

        [Fact]
        public void ThePagesOtherButtonsOpenTheStoneShopInventorySlotsAndCoupon()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // showCoupon is set true before the board opens, ahead of the coupon button press
                // below.
                ModelManager.Instance.SettingStorage.showCoupon = true;
                OpenBoardPage(launch);
                // Each button is paired with the popup it must open within 60 frames. The failure
                // message names the button before the host dump, and all popups are closed before
                // the next pair.
                foreach (var (button, popup) in new[] {
                    ("GotchaPanel/StoneBuyButton", "SmShopPopupPanel"),
                    ("GotchaPanel/Stones/LowStoneBuyButton", "SmShopPopupPanel"),
                    ("GotchaPanel/Inventory/CharactersButton", "InvenAddPopupPanel"),
                    ("GotchaPanel/CouponButton", "CouponPopupPanel") })
                {
                    launch.Host.Press(button);
                    Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen(popup), 60), button + "\n" + launch.Host.Show());
                    GUIController.Instance.CloseEntityAllPopups();
                    launch.Host.Frames(5);
                }
            }
        }
    }
}
