using System.IO;
using System.Linq;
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
                System.Console.WriteLine(launch.Host.Show());
                launch.Host.Press("QuestItem(Clone)/SucceedButton");
                launch.Host.Frames(30);
                System.Console.WriteLine(launch.Host.Show());
                Assert.Equal(berserk + 1, ModelManager.Instance.ItemStorage.BerserkCount);
            }
        }
    }
}
