using System.IO;
using System.Linq;
using System.Reflection;
using Start;
using Telreto.FxR;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The quest page (daily quests and achievements), the SMS invite, the main page's ranking tabs, sharing a
    /// result and the friend offer on the result page, played from the main page.
    /// </summary>
    public class QuestTests
    {
        /// <summary>The bottom bar's quest button and the quest page.</summary>
        static void OpenQuests(Launch launch)
        {
            launch.Host.Press("BottomBar/Hidable/QuestButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Quest/QuestPanel", 120), launch.Host.Show());
            launch.Host.Frames(10);
        }

        /// <summary>Buys one berserk item in the ready popup (the achievement "Buy a berserk item") and closes it.</summary>
        static void BuyBerserk(Launch launch)
        {
            launch.OpenReadyPopup();
            launch.Host.Press("ReadyPopupPanel/Items/BerserkItem");
            launch.Host.Frames(5);
            launch.Host.Press("ReadyPopupPanel/ItemInfo/BuyButton");
            launch.Host.Frames(40);
            launch.Host.Press("ReadyPopupPanel/CloseButton");
            Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("ReadyPopupPanel"), 60), launch.Host.Show());
        }

        /// <summary>Presses the alert's OK (the two-button alert, or else the one-button one).</summary>
        static void PressAlertOk(Launch launch)
        {
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
            launch.Host.Press(launch.Active("AlertPopupPanel/Double/OkButton") ? "AlertPopupPanel/Double/OkButton" : "AlertPopupPanel/Single/OkButton");
            launch.Host.Frames(30);
        }

        /// <summary>The shop popup that a lack of ruby or crystal leads to, on its tab.</summary>
        static void AssertShopOpensOn(Launch launch, string tab)
        {
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ShopPopupPanel"), 120), launch.Host.Show());
            var shop = GameHost.Find("ShopPopupPanel").GetComponent<Telreto.FxR.GUI.ShopPopupController>();
            var curTab = typeof(Telreto.FxR.GUI.ShopPopupController).GetField("curTab", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal(tab, curTab.GetValue(shop));
        }

        [Fact]
        public void ClaimingACompletedAchievementGivesItsRewardAndClearsTheBadge()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true, ruby: 1000);
                BuyBerserk(launch);
                Assert.Equal("1", Launch.Label("BottomBar/Hidable/QuestButton/Notification/Count"));
                int berserk = ModelManager.Instance.ItemStorage.BerserkCount;

                OpenQuests(launch);
                Assert.Equal("0/4", Launch.Label("AchievementTop/Count"));
                launch.Host.Press("QuestItem(Clone)/SucceedButton");
                launch.Host.Frames(30);

                Assert.Equal(berserk + 1, ModelManager.Instance.ItemStorage.BerserkCount);
                Assert.Equal("1/4", Launch.Label("AchievementTop/Count"));
                Assert.False(launch.Active("Tab2/Notification"));
                Assert.False(launch.Active("QuestItem(Clone)/SucceedButton"));
            }
        }

        [Fact]
        public void CompletingAnAchievementInstantlyCostsCrystalsAndGivesItsReward()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OfflineManager.Instance.Crystal = 10;
                OpenQuests(launch);
                launch.Host.Press("Tab2");
                launch.Host.Frames(5);
                Assert.Equal("Score 10000 points in one game", Launch.Label("QuestItem(Clone)/Message"));
                int price = int.Parse(Launch.Label("QuestItem(Clone)/InstantlyCompleteButton/Price"));

                launch.Host.Press("QuestItem(Clone)/InstantlyCompleteButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 60), launch.Host.Show());
                Assert.Equal(" x " + price, Launch.Label("InvenAddPopupPanel/Cost"));
                launch.Host.Press("InvenAddPopupPanel/OkButton");
                launch.Host.Frames(30);

                Assert.Equal(10 - price + 5, OfflineManager.Instance.Crystal);
                Assert.Equal((10 - price + 5).ToString(), Launch.Label("CrystalButton/Label"));
                Assert.Equal("1/4", Launch.Label("AchievementTop/Count"));
            }
        }

        [Fact]
        public void CompletingAnAchievementWithoutCrystalsLeadsToTheCrystalShop()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OpenQuests(launch);
                launch.Host.Press("Tab2");
                launch.Host.Frames(5);
                launch.Host.Press("QuestItem(Clone)/InstantlyCompleteButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 60), launch.Host.Show());
                launch.Host.Press("InvenAddPopupPanel/OkButton");

                PressAlertOk(launch);
                AssertShopOpensOn(launch, "crystal");
                Assert.Equal("0/4", ModelManager.Instance.QuestStorage.GetRewardCount(QuestType.Unique) + "/4");
            }
        }

        [Fact]
        public void RefreshingADailyQuestCostsRubiesAndPutsAnotherQuestInItsRow()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true, ruby: 1000);
                OpenQuests(launch);
                string before = Launch.Label("QuestItem(Clone)/Message");

                launch.Host.Press("QuestItem(Clone)/RefreshButton");
                PressAlertOk(launch);

                int price = int.Parse(ModelManager.Instance.ShopStorage.QuestChangeProducts["quest_renewal"].PriceText);
                Assert.Equal(1000 - price, OfflineManager.Instance.Ruby);
                Assert.Equal((1000 - price).ToString(), Launch.Label("RubyButton/Label"));
                Assert.NotEqual(before, Launch.Label("QuestItem(Clone)/Message"));
            }
        }

        [Fact]
        public void RefreshingWithoutRubiesLeadsToTheRubyShop()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OpenQuests(launch);
                string before = Launch.Label("QuestItem(Clone)/Message");

                launch.Host.Press("QuestItem(Clone)/RefreshButton");
                PressAlertOk(launch);
                PressAlertOk(launch);

                AssertShopOpensOn(launch, "ruby2");
                Assert.Equal(before, Launch.Label("QuestItem(Clone)/Message"));
            }
        }

        [Fact]
        public void ClaimingAHeroWithAFullInventoryOffersAnInventoryExpansion()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // A run's report stores the combo; a full hero inventory is one whose size is its count.
                ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.combo, 50);
                int heroes = ModelManager.Instance.InventoryStorage.Actors.Count;
                Telreto.FxR.Api.ApiManager.Instance.Cache.Apply(new System.Collections.Hashtable { { "CharacterInvenCount", heroes }, { "shSuccess", 0 } });
                OpenQuests(launch);
                launch.Host.Press("Tab2");
                launch.Host.Frames(5);

                launch.Host.Press("QuestItem(Clone)/SucceedButton");
                PressAlertOk(launch);

                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 120), launch.Host.Show());
                Assert.Equal(heroes, ModelManager.Instance.InventoryStorage.Actors.Count);
                Assert.Equal(0, ModelManager.Instance.QuestStorage.GetRewardCount(QuestType.Unique));
            }
        }
    }
}
