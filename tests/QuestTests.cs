using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telreto.FxR;
using UnityEngine;
using Object = UnityEngine.Object;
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
            // Ten frames after the page opens let it fill its quest rows before labels are read.
            launch.Host.Press("BottomBar/Hidable/QuestButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Quest/QuestPanel", 120), launch.Host.Show());
            launch.Host.Frames(10);
        }

        /// <summary>Buys one berserk item in the ready popup (the achievement "Buy a berserk item") and closes it.</summary>
        static void BuyBerserk(Launch launch)
        {
            // Needs rubies to buy, so its callers log in with ruby 1000; the popup must close
            // before the caller goes on.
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
            // Active only tells whether Find sees the object, so the two-button OK is used
            // whenever it exists and the one-button OK otherwise.
            launch.Host.Press(launch.Active("AlertPopupPanel/Double/OkButton") ? "AlertPopupPanel/Double/OkButton" : "AlertPopupPanel/Single/OkButton");
            launch.Host.Frames(30);
        }

        /// <summary>The shop popup that a lack of ruby or crystal leads to, on its tab: the ruby tab's first slot costs 10
        /// crystals, the crystal tab's 6.00 cash.</summary>
        static void AssertShopOpensOn(Launch launch, string firstSlotPrice)
        {
            // The extra frames let the slots fill before the first slot's price label is read.
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("ShopPopupPanel"), 120), launch.Host.Show());
            launch.Host.Frames(10);
            Assert.Equal(firstSlotPrice, Launch.Label("ShopPopupPanel/Slots/Slot1/Price"));
        }

        [Fact]
        public void ClaimingACompletedAchievementGivesItsRewardAndClearsTheBadge()
        {
            using (var launch = new Launch())
            {
                // The single berserk purchase is what completes the achievement, shown as a badge
                // count of 1 on the quest button.
                launch.LoginAsGuest(returning: true, ruby: 1000);
                BuyBerserk(launch);
                Assert.Equal("1", Launch.Label("BottomBar/Hidable/QuestButton/Notification/Count"));
                // Read after the purchase, so the later +1 is the achievement's reward alone.
                int berserk = ModelManager.Instance.ItemStorage.BerserkCount;

                OpenQuests(launch);
                Assert.Equal("0/4", Launch.Label("AchievementTop/Count"));
                // Claiming must raise the count from 0/4 to 1/4 and remove both the Tab2 badge and
                // the row's claim button.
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
                // Set after login, because LoginAsGuest only writes Ruby; 10 crystals must cover
                // the price read below.
                OfflineManager.Instance.Crystal = 10;
                OpenQuests(launch);
                launch.Host.Press("Tab2");
                launch.Host.Frames(5);
                Assert.Equal("Score 10000 points in one game", Launch.Label("QuestItem(Clone)/Message"));
                // The price is read from the row rather than fixed, and the cost popup must show
                // the same number.
                int price = int.Parse(Launch.Label("QuestItem(Clone)/InstantlyCompleteButton/Price"));

                launch.Host.Press("QuestItem(Clone)/InstantlyCompleteButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 60), launch.Host.Show());
                Assert.Equal(" x " + price, Launch.Label("InvenAddPopupPanel/Cost"));
                launch.Host.Press("InvenAddPopupPanel/OkButton");
                launch.Host.Frames(30);

                // Worked example: with a price of 3, 10 - 3 + 5 leaves 12 crystals, the 5 being
                // the reward; the top bar's label must match.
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
                // With no crystals the confirmation still opens; OK then leads to an alert and to
                // the crystal tab, and nothing is rewarded or spent.
                launch.Host.Press("QuestItem(Clone)/InstantlyCompleteButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 60), launch.Host.Show());
                launch.Host.Press("InvenAddPopupPanel/OkButton");

                PressAlertOk(launch);
                AssertShopOpensOn(launch, "6.00");
                Assert.Equal(0, ModelManager.Instance.QuestStorage.GetRewardCount(QuestType.Unique));
                Assert.Equal(0, OfflineManager.Instance.Crystal);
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

                // The refresh price comes from the shop's quest_renewal product, parsed as an int;
                // the row's new message must differ from the old one.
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
                // Two alerts come up here: the refresh question, then the one about lacking
                // rubies, whose OK opens the ruby tab; the row keeps its quest.
                PressAlertOk(launch);
                PressAlertOk(launch);

                AssertShopOpensOn(launch, "10");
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
                // Setting the cached inventory size to the current hero count makes the inventory
                // full; shSuccess is sent as is.
                Telreto.FxR.Api.ApiManager.Instance.Cache.Apply(new System.Collections.Hashtable { { "CharacterInvenCount", heroes }, { "shSuccess", 0 } });
                OpenQuests(launch);
                launch.Host.Press("Tab2");
                launch.Host.Frames(5);

                // Claiming with a full inventory must open the expansion popup instead, adding no
                // hero and recording no reward.
                launch.Host.Press("QuestItem(Clone)/SucceedButton");
                PressAlertOk(launch);

                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvenAddPopupPanel"), 120), launch.Host.Show());
                Assert.Equal(heroes, ModelManager.Instance.InventoryStorage.Actors.Count);
                Assert.Equal(0, ModelManager.Instance.QuestStorage.GetRewardCount(QuestType.Unique));
            }
        }

        /// <summary>The phone's contacts (the SMS stand-in reads them from the data folder) and the top bar's invite.</summary>
        static void OpenInvite(Launch launch, params string[] contacts)
        {
            // Makes sure the data folder exists before the contacts file, one name and number per
            // line, is written into it.
            Directory.CreateDirectory(launch.Data);
            File.WriteAllLines(Path.Combine(launch.Data, "contacts.txt"), contacts);
            launch.Host.Press("InviteButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("InvitePopupPanel"), 120), launch.Host.Show());
            launch.Host.Frames(10);
        }

        /// <summary>Invites the contact of a row: its button, then OK on the question.</summary>
        static void InviteRow(Launch launch, int row)
        {
            // Exactly one active row must have the given Count; OnClick goes straight to that
            // row's button because every row's button has the same name.
            var item = Object.FindObjectsOfType<Telreto.FxR.GUI.InviteItemController>().Single(i => i.Count == row && i.gameObject.activeInHierarchy);
            Assert.True(item.transform.Find("InviteButton").GetComponent<BoxCollider>().enabled, launch.Host.Show());
            item.transform.Find("InviteButton").gameObject.SendMessage("OnClick");
            // This OK answers the invite question; the result alert that follows is left to the
            // caller.
            PressAlertOk(launch);
        }

        static string AlertMessage() => Launch.Label("AlertPopupPanel/Message");

        [Fact]
        public void InvitingAContactBySmsSendsTheMessageAndGivesTheFirstReward()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OpenInvite(launch, "Ann,13800000001", "Bob,13800000002");
                // The counter starts at 0/5 and the first row shows the first contact's name.
                Assert.Equal("0/5", Launch.Label("InvitePopupPanel/InviteNum"));
                Assert.Equal("Ann", Launch.Label("InviteItem(Clone)/Name"));

                InviteRow(launch, 0);

                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("The invite was sent and your reward is in your account.", AlertMessage());
                Assert.Equal(1000, OfflineManager.Instance.Ruby);
                Assert.Equal("1/5", Launch.Label("InvitePopupPanel/InviteNum"));
                // The sent file's line must start with the number and a tab, and SMSInvite.json in
                // the data folder must hold the number.
                string sent = File.ReadAllText(Path.Combine(launch.Data, "sms-sent.txt"));
                Assert.StartsWith("13800000001\t", sent);
                Assert.Equal("13800000001", Telreto.FileSystem.FileManager.Instance.FileRead_String(Telreto.FileSystem.FileManager.Folder_Type.Data, "SMSInvite.json"));
            }
        }

        [Fact]
        public void FiveInvitesADayGiveRubiesThenCrystalsAndASixthIsRefused()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OpenInvite(launch, "A,1001", "B,1002", "C,1003", "D,1004", "E,1005", "F,1006");
                // Each row takes two OKs: the question inside InviteRow, then the result alert.
                for (int row = 0; row < 5; row++)
                {
                    InviteRow(launch, row);
                    PressAlertOk(launch);
                }
                // Summed over five invites, the rewards must total 5500 rubies and 7 crystals.
                Assert.Equal(1000 + 1500 + 3000, OfflineManager.Instance.Ruby);
                Assert.Equal(2 + 5, OfflineManager.Instance.Crystal);

                // The sixth invite must be refused: the sent file keeps 5 lines and the crystals
                // stay at 7.
                InviteRow(launch, 5);

                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("You have sent all of today's invites.", AlertMessage());
                Assert.Equal(5, File.ReadAllLines(Path.Combine(launch.Data, "sms-sent.txt")).Length);
                Assert.Equal(7, OfflineManager.Instance.Crystal);
            }
        }

        [Fact]
        public void AnInviteToABlankNumberFailsAndGivesNothing()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // A number of spaces only must fail with no rubies and no invite counted.
                OpenInvite(launch, "Nobody,   ");

                InviteRow(launch, 0);

                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("The invite could not be sent.", AlertMessage());
                Assert.Equal(0, OfflineManager.Instance.Ruby);
                Assert.Equal(0, ModelManager.Instance.SmsInviteStorage.InvitedCount);
            }
        }

        /// <summary>A request to the game-server stand-in as another player's client sends it; its answer decoded.</summary>
        static System.Collections.Hashtable Post(Launch launch, string path, string json)
        {
            using (var http = new System.Net.Http.HttpClient())
            {
                var body = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                // Blocks on each task's Result; the reply must decode to a JSON object, or the
                // cast to Hashtable throws.
                string text = http.PostAsync(launch.Server.Url + "/" + path, body).Result.Content.ReadAsStringAsync().Result;
                return (System.Collections.Hashtable)Telreto.MiniJSON.jsonDecode(text);
            }
        }

        /// <summary>Another player, on another device, with a nickname, a team (its EquipItemInfo entries) and a best score on the server.</summary>
        internal static long Rival(Launch launch, string nickName, long score,
            string equip = "{\"Type\":0,\"Level\":3,\"ItemID\":\"Hero_3\",\"Rank\":\"B\",\"SlotNum\":0,\"Grade\":0,\"Options\":\"Step\"}," +
                "{\"Type\":1,\"Level\":1,\"ItemID\":\"Weapon_3\",\"Rank\":\"B\",\"SlotNum\":0,\"Grade\":0,\"Options\":\"\"}")
        {
            // The device object is left open: each request appends its own fields and the closing
            // brace, so both requests carry the same UserKey, built from the nickname, and the
            // same team.
            string device = "{\"UserData\":{\"UserKey\":\"" + nickName + "-device\",\"EquipItemInfo\":[" + equip + "]}";
            Post(launch, "ReqChangeNickNameProcessor", device + ",\"NickName\":\"" + nickName + "\"}");
            // The nickname is set before the score, so the ranking row carries it; the returned
            // UID is the one from the reply's row marked IsMine.
            var ranking = (System.Collections.ArrayList)Post(launch, "ReqSetRankingProcessor", device + ",\"Score\":" + score + "}")["MyRankingList"];
            return System.Convert.ToInt64(ranking.Cast<System.Collections.Hashtable>().First(row => (bool)row["IsMine"])["UID"]);
        }

        /// <summary>The names and scores of the ranking rows shown, top to bottom.</summary>
        static string[] RankingRows(Launch launch) =>
            launch.Host.Show().Split('\n').Select(l => l.Trim())
                .Where(l => l.StartsWith("MainRankingItem(Clone)/UserName: ") || l.StartsWith("MainRankingItem(Clone)/Score: "))
                .Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();

        /// <summary>A run from the ready popup until its game over, then the result page with its counting done.</summary>
        static void PlayRunToTheResultPage(Launch launch, System.Action whileRunning = null)
        {
            launch.OpenReadyPopup();
            launch.StartRun();
            whileRunning?.Invoke();
            launch.RunToTheResultPage();
        }

        [Fact]
        public void TheMainPageRankingShowsBothPlayersOfTheServerInOrderOfScore()
        {
            using (var launch = new Launch())
            {
                Rival(launch, "Rival", 5000);
                launch.LoginAsGuest(returning: true);

                // The rival's row must come first with 5000, then the player's own row as NONE
                // with 0, on the first tab, Tab2 and back on Tab1.
                Assert.Equal(new[] { "Rival", "5000", "NONE", "0" }, RankingRows(launch));
                launch.Host.Press("MainRankingPanel(Clone)/Tabs/Tab2");
                launch.Host.Frames(10);
                Assert.Equal(new[] { "Rival", "5000", "NONE", "0" }, RankingRows(launch));
                launch.Host.Press("MainRankingPanel(Clone)/Tabs/Tab1");
                launch.Host.Frames(10);
                Assert.Equal(new[] { "Rival", "5000", "NONE", "0" }, RankingRows(launch));
            }
        }

        [Fact]
        public void SharingAResultPostsTheScoreToWeiboAndWeChatIsNotInstalled()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                PlayRunToTheResultPage(launch);
                string score = Launch.Label("ResultStatPanel/Top/TotalScore");
                var logged = new List<string>();
                // The handler is removed in finally because Logged is static; a failed press would
                // otherwise leave it on for later tests.
                Debug.Logged += logged.Add;
                try
                {
                    launch.Host.Press("ResultStatPanel/Buttons/WeiboButton");
                    PressAlertOk(launch);
                }
                finally
                {
                    Debug.Logged -= logged.Add;
                }

                // Exactly one logged line must start as a Weibo post, and it must carry the result
                // page's total score.
                Assert.Equal(new[] { "Weibo post: I scored " + score + " points in one run, can you beat me?" },
                    logged.Where(line => line.StartsWith("Weibo post: ")));

                launch.Host.Press("ResultStatPanel/Buttons/WeChatButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("WeChat is not installed.", AlertMessage());
            }
        }

        [Fact]
        public void ARunWithARecommendedHelperOffersItsPlayerAsAFriend()
        {
            using (var launch = new Launch())
            {
                long rival = Rival(launch, "Rival", 5000);
                launch.LoginAsGuest(returning: true);

                // An online login: the ready popup's helpers are the server's other players and the game's own.
                launch.Relaunch();
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/LoginButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 600), launch.Host.Show());
                launch.Host.Frames(30);
                if (launch.PopupOpen("NoticePopupPanel")) launch.Host.Press("NoticePopupPanel/CloseButton");
                launch.OpenReadyPopup();
                var rows = Object.FindObjectsOfType<Telreto.FxR.GUI.PartyItemController>().Where(r => r.gameObject.activeInHierarchy).ToList();
                // Rows whose UserId starts with T3_ must be present; the rival's row must be T4_
                // followed by the UID Rival returned.
                Assert.Contains(rows, r => r.FriendModel.UserId.StartsWith("T3_"));
                rows.Single(r => r.FriendModel.UserId == "T4_" + rival).gameObject.SendMessage("OnClick");
                launch.Host.Frames(30);
                Assert.Equal("T4_" + rival, ModelManager.Instance.SettingStorage.SelectedFriend);
                launch.StartRun();
                launch.RunToTheResultPage();

                // No extra wait here, since RunToTheResultPage has already run 400 frames on the
                // result page.
                Assert.True(launch.PopupOpen("AlertPopupPanel"), launch.Host.Show());
                Assert.Equal("Add Rival as a friend?", AlertMessage());
                PressAlertOk(launch);

                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("A friend request was sent to Rival.", AlertMessage());
                // After OK, the server's FriendList for the rival with FriendType 5 must hold
                // exactly one entry.
                var invites = Post(launch, "ReqFriendInfoProcessor", "{\"UID\":" + rival + ",\"FriendType\":5}")["FriendList"] as System.Collections.ArrayList;
                Assert.Single(invites);
            }
        }
    }
}
