/*
 * Plays the ready popup, a run and the result page from a logged-in Launch. Prices are read off
 * the ItemInfo label rather than fixed, and balances are checked against the starting ruby minus
 * those prices. The run test recomputes the total score from the run's model and follows it to the
 * result label, the stored high score and a mailbox message. Host.Show() is passed as the failure
 * message to the waits, so a timeout reports it.
 */
using System;
using Start;
using Telreto.FxR;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The ready popup, a run, and its end on the result page, played from the main page.</summary>
    public class RunTests
    {
        [Fact]
        public void TheReadyPopupSellsBoostersAndUpgradesForRuby()
        {
            using (var launch = new Launch())
            {
                // The test starts with 1000 ruby, so both purchases below can be paid for.
                launch.LoginAsGuest(returning: true, ruby: 1000);
                launch.OpenReadyPopup();
                Assert.Equal("1", Launch.Label("ReadyPopupPanel/Items/BerserkItem/Amount"));

                launch.Host.Press("ReadyPopupPanel/Items/BerserkItem");
                // Pressing the item selects it, so ItemInfo shows its price, and five frames let
                // the label update before it is parsed.
                launch.Host.Frames(5);
                int price = int.Parse(Launch.Label("ReadyPopupPanel/ItemInfo/Price"));
                launch.Host.Press("ReadyPopupPanel/ItemInfo/BuyButton");
                launch.Host.Frames(40);
                Assert.Equal("2", Launch.Label("ReadyPopupPanel/Items/BerserkItem/Amount"));
                // For example, a price of 200 would leave 800.
                Assert.Equal(1000 - price, OfflineManager.Instance.Ruby);

                launch.Host.Press("ReadyPopupPanel/Upgrades/UpgradeScore");
                launch.Host.Frames(5);
                int upgradePrice = int.Parse(Launch.Label("ReadyPopupPanel/ItemInfo/Price"));
                launch.Host.Press("ReadyPopupPanel/ItemInfo/BuyButton");
                launch.Host.Frames(40);
                // One purchase must leave the score upgrade at level 2.
                Assert.Equal(2, ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore);
                Assert.Equal(1000 - price - upgradePrice, OfflineManager.Instance.Ruby);
            }
        }

        [Fact]
        public void BuyingWithoutEnoughRubyLeadsToTheRubyShop()
        {
            using (var launch = new Launch())
            {
                // Unlike the test above, this login passes no ruby argument, and the purchase
                // below is expected to be refused.
                launch.LoginAsGuest(returning: true);
                launch.OpenReadyPopup();

                launch.Host.Press("ReadyPopupPanel/Upgrades/UpgradeTime");
                launch.Host.Frames(5);
                launch.Host.Press("ReadyPopupPanel/ItemInfo/BuyButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                // The time upgrade staying at level 1 shows that the refused purchase changed
                // nothing.
                Assert.Equal(1, ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime);
                launch.Host.Press("AlertPopupPanel/Double/OkButton");

                // OK on the alert must lead to the ruby shop popup within 120 frames.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ShopPopupPanel"), 120), launch.Host.Show());
            }
        }

        [Fact]
        public void ARunEndsOnTheResultPageWithTheRunsScoreAndGoesBackToTheMainPage()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                launch.OpenReadyPopup();
                launch.StartRun();
                Assert.Equal("1", Launch.Text("Stage"));

                // Up to 6000 frames let the run play itself out until the game-over NoButton is
                // active.
                Assert.True(launch.Host.FramesUntil(() => launch.Active("GameOverItem/Root/NoButton"), 6000), launch.Host.Show());
                var run = ScoreController.Instance.ScoreModel;
                // The total is score plus distance times 10 plus max combo times 1000, all in
                // long. For example, score 500, distance 40 and combo 3 give 500 + 400 + 3000 =
                // 3900.
                long expected = run.Score + (long)run.Distance * 10 + run.MaxCombo * 1000L;
                // A distance above 10 shows the run actually moved, so the distance term
                // contributes to the total.
                Assert.True(run.Distance > 10);
                launch.Host.Press("GameOverItem/Root/NoButton");

                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Result/ResultStatPanel", 600), launch.Host.Show());
                // The total label is read only after 400 more frames on the result page.
                launch.Host.Frames(400);
                Assert.Equal(expected.ToString(), Launch.Label("ResultStatPanel/Top/TotalScore"));
                // The same total must be saved as the user record's high score.
                Assert.Equal(expected, ModelManager.Instance.SettingStorage.UserRecord.HighScore);

                launch.Host.Press("ResultStatPanel/Buttons/CloseButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 120), launch.Host.Show());

                // The new best score takes the top of the ranking: the alert announces the post that is in the mailbox.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 300), launch.Host.Show());
                Assert.Equal("You have a new reward in your mailbox.", Launch.Label("AlertPopupPanel/Message"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Press("TopBar/Hidables/MailBoxButton");
                Assert.True(launch.Host.FramesUntil(() => launch.Active("MessageItem(Clone)/ItemInfo/Message"), 300), launch.Host.Show());
                // The mailbox message appends the total to a fixed text, e.g. Top of the ranking:
                // 3900.
                Assert.Equal("Top of the ranking: " + expected, Launch.Label("MessageItem(Clone)/ItemInfo/Message"));
            }
        }
    }
}
