/*
 * Drives the in-game shops through a simulated host. Each test logs in a returning guest, presses
 * or messages UI objects by path, and waits a bounded number of frames for a popup. It then checks
 * alert texts, the wallet in OfflineManager and the labels that show it. Most purchases follow one
 * pattern: a slot press opens an OK/Cancel alert, OK is pressed, and a second alert reports the
 * outcome. The tests expect real-money buys through UnionBillingManager to fail unless
 * PayNextPurchase is set before the confirm. Some cases are reached by writing counters straight
 * into player prefs or model storage before pressing.
 */
using System.Collections;
using AndroidPlugins;
using Start;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test builds its own Launch in a using block, so the host is disposed when the test
    /// ends, whether or not it passed.
    /// </summary>
    public class ShopTests
    {
        /// <summary>A returning guest on the main page holding the given crystals.</summary>
        static Launch WithCrystals(int crystal, int ruby = 0)
        {
            var launch = new Launch();
            launch.LoginAsGuest(returning: true, ruby: ruby);
            // The count is written both to the offline wallet and to the cached API answer under
            // "Crystal", so screens reading either source see the same value.
            OfflineManager.Instance.Crystal = crystal;
            ApiManager.Instance.Cache.Apply(new Hashtable { { "Crystal", crystal } });
            // Frames run after the writes so the page can redraw from the new values before the
            // test reads labels or presses anything.
            launch.Host.Frames(5);
            return launch;
        }

        /// <summary>The top bar's ruby or crystal button and the shop it opens.</summary>
        static void OpenShop(Launch launch, string button)
        {
            launch.Host.Press("TopBar/" + button);
            // FramesUntil reports whether the condition held within 120 frames. Host.Show()
            // supplies the assertion message shown when it did not.
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ShopPopupPanel"), 120), launch.Host.Show());
            launch.Host.Frames(10);
        }

        /// <summary>Presses a slot and waits for the confirmation it asks.</summary>
        static void PressAndWaitForAlert(Launch launch, string path)
        {
            // The slot's OnSlotPressed handler is reached by message rather than by a press, with
            // no argument.
            launch.Host.Send(path, "OnSlotPressed", null);
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
        }

        /// <summary>The answer to the open OK/Cancel alert, then frames until an alert shows again.</summary>
        static void ConfirmAndWaitForAlert(Launch launch)
        {
            launch.Host.Press("AlertPopupPanel/Double/OkButton");
            // Both conditions are required: the alert popup counted as open, and its Title label
            // found. Alert returns null while no Title object exists.
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel") && Alert("Title") != null, 300), launch.Host.Show());
            launch.Host.Frames(5);
        }

        /// <summary>
        /// The ?. turns a path that is not found into a null result instead of an exception.
        /// </summary>
        static string Alert(string label) => GameHost.Find("AlertPopupPanel/" + label)?.GetComponent<UILabel2>().text;

        /// <summary>
        /// A run from the main page to its game over and back; the fifth run's return queues the package offer
        /// (Popup/PackageShopPopup/PackageShopPopupPanel) on the main page. The main page's own tutorials are
        /// taken as played, as the offer waits for them.
        /// </summary>
        static void FifthRunBackToTheMainPage(Launch launch)
        {
            var record = ModelManager.Instance.SettingStorage.UserRecord;
            // All five main-page tutorial flags at 1, plus the NONE phase below, give the played
            // state the package offer is waiting for.
            record.Tutorial_Main1 = record.Tutorial_Main2 = record.Tutorial_Main_Gotcha = record.Tutorial_Main_Quest = record.Tutorial_Main_Buildup = 1;
            TutorialManager.Instance.currenPhaseType = TutorialManager.PhaseType.NONE;
            // The counter starts at 4, so the run played below is the fifth return.
            FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", 4);
            launch.OpenReadyPopup();
            launch.StartRun();
            launch.RunToTheResultPage();
            launch.Host.Press("ResultStatPanel/Buttons/CloseButton");
            // The main page's entry queue shows its notice and reward popups before the offer.
            for (int i = 0; i < 10 && !launch.PopupOpen("PackageShopPopupPanel"); i++)
            {
                // Each round gives the entry queue 30 frames, then dismisses whichever notice or
                // single-OK alert is on top. After ten rounds without the offer, the assertion
                // below fails with the host dump.
                launch.Host.Frames(30);
                if (launch.PopupOpen("NoticePopupPanel")) launch.Host.Press("NoticePopupPanel/CloseButton");
                else if (launch.PopupOpen("AlertPopupPanel")) launch.Host.Press("AlertPopupPanel/Single/OkButton");
            }
            Assert.True(launch.PopupOpen("PackageShopPopupPanel"), launch.Host.Show());
            launch.Host.Frames(10);
        }

        /// <summary>The summon board page's weapon slots button, one of the inventory expansion's openers.</summary>
        static void AddWeaponSlots(Launch launch)
        {
            // The page is opened only when the summon board is not already loaded, so a second
            // call from that page goes straight to the weapons button.
            if (GameHost.Find("GotchaPanel") == null)
            {
                launch.Host.Press("BottomBar/Hidable/GotchaButton");
                launch.WaitForPage("Page/Gotcha/GotchaPanel");
            }
            launch.Host.Press("GotchaPanel/Inventory/WeaponsButton");
        }

        /// <summary>
        /// The tests tell the shop's tabs apart by this label: slot 1 reads "10" on the ruby tab
        /// and "6.00" on the crystal tab.
        /// </summary>
        static string SlotPrice(int slot) => Launch.Label("ShopPopupPanel/Slots/Slot" + slot + "/Price");

        [Fact]
        public void TheTopBarsRubyAndCrystalButtonsOpenTheShopOnTheRubyAndTheCrystalTab()
        {
            using (var launch = WithCrystals(0))
            {
                OpenShop(launch, "RubyButton");
                Assert.Equal("10", SlotPrice(1));
                // The Amount label starts with a line break before the number, so the expected
                // strings include "\n".
                Assert.Equal("\n1000", Launch.Label("ShopPopupPanel/Slots/Slot1/Amount"));
                launch.Host.Press("ShopPopupPanel/CloseButton");
                // The shop must be fully closed before the crystal button is pressed. Otherwise
                // the next OpenShop's wait would succeed at once on the still-open ruby tab.
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("ShopPopupPanel"), 60));
                launch.Host.Frames(5);

                OpenShop(launch, "CrystalButton");
                Assert.Equal("6.00", SlotPrice(1));
                Assert.Equal("\n10", Launch.Label("ShopPopupPanel/Slots/Slot1/Amount"));
            }
        }

        [Fact]
        public void RubiesBoughtWithCrystalsTakeTheCrystalsAndGiveTheRubiesOnTheWalletAndTheTopBar()
        {
            // Worked numbers: 25 crystals pay 20 for slot 2's 2200 rubies, leaving 5. The 7 rubies
            // given at login plus 2200 make 2207. Both values are expected in the wallet, in the
            // shop's wallet labels and in the top bar.
            using (var launch = WithCrystals(25, ruby: 7))
            {
                OpenShop(launch, "RubyButton");

                PressAndWaitForAlert(launch, "ShopPopupPanel/Slots/Slot2");
                Assert.Equal("Pay 20 Crystals for 2200 Rubies?", Alert("Message"));
                ConfirmAndWaitForAlert(launch);

                Assert.Equal("Your rubies have been added.", Alert("Message"));
                Assert.Equal(5, OfflineManager.Instance.Crystal);
                Assert.Equal(2207, OfflineManager.Instance.Ruby);
                Assert.Equal("2207", Launch.Label("ShopPopupPanel/Wallet/Ruby"));
                Assert.Equal("5", Launch.Label("ShopPopupPanel/Wallet/Crystal"));
                Assert.Equal("2207", Launch.Label("TopBar/RubyButton/Label"));
                Assert.Equal("5", Launch.Label("TopBar/CrystalButton/Label"));
            }
        }

        [Fact]
        public void TooFewCrystalsForRubiesLeadThroughTheNotEnoughPopupToTheCrystalTab()
        {
            // 15 crystals fall short of the 20 that slot 2 costs, so the confirm ends at the
            // not-enough alert and the wallet keeps 15.
            using (var launch = WithCrystals(15))
            {
                OpenShop(launch, "RubyButton");
                PressAndWaitForAlert(launch, "ShopPopupPanel/Slots/Slot2");
                ConfirmAndWaitForAlert(launch);

                Assert.Equal("Not Enough Crystals", Alert("Title"));
                Assert.Equal(15, OfflineManager.Instance.Crystal);
                // That alert's OK leads to the shop's crystal tab, recognised by slot 1's "6.00"
                // price.
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                launch.Host.Frames(30);

                Assert.Equal("6.00", SlotPrice(1));
            }
        }

        [Fact]
        public void ARealMoneyCrystalBuyIsAnsweredUnpaidShowsTheStoresFailureAndCreditsNothing()
        {
            // PayNextPurchase is not set, so the billing answers unpaid: the failure alert shows,
            // and both the wallet and the top bar stay at 3 crystals.
            using (var launch = WithCrystals(3))
            {
                OpenShop(launch, "CrystalButton");
                PressAndWaitForAlert(launch, "ShopPopupPanel/Slots/Slot2");
                Assert.Equal("Pay 12.00 Cash for 22 Crystals?", Alert("Message"));
                ConfirmAndWaitForAlert(launch);

                Assert.Equal("The store could not complete the purchase.", Alert("Message"));
                launch.Host.Frames(30);
                Assert.Equal(3, OfflineManager.Instance.Crystal);
                Assert.Equal("3", Launch.Label("TopBar/CrystalButton/Label"));
            }
        }

        [Fact]
        public void ACrystalBuyThatTheBillingPaysCreditsTheCrystals()
        {
            using (var launch = WithCrystals(3))
            {
                OpenShop(launch, "CrystalButton");
                PressAndWaitForAlert(launch, "ShopPopupPanel/Slots/Slot2");
                // It is set after the confirmation alert opens and before its OK, so the purchase
                // confirmed next is paid: 3 crystals plus slot 2's 22 make 25.
                UnionBillingManager.PayNextPurchase = true;
                ConfirmAndWaitForAlert(launch);

                Assert.Equal("Your crystals have been added.", Alert("Message"));
                Assert.Equal(25, OfflineManager.Instance.Crystal);
                Assert.Equal("25", Launch.Label("TopBar/CrystalButton/Label"));
            }
        }
        [Fact]
        public void ThePackageOfferAfterTheFifthRunSellsItsPackageForCrystalIntoTheSaveAndTheInventory()
        {
            using (var launch = WithCrystals(25))
            {
                FifthRunBackToTheMainPage(launch);
                // Balances and hero count are taken after the run, so the checks below measure
                // only the package purchase.
                int crystal = OfflineManager.Instance.Crystal, ruby = OfflineManager.Instance.Ruby;
                int heroes = ModelManager.Instance.InventoryStorage.Actors.Count;

                // The view hides the crystal button; its handler is the controller's.
                Assert.False(launch.Active("PackageShopPopupPanel/BuyButtonCrystal"));
                // The handler is called by message with no argument; the confirm pattern of slot
                // buys follows.
                launch.Host.Send("PackageShopPopupPanel", "OnBuyButton_crystal", null);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("Buy this package for 20 crystals?", Alert("Message"));
                ConfirmAndWaitForAlert(launch);

                Assert.Equal("The package items have been added.", Alert("Message"));
                // Worked numbers: the package costs 20 crystals and holds 30 crystals, 5000 rubies
                // and one hero. The expected crystal balance is therefore crystal - 20 + 30.
                Assert.Equal(crystal - 20 + 30, OfflineManager.Instance.Crystal);
                Assert.Equal(ruby + 5000, OfflineManager.Instance.Ruby);
                Assert.Equal(heroes + 1, ModelManager.Instance.InventoryStorage.Actors.Count);
                // After the buy, IsAllSoldOut reports true, and closing the result alert must
                // leave no popup open (PopupAmount 0).
                Assert.True(ModelManager.Instance.PackageStorage.IsAllSoldOut());
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                Assert.True(launch.Host.FramesUntil(() => GUIController.Instance.PopupAmount == 0, 60), launch.Host.Show());
            }
        }

        [Fact]
        public void ThePackageTabSellsThePackageForCashAndTheUnpaidBillingLeavesItUnsoldAndCreditsNothing()
        {
            using (var launch = WithCrystals(0))
            {
                // The main page's package button opens the shop on its package slots, where
                // Package1 is priced "6.00".
                launch.Host.Press("MainPanel/PackageShopButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ShopPopupPanel"), 120), launch.Host.Show());
                launch.Host.Frames(10);
                Assert.Equal("6.00", Launch.Label("ShopPopupPanel/PackageSlots/Items/Package1/Price"));

                PressAndWaitForAlert(launch, "ShopPopupPanel/PackageSlots/Items/Package1");
                Assert.Equal("Buy this package for 6.00?", Alert("Message"));
                ConfirmAndWaitForAlert(launch);

                // PayNextPurchase is not set, so the cash buy fails: crystals stay at 0 and the
                // package is not sold out.
                Assert.Equal("The store could not complete the purchase.", Alert("Message"));
                Assert.Equal(0, OfflineManager.Instance.Crystal);
                Assert.False(ModelManager.Instance.PackageStorage.IsAllSoldOut());
            }
        }
        [Fact]
        public void APackageWithTooFewCrystalsLeadsToTheCrystalTabAndOneWhoseHeroFindsNoRoomToTheInventoryExpansion()
        {
            // 10 crystals are short of the package's 20, so the first attempt ends at the
            // not-enough alert. Its OK opens the shop's crystal tab.
            using (var launch = WithCrystals(10))
            {
                FifthRunBackToTheMainPage(launch);

                launch.Host.Send("PackageShopPopupPanel", "OnBuyButton_crystal", null);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                ConfirmAndWaitForAlert(launch);
                Assert.Equal("Not Enough Crystals", Alert("Title"));
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ShopPopupPanel"), 120), launch.Host.Show());
                launch.Host.Frames(10);
                Assert.Equal("6.00", SlotPrice(1));
                launch.Host.Press("ShopPopupPanel/CloseButton");
                launch.Host.Frames(10);

                // The stored hero slot count is set to the number of heroes held and then applied,
                // leaving no free hero slot. The 25 crystals then cover the price, so room for the
                // hero is the only thing missing.
                FxRPlayerPrefs.SetInt("CharacterInvenCount", ModelManager.Instance.InventoryStorage.Actors.Count);
                OfflineManager.Instance.ApplyInventoryCount();
                OfflineManager.Instance.Crystal = 25;
                launch.Host.Send("PackageShopPopupPanel", "OnBuyButton_crystal", null);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                ConfirmAndWaitForAlert(launch);
                Assert.Equal("Inventory Full", Alert("Title"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");

                // The Inventory Full alert's OK opens the hero slot expansion priced " x 5".
                // Nothing was charged, so crystals are still 25, and the package stays unsold.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 120), launch.Host.Show());
                Assert.Equal("More hero slots", Launch.Label("InvenAddPopupPanel/Title"));
                Assert.Equal(" x 5", Launch.Label("InvenAddPopupPanel/Cost"));
                Assert.Equal(25, OfflineManager.Instance.Crystal);
                Assert.False(ModelManager.Instance.PackageStorage.IsAllSoldOut());
            }
        }

        [Fact]
        public void AnInventoryExpansionPaidInCrystalRaisesTheMaximumAndAtTheLimitIsRefused()
        {
            using (var launch = WithCrystals(7))
            {
                // Worked numbers: 7 crystals pay the 5-crystal expansion, leaving 2, and MaxWeapon
                // rises by 5 from the value read here.
                int max = ModelManager.Instance.InventoryStorage.MaxWeapon;
                AddWeaponSlots(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 120), launch.Host.Show());
                Assert.Equal("Add 5 weapon slots?", Launch.Label("InvenAddPopupPanel/Message"));
                Assert.Equal(" x 5", Launch.Label("InvenAddPopupPanel/Cost"));
                launch.Host.Press("InvenAddPopupPanel/OkButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 120), launch.Host.Show());
                launch.Host.Frames(5);

                Assert.Equal("Your weapon inventory has 5 more slots.", Alert("Message"));
                Assert.Equal(max + 5, ModelManager.Instance.InventoryStorage.MaxWeapon);
                Assert.Equal(2, OfflineManager.Instance.Crystal);
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Frames(10);

                // With the stored weapon slot count set to 200, the same button gives the refusal
                // alert, and the expansion popup stays closed.
                FxRPlayerPrefs.SetInt("WeaponInvenCount", 200);
                AddWeaponSlots(launch);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("Your weapon inventory cannot grow any more.", Alert("Message"));
                Assert.False(launch.PopupOpen("InvenAddPopupPanel"));
            }
        }

        [Fact]
        public void TheSummonStoneShopFromTheNotEnoughStonesPopupSellsStonesForCrystal()
        {
            using (var launch = WithCrystals(20))
            {
                // The not-enough-payment alert for gold stones is raised directly rather than
                // through a draw.
                ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("SummonStone_Gold");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("You need more Gold Summon Stone. Go to the shop?", Alert("Message"));
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("SmShopPopupPanel"), 60), launch.Host.Show());
                launch.Host.Frames(10);
                // The shop opens on a tab whose slot 1 costs "10"; MidTab switches to the silver
                // stones.
                Assert.Equal("10", Launch.Label("SmShopPopupPanel/Slots/Slot1/Price"));

                launch.Host.Press("SmShopPopupPanel/Tabs/MidTab");
                launch.Host.Frames(10);
                Assert.Equal("15", Launch.Label("SmShopPopupPanel/Slots/Slot2/Price"));
                PressAndWaitForAlert(launch, "SmShopPopupPanel/Slots/Slot2");
                Assert.Equal("Pay 15 Crystals for 3 Silver Summon Stone?", Alert("Message"));
                ConfirmAndWaitForAlert(launch);

                // Worked numbers: 20 crystals minus 15 leave 5, and the silver stone count in
                // player prefs becomes 3.
                Assert.Equal("You bought Silver Summon Stone.", Alert("Message"));
                Assert.Equal(5, OfflineManager.Instance.Crystal);
                Assert.Equal(3, FxRPlayerPrefs.GetInt("SummonStone_Silver"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Frames(10);
                // The stone shop stays open after the result alert, so another slot can be pressed
                // at once.
                Assert.True(launch.PopupOpen("SmShopPopupPanel"));

                // Slot 3 with only 5 crystals left ends at the not-enough alert, and the silver
                // stone count stays at 3.
                PressAndWaitForAlert(launch, "SmShopPopupPanel/Slots/Slot3");
                ConfirmAndWaitForAlert(launch);
                Assert.Equal("Not Enough Crystals", Alert("Title"));
                Assert.Equal(3, FxRPlayerPrefs.GetInt("SummonStone_Silver"));
            }
        }

        /// <summary>
        /// Opens the coupon popup by sending OnCouponPressed to the shop, types the code and
        /// submits. It returns once an alert is open and leaves that alert for the caller to read
        /// and dismiss.
        /// </summary>
        static void RedeemCoupon(Launch launch, string code)
        {
            launch.Host.Send("ShopPopupPanel", "OnCouponPressed", null);
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("CouponPopupPanel"), 60), launch.Host.Show());
            launch.Host.Type("CouponPopupPanel/Input", code);
            launch.Host.Press("CouponPopupPanel/SubmitButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 300), launch.Host.Show());
            launch.Host.Frames(5);
        }

        [Fact]
        public void ACouponCodeIsRedeemedOnceAndUnknownUsedOrBlankCodesAreRefused()
        {
            using (var launch = WithCrystals(0))
            {
                OpenShop(launch, "RubyButton");
                // The shop's coupon button is expected inactive here; RedeemCoupon reaches its
                // handler by message instead.
                Assert.False(launch.Active("ShopPopupPanel/CouponButton"));

                RedeemCoupon(launch, "crystal10");
                Assert.Equal("The coupon reward has been sent to your mailbox.", Alert("Message"));
                // A redeemed code closes the coupon popup. The reward goes to the mailbox, so
                // crystals stay at 0 through the end of the test.
                Assert.False(launch.PopupOpen("CouponPopupPanel"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                // The same code in upper case is answered as already used, so codes match
                // regardless of case. This refusal leaves the coupon popup open, hence the
                // explicit close after it.
                RedeemCoupon(launch, "CRYSTAL10");
                Assert.Equal("This coupon has already been used.", Alert("Message"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Frames(5);
                Assert.True(launch.PopupOpen("CouponPopupPanel"));
                launch.Host.Press("CouponPopupPanel/CloseButton");
                launch.Host.Frames(5);

                RedeemCoupon(launch, "NOSUCHCODE");
                Assert.Equal("This coupon is not valid.", Alert("Message"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Press("CouponPopupPanel/CloseButton");
                launch.Host.Frames(5);

                // An empty code gets the name-rule message rather than the invalid-coupon one.
                RedeemCoupon(launch, "");
                Assert.Equal("This name cannot be used.", Alert("Message"));
                Assert.Equal(0, OfflineManager.Instance.Crystal);
            }
        }
    }
}
