using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The mailbox (posts kept by the game-server stand-in), the event vote, the notices, the web notice of the
    /// main page's entry queue and the daily reward.
    /// </summary>
    public class MailTests
    {
        /// <summary>
        /// A press under this path acts on the top post, as the assertions after each press show.
        /// </summary>
        const string Row = "MessagePopupPanel/Scroll/List/MessageItem(Clone)";
        const string Alert = "AlertPopupPanel";

        /// <summary>
        /// A seed folder (in a fresh data folder) from which the stand-in gives a new account these posts (the post
        /// list's fields, as JSON objects); the data folder goes with the launch.
        /// </summary>
        static string SeedWithPosts(out string data, params string[] posts)
        {
            // The data folder is made here and handed out so that the launch runs on the folder
            // that holds the seed; the launch deletes the folder when it is disposed.
            data = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
            string seed = Path.Combine(data, "seed");
            Directory.CreateDirectory(seed);
            // The posts are pasted in as they are, so Post(1, 500, "Welcome gift") and Post(3, 5,
            // "Crystals for you") give {"PostList":[{"RewardType":1,"Amount":500,"Text":"Welcome
            // gift"},{"RewardType":3,"Amount":5,"Text":"Crystals for you"}]}.
            File.WriteAllText(Path.Combine(seed, "Posts.json"), "{\"PostList\":[" + string.Join(",", posts) + "]}");
            return seed;
        }

        static string Post(int rewardType, int amount, string text) =>
            "{\"RewardType\":" + rewardType + ",\"Amount\":" + amount + ",\"Text\":\"" + text + "\"}";

        /// <summary>
        /// A post of one hero by its item name, with RewardType 7 and ItemType 0, used by the
        /// full-team test.
        /// </summary>
        static string HeroPost(string id) => "{\"RewardType\":7,\"ItemType\":0,\"ItemName\":\"" + id + "\",\"Amount\":1}";

        static void OpenMailbox(Launch launch)
        {
            launch.Host.Press("TopBar/Hidables/MailBoxButton");
            // Waits for the loading overlay to close as well as for the popup to open, then runs
            // five more frames before any row is read.
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("MessagePopupPanel") && !launch.PopupOpen("LoadingOverlayPopupPanel"), 300),
                launch.Host.Show());
            launch.Host.Frames(5);
        }

        /// <summary>Runs frames until an alert with this title is open (and no loading overlay is left).</summary>
        static void WaitForAlert(Launch launch, string title)
        {
            // Checking the title tells one alert from another, as when a gift alert is followed by
            // an exchange alert.
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen(Alert) && !launch.PopupOpen("LoadingOverlayPopupPanel")
                && Launch.Label("AlertPopupPanel/Title") == title, 300), launch.Host.Show());
        }

        /// <summary>
        /// Only rows active in the hierarchy count, and sorting by Count puts them in list order,
        /// which the tests compare with the seeded order.
        /// </summary>
        static List<string> Messages() =>
            Object.FindObjectsOfType<MessageItemController>().Where(c => c.gameObject.activeInHierarchy)
                .OrderBy(c => c.Count).Select(c => c.transform.Find("ItemInfo/Message").GetComponent<UILabel2>().text).ToList();

        [Fact]
        public void TakingOnePostGivesItsRubyToTheSaveAndTheTopBarAndARelaunchShowsTheRest()
        {
            // The inner using disposes the launch first; the outer one then stops the server,
            // which the launch does not own.
            using (var server = GameServer.Start(0, SeedWithPosts(out string data, Post(1, 500, "Welcome gift"), Post(3, 5, "Crystals for you"))))
            using (var launch = new Launch(data, server))
            {
                // A returning guest who starts with 20 rubies lands on the main page.
                launch.LoginAsGuest(returning: true, ruby: 20);
                OpenMailbox(launch);
                // Both seeded posts are listed, and the mail button's badge counts them as well.
                Assert.Equal("2 / 100", Launch.Label("MessagePopupPanel/Count"));
                Assert.Equal("2", Launch.Label("MailBoxButton/Notification/Count"));
                Assert.Equal(new[] { "Welcome gift", "Crystals for you" }, Messages());
                // Opened again, the mailbox loads its posts in place of the old ones.
                launch.Host.Press("MessagePopupPanel/CloseButton");
                launch.Host.Frames(10);
                OpenMailbox(launch);
                // Two seeded posts give two children here, not four after two openings.
                Assert.Equal(2, Start.GameHost.Find("ModelManager/Presents").transform.childCount);

                launch.Host.Press(Row + "/ReceiveButton");
                WaitForAlert(launch, "Gift Received");

                // The 20 rubies plus the post's 500 make 520, both in the save and on the top bar;
                // the crystal post is left and both counts drop to 1.
                Assert.Equal(520, OfflineManager.Instance.Ruby);
                Assert.Equal("520", Launch.Label("TopBar/RubyButton/Label"));
                Assert.Equal(new[] { "Crystals for you" }, Messages());
                Assert.Equal("1 / 100", Launch.Label("MessagePopupPanel/Count"));
                Assert.Equal("1", Launch.Label("MailBoxButton/Notification/Count"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");

                // Logs in again by hand, closing any queued notice, to check that both the balance
                // and the server's post list kept the gift as taken.
                launch.Relaunch();
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
                launch.Host.Frames(30);
                if (launch.PopupOpen("NoticePopupPanel")) launch.Host.Press("NoticePopupPanel/CloseButton");
                Assert.Equal(520, OfflineManager.Instance.Ruby);
                OpenMailbox(launch);
                Assert.Equal(new[] { "Crystals for you" }, Messages());
            }
        }

        [Fact]
        public void TakingGoldSummonStonesExchangesThemForCrystalsAndSaysSoAfterTheAcceptPopup()
        {
            // RewardType 10 with amount 2 is the two gold stones of the exchange message; the
            // 1000-ruby post comes second.
            using (var server = GameServer.Start(0, SeedWithPosts(out string data, Post(10, 2, "Gold stones"), Post(1, 1000, "Welcome gift"))))
            using (var launch = new Launch(data, server))
            {
                launch.LoginAsGuest(returning: true);
                OpenMailbox(launch);

                launch.Host.Press(Row + "/ReceiveButton");
                WaitForAlert(launch, "Gift Received");
                // Crystals are already 60 when the gift alert shows: two stones at 30 crystals
                // each, as the exchange message below reads.
                Assert.Equal(60, OfflineManager.Instance.Crystal);
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                // The exchange alert comes only after the gift alert is closed.
                WaitForAlert(launch, "Summon Stones Exchanged");
                Assert.Equal("0 ruby stones became 0 rubies and 2 gold stones became 60 crystals.", Launch.Label("AlertPopupPanel/Message"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");

                // The stones are exchanged once: taking the next post pays its rubies alone.
                launch.Host.Press(Row + "/ReceiveButton");
                WaitForAlert(launch, "Gift Received");
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Frames(30);
                // Thirty frames after the gift alert is closed, no other alert has opened, and
                // crystals hold at 60.
                Assert.False(launch.PopupOpen(Alert), launch.Host.Show());
                Assert.Equal(60, OfflineManager.Instance.Crystal);
            }
        }

        [Fact]
        public void TakingAllSumsTheirRewardsEmptiesTheMailboxAndThenFindsNoPresent()
        {
            using (var server = GameServer.Start(0, SeedWithPosts(out string data, Post(1, 300, "Weekend gift"), Post(3, 5, "Crystals for you"), Post(1, 100, "Event gift"))))
            using (var launch = new Launch(data, server))
            {
                launch.LoginAsGuest(returning: true);
                OpenMailbox(launch);

                launch.Host.Press("MessagePopupPanel/ReceiveAllButton");
                WaitForAlert(launch, "Gift Received");
                // From a balance of 0, taking all pays 300 + 100 = 400 rubies and 5 crystals at
                // once, and the list, the count and the badge all empty.
                Assert.Equal(400, OfflineManager.Instance.Ruby);
                Assert.Equal(5, OfflineManager.Instance.Crystal);
                Assert.Empty(Messages());
                Assert.Equal("0 / 100", Launch.Label("MessagePopupPanel/Count"));
                Assert.False(launch.Active("MailBoxButton/Notification"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Frames(5);

                launch.Host.Press("MessagePopupPanel/ReceiveAllButton");
                // A second take-all with no posts left opens a plain "Mail" alert and pays
                // nothing.
                WaitForAlert(launch, "Mail");
                Assert.Equal("There is no gift to take.", Launch.Label("AlertPopupPanel/Message"));
                Assert.Equal(400, OfflineManager.Instance.Ruby);
            }
        }

        [Fact]
        public void TakingAllHeroesIntoAFullTeamOffersTheInventoryExpansionInstead()
        {
            // Fifty copies of the same hero post.
            var heroes = Enumerable.Repeat(HeroPost("Hero_1"), 50).ToArray();
            using (var server = GameServer.Start(0, SeedWithPosts(out string data, heroes)))
            using (var launch = new Launch(data, server))
            {
                launch.LoginAsGuest(returning: true);
                int actors = ModelManager.Instance.InventoryStorage.Actors.Count;
                OpenMailbox(launch);

                launch.Host.Press("MessagePopupPanel/ReceiveAllButton");
                // Nothing is taken: all 50 posts stay and the hero count is unchanged.
                WaitForAlert(launch, "Inventory Full");
                Assert.Equal(50, Messages().Count);
                Assert.Equal(actors, ModelManager.Instance.InventoryStorage.Actors.Count);

                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                // Closing the full-inventory alert leads on to the inventory expansion popup.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 300), launch.Host.Show());
            }
        }

        [Fact]
        public void DeletingAsksFirstAndOnOkRemovesThePostWithoutTheAcceptPopup()
        {
            using (var server = GameServer.Start(0, SeedWithPosts(out string data, Post(0, 0, "Hello"), Post(1, 100, "Event gift"))))
            using (var launch = new Launch(data, server))
            {
                launch.LoginAsGuest(returning: true);
                OpenMailbox(launch);

                // The delete handler is sent straight to the top row's object rather than pressed.
                launch.Host.Send(Row, "OnDeleteButtonPressed", null);
                WaitForAlert(launch, "Delete");
                launch.Host.Press("AlertPopupPanel/Double/CancelButton");
                launch.Host.Frames(30);
                // Cancelling leaves both posts in their order.
                Assert.Equal(new[] { "Hello", "Event gift" }, Messages());

                launch.Host.Send(Row, "OnDeleteButtonPressed", null);
                WaitForAlert(launch, "Delete");
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                // OK removes the top post once the server has answered and the overlay has closed;
                // no gift alert follows a deletion.
                Assert.True(launch.Host.FramesUntil(() => Messages().Count == 1 && !launch.PopupOpen("LoadingOverlayPopupPanel"), 300), launch.Host.Show());
                launch.Host.Frames(10);
                Assert.Equal(new[] { "Event gift" }, Messages());
                Assert.False(launch.PopupOpen(Alert));
            }
        }

        [Fact]
        public void VotingThanksForTheVoteAndConsumesThePostAndASecondVoteIsRefused()
        {
            using (var server = GameServer.Start(0, SeedWithPosts(out string data, Post(0, 0, "Vote for your team"), Post(0, 0, "Vote again"))))
            using (var launch = new Launch(data, server))
            {
                launch.LoginAsGuest(returning: true);
                OpenMailbox(launch);

                // The team A vote is started by sending the row's handler; the vote popup's button
                // then casts it.
                launch.Host.Send(Row, "OnATeamVoteButtonPressed", null);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("EventVotePopupPanel"), 60), launch.Host.Show());
                launch.Host.Press("EventVotePopupPanel/VoteButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ImageButtonPopupPanel"), 300), launch.Host.Show());
                Assert.Equal("Thanks for voting!", Launch.Label("ImageButtonPopupPanel/Label"));
                // A counted vote closes the mailbox and shows the thank-you popup, and the voted
                // post is gone when the mailbox opens again.
                Assert.False(launch.PopupOpen("MessagePopupPanel"));
                launch.Host.Press("ImageButtonPopupPanel/OkButton");
                launch.Host.Frames(10);

                OpenMailbox(launch);
                Assert.Equal(new[] { "Vote again" }, Messages());
                launch.Host.Send(Row, "OnBTeamVoteButtonPressed", null);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("EventVotePopupPanel"), 60), launch.Host.Show());
                Assert.Equal("Vote for team B?", Launch.Label("EventVotePopupPanel/Label"));
                launch.Host.Press("EventVotePopupPanel/VoteButton");
                // The second vote, for team B on the other post, is refused: no thank-you popup
                // appears, the vote popup stays open and the post remains.
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("LoadingOverlayPopupPanel"), 300), launch.Host.Show());
                launch.Host.Frames(10);
                Assert.False(launch.PopupOpen("ImageButtonPopupPanel"));
                Assert.True(launch.PopupOpen("EventVotePopupPanel"));
                Assert.Equal(new[] { "Vote again" }, Messages());
            }
        }

        [Fact]
        public void TheNoticeListOpensANoticeByItsTitleAndWithoutANetworkShowsTheNetworkError()
        {
            // Uses the launch's own server, with no seeded posts.
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);

                launch.Host.Press("TopBar/Hidables/NoticeButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("NoticeListPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("[TITLE] NOTICE MSG 0", Launch.Label("NoticeItem(Clone)/Title"));
                launch.Host.Press("NoticeListPopupPanel/Scroll/List/NoticeItem(Clone)");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("NoticePopupPanel"), 60), launch.Host.Show());
                // The title the list shows opens a notice popup with the same title.
                Assert.Equal("[TITLE] NOTICE MSG 0", Launch.Label("NoticePopupPanel/Title"));
                launch.Host.Press("NoticePopupPanel/CloseButton");
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("NoticePopupPanel"), 60));
                // Closing the notice goes back to the list, which is still open.
                Assert.True(launch.PopupOpen("NoticeListPopupPanel"));
                launch.Host.Press("NoticeListPopupPanel/CloseButton");
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("NoticeListPopupPanel"), 60));

                // From here on the network counts as unreachable, so the notice button gives a
                // network error instead of the list.
                Application.internetReachability = NetworkReachability.NotReachable;
                launch.Host.Press("TopBar/Hidables/NoticeButton");
                WaitForAlert(launch, "Network Error");
                Assert.False(launch.PopupOpen("NoticeListPopupPanel"));
            }
        }

        [Fact]
        public void TheWebNoticeShowsOnEntryOpensItsHomePageAndOnceClosedIsNotQueuedAgain()
        {
            using (var launch = new Launch())
            {
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Opening/OpeningPanel", 300), launch.Host.Show());
                // Logs in by hand rather than through LoginAsGuest, whose second login closes the
                // entry notice that this test needs to see.
                ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameNormal = 1;
                ModelManager.Instance.SettingStorage.UserRecord.SetAllTutorialComplete();
                launch.Relaunch();
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("NoticePopupPanel"), 300), launch.Host.Show());
                Assert.Equal("Notice", Launch.Label("NoticePopupPanel/Title"));

                var opened = new List<string>();
                // Collects the game's log lines to see which URL the home button opens; the
                // finally block unhooks the handler even if a step throws.
                Debug.Logged += opened.Add;
                try
                {
                    launch.Host.Frames(30);
                    launch.Host.Send("NoticePopupPanel/HomeButton", "OnClick", null);
                }
                finally
                {
                    Debug.Logged -= opened.Add;
                }
                Assert.Contains("Application.OpenURL: http://www.naver.com/", opened);

                // The notice counts as viewed only once it is closed, not when its home page is
                // opened.
                Assert.False(ModelManager.Instance.SettingStorage.IsViewNotice);
                launch.Host.Press("NoticePopupPanel/CloseButton");
                launch.WaitForPage("Page/Main/MainPanel");
                Assert.True(ModelManager.Instance.SettingStorage.IsViewNotice);

                launch.Host.Press("TopBar/MainButton");
                // Going back to the main page does not queue the notice again.
                launch.Host.Frames(60);
                Assert.False(launch.PopupOpen("NoticePopupPanel"));
            }
        }

        [Fact]
        public void TheDailyRewardShowsTheDayAndItsAwardOnceADayAndItsBadgeFollows()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // A new returning guest has an unclaimed daily reward, which the badge shows.
                Assert.True(launch.Active("MainPanel/DailyRewardButton/Notification"));

                launch.Host.Press("MainPanel/DailyRewardButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("RewardPopupPanel"), 600), launch.Host.Show());
                Assert.Equal("Daily Reward", Launch.Label("RewardPopupPanel/Title"));
                Assert.Equal("Day 1", Launch.Label("RewardPopupPanel/Condition"));
                Assert.Equal("Rubies x100", Launch.Label("RewardPopupPanel/AwardLabel"));
                Assert.Equal("x200", Launch.Label("Days/Day2/Amount"));
                // Opening the popup already clears the badge.
                Assert.False(launch.Active("MainPanel/DailyRewardButton/Notification"));
                launch.Host.Press("RewardPopupPanel/OkButton");
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("RewardPopupPanel"), 60));

                // The day's reward waits in the mailbox.
                OpenMailbox(launch);
                Assert.Equal(new[] { "Daily reward: day 1" }, Messages());
                launch.Host.Press(Row + "/ReceiveButton");
                WaitForAlert(launch, "Gift Received");
                // Taking the day's post moves the balance from 0 to 100 rubies, the award the
                // popup named.
                Assert.Equal(100, OfflineManager.Instance.Ruby);
                launch.Host.Press("AlertPopupPanel/Single/OkButton");
                launch.Host.Press("MessagePopupPanel/CloseButton");

                launch.Host.Press("MainPanel/DailyRewardButton");
                WaitForAlert(launch, "Daily Reward");
                // A second press on the same day finds nothing to receive.
                Assert.Equal("There is no reward to receive now.", Launch.Label("AlertPopupPanel/Message"));
                launch.Host.Press("AlertPopupPanel/Single/OkButton");

                launch.Relaunch();
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
                launch.Host.Frames(30);
                // After a relaunch the badge stays off, so the claim was kept.
                Assert.False(launch.Active("MainPanel/DailyRewardButton/Notification"));
            }
        }

        [Fact]
        public void WithoutANetworkTheDailyRewardSaysItNeedsOne()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                Application.internetReachability = NetworkReachability.NotReachable;

                launch.Host.Press("MainPanel/DailyRewardButton");
                WaitForAlert(launch, "Daily Reward");
                Assert.Equal("The daily reward needs a network connection.", Launch.Label("AlertPopupPanel/Message"));
                // Without a network nothing is claimed, so the badge stays on.
                Assert.True(launch.Active("MainPanel/DailyRewardButton/Notification"));
            }
        }
    }
}
