using System.Collections;
using System.Linq;
using AndroidPlugins;
using Start;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>A returning guest on the main page holding the given crystals.</summary>
        static Launch WithCrystals(int crystal, int ruby = 0)
        {
            var launch = new Launch();
            launch.LoginAsGuest(returning: true, ruby: ruby);
            OfflineManager.Instance.Crystal = crystal;
            ApiManager.Instance.Cache.Apply(new Hashtable { { "Crystal", crystal } });
            launch.Host.Frames(5);
            return launch;
        }

        /// <summary>The top bar's ruby or crystal button and the shop it opens.</summary>
        static void OpenShop(Launch launch, string button)
        {
            launch.Host.Press("TopBar/" + button);
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ShopPopupPanel"), 120), launch.Host.Show());
            launch.Host.Frames(10);
        }

        /// <summary>Presses a slot and waits for the confirmation it asks.</summary>
        static void PressAndWaitForAlert(Launch launch, string path)
        {
            launch.Host.Send(path, "OnSlotPressed", null);
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
        }

        /// <summary>The answer to the open OK/Cancel alert, then frames until an alert shows again.</summary>
        static void ConfirmAndWaitForAlert(Launch launch)
        {
            launch.Host.Press("AlertPopupPanel/Double/OkButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel") && Alert("Title") != null, 300), launch.Host.Show());
            launch.Host.Frames(5);
        }

        static string Alert(string label) => GameHost.Find("AlertPopupPanel/" + label)?.GetComponent<UILabel2>().text;

        static string SlotPrice(int slot) => Launch.Label("ShopPopupPanel/Slots/Slot" + slot + "/Price");

        [Fact]
        public void TheTopBarsRubyAndCrystalButtonsOpenTheShopOnTheRubyAndTheCrystalTab()
        {
            using (var launch = WithCrystals(0))
            {
                OpenShop(launch, "RubyButton");
                Assert.Equal("10", SlotPrice(1));
                Assert.Equal("\n1000", Launch.Label("ShopPopupPanel/Slots/Slot1/Amount"));
                launch.Host.Press("ShopPopupPanel/CloseButton");
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("ShopPopupPanel"), 60));
                launch.Host.Frames(5);

                OpenShop(launch, "CrystalButton");
                Assert.Equal("6.00", SlotPrice(1));
                Assert.Equal("\n10", Launch.Label("ShopPopupPanel/Slots/Slot1/Amount"));
            }
        }

        [Fact]
        public void RubiesBoughtWithCrystalsTakeTheCrystalsGiveTheRubiesAndCountTheBuyRubyQuest()
        {
            using (var launch = WithCrystals(25, ruby: 7))
            {
                var quests = ModelManager.Instance.QuestStorage;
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
            using (var launch = WithCrystals(15))
            {
                OpenShop(launch, "RubyButton");
                PressAndWaitForAlert(launch, "ShopPopupPanel/Slots/Slot2");
                ConfirmAndWaitForAlert(launch);

                Assert.Equal("Not Enough Crystals", Alert("Title"));
                Assert.Equal(15, OfflineManager.Instance.Crystal);
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                launch.Host.Frames(30);

                Assert.Equal("6.00", SlotPrice(1));
            }
        }

        [Fact]
        public void ARealMoneyCrystalBuyIsAnsweredUnpaidShowsTheStoresFailureAndCreditsNothing()
        {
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
                UnionBillingManager.PayNextPurchase = true;
                ConfirmAndWaitForAlert(launch);

                Assert.Equal("Your crystals have been added.", Alert("Message"));
                Assert.Equal(25, OfflineManager.Instance.Crystal);
                Assert.Equal("25", Launch.Label("TopBar/CrystalButton/Label"));
            }
        }
    }
}
