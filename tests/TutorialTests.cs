/*
 * Xunit tests that run the game through a Launch host and check, step by step, which tutorial
 * phase TutorialManager reports and what text its tooltips show. Each test logs in as a guest and
 * sets user record flags before a relaunch, so the flags decide which tutorials count as done when
 * the main page is reached. It then presses buttons and waits a number of frames, or up to a frame
 * limit for a condition. Record and Phase read the shared singletons on every access. Ending a
 * tutorial sets its record flag to 1. While a step runs, a blocked button's UIButtonMessage
 * handler reads "TutorialBlock", and it gets its own handler back once the tutorial ends or is
 * skipped.
 */
using System;
using System.Collections;
using System.Linq;
using Start;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// An expression-bodied property, so each read goes through ModelManager again and sees the
        /// record loaded by the latest login, not one held from before a relaunch.
        /// </summary>
        static SettingStorage.UserRecords Record => ModelManager.Instance.SettingStorage.UserRecord;

        /// <summary>
        /// Reads the manager's current phase type on every access, so asserts see the phase as it
        /// stands after the frames just run.
        /// </summary>
        static TutorialManager.PhaseType Phase => TutorialManager.Instance.currenPhaseType;

        /// <summary>
        /// A guest's first login (the opening page); then, with the first run's tutorial taken as played and the
        /// setup's records, the game starts again and logs in to the main page.
        /// </summary>
        static void ToMainPage(Launch launch, Action setup = null)
        {
            // The first session is only used to create the guest and its record; the flags written
            // next take effect after the relaunch.
            launch.LoginAsGuest(returning: false);
            // Set before setup runs, so every test starts from a record where the first run's
            // tutorial is done and only the main page and later tutorials can trigger.
            Record.Tutorial_IngameNormal = 1;
            // Runs after the first login and before the relaunch, so the values it writes are in
            // place when the main page checks its tutorials after the next login.
            if (setup != null) setup();
            launch.Relaunch();
            launch.WaitForPage("Page/Login/LoginPanel");
            launch.Host.Press("LoginPanel/GuestButton");
            // FramesUntil gives up after 300 frames; on failure, Show() supplies the assert
            // message.
            Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
            launch.Host.Frames(30);
            // A notice popup is closed only when one is open, so the tutorial asserts that follow
            // do not depend on whether a notice appears after login.
            if (launch.PopupOpen("NoticePopupPanel")) launch.Host.Press("NoticePopupPanel/CloseButton");
            launch.Host.Frames(5);
        }

        /// <summary>The main page built again, as coming back from a run's result does; its tutorial check runs again.</summary>
        static void ReopenMainPage(Launch launch)
        {
            // The "result" ConfigData builds the page again the way a run's result does, so the
            // main page's tutorial check runs again on data changed since login.
            GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", new PopupEntityMetaData() { ConfigData = "result" });
            launch.Host.Frames(30);
            if (launch.PopupOpen("NoticePopupPanel")) launch.Host.Press("NoticePopupPanel/CloseButton");
            launch.Host.Frames(5);
        }

        /// <summary>The text of the open tooltip of that kind, or null when none is open.</summary>
        static string Tooltip(string kind) => GameHost.Find(kind + "/Label")?.GetComponent<UILabel2>().text;

        /// <summary>
        /// With both main flags at 1, the main page starts neither MAIN_2 nor MAIN_1, as the tests
        /// show: with no flag it enters MAIN_2, with only Main2 set it enters MAIN_1.
        /// </summary>
        static void MainTutorialsDone()
        {
            Record.Tutorial_Main1 = 1;
            Record.Tutorial_Main2 = 1;
        }

        [Fact]
        public void TheNicknameStepComesFirstAndClosingItsPopupStartsTheTeamStep()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch);
                // With no main flag set, the nickname phase MAIN_2 is the one that runs first,
                // ahead of MAIN_1.
                Assert.Equal(TutorialManager.PhaseType.MAIN_2, Phase);
                Assert.Equal("First, pick the name other players will see.", Tooltip("CharacterTooltip"));

                // The nickname popup opens within 150 frames after the tooltip, without a press.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("NicknamePopupPanel2"), 150), launch.Host.Show());
                launch.Host.Type("NicknamePopupPanel2/Input", "Rover");
                launch.Host.Press("NicknamePopupPanel2/OkButton");
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("NicknamePopupPanel2"), 120), launch.Host.Show());
                // The typed name is saved, and OfflineManager reads it back.
                Assert.Equal("Rover", OfflineManager.Instance.LoadNickName());

                launch.Host.Frames(10);
                // After the popup closes, 10 frames are enough for the team step MAIN_1 to take
                // over.
                Assert.Equal(TutorialManager.PhaseType.MAIN_1, Phase);
                Assert.Equal("Welcome! This is your team.", Tooltip("CharacterTooltip"));
            }
        }

        [Fact]
        public void TheTeamStepPointsAtStartAndTheReadyPopupTakesOver()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, () => Record.Tutorial_Main2 = 1);
                Assert.Equal(TutorialManager.PhaseType.MAIN_1, Phase);
                Assert.Equal("Welcome! This is your team.", Tooltip("CharacterTooltip"));

                // Pressing the character tooltip's blocker closes it and moves on to the arrow
                // step that points at Start.
                launch.Host.Press("CharacterTooltip/Blocker");
                launch.Host.Frames(5);
                Assert.False(launch.PopupOpen("CharacterTooltip"));
                Assert.Equal("Tap Start to get ready for a run.", Tooltip("ArrowTooltip"));

                // Opening the ready popup switches the phase from MAIN_1 to NORMAL_READY.
                launch.OpenReadyPopup();
                Assert.Equal(TutorialManager.PhaseType.NORMAL_READY, Phase);
                Assert.Equal("Pick a friend to run with you.", Tooltip("ArrowTooltip"));
            }
        }

        [Fact]
        public void TheReadyStepsGoOnWithAFriendPickedAndEndAsTheRunStarts()
        {
            using (var launch = new Launch())
            {
                // Both main steps are done, so the main page has no phase; the ready step below
                // still shows because Tutorial_NormalReady is 0.
                ToMainPage(launch, MainTutorialsDone);
                Assert.Equal(TutorialManager.PhaseType.NONE, Phase);

                launch.OpenReadyPopup();
                Assert.Equal("Pick a friend to run with you.", Tooltip("ArrowTooltip"));
                var rows = GameHost.Find("ReadyPopupPanel/FriendList/List").GetComponentsInChildren<PartyItemController>();
                // Picks the first friend row whose UserId differs from the selected friend, so the
                // click changes the selection. SendMessage calls the row's OnClick directly.
                rows.First(r => r.FriendModel.UserId != ModelManager.Instance.SettingStorage.SelectedFriend).gameObject.SendMessage("OnClick");
                launch.Host.Frames(10);
                Assert.Equal("Buy boosters or upgrades here.", Tooltip("ArrowTooltip"));

                launch.Host.Press("ArrowTooltip/Blocker");
                launch.Host.Frames(5);
                Assert.Equal("Tap Start to begin!", Tooltip("ArrowTooltip"));

                // Starting the run ends the ready tutorial, so the phase is back to NONE and its
                // flag is recorded.
                launch.StartRun();
                Assert.Equal(TutorialManager.PhaseType.NONE, Phase);
                Assert.Equal(1, Record.Tutorial_NormalReady);
            }
        }

        [Fact]
        public void OnceHellModeOpensTheReadyPopupShowsItsStepAndTheHellStartLeadsToTheHellRunTutorial()
        {
            using (var launch = new Launch())
            {
                // With the normal ready step done and BestStage at 5, the ready popup enters
                // HELLMODE_READY instead of NORMAL_READY.
                ToMainPage(launch, () => { MainTutorialsDone(); Record.Tutorial_NormalReady = 1; Record.BestStage = 5; });

                launch.OpenReadyPopup();
                Assert.Equal(TutorialManager.PhaseType.HELLMODE_READY, Phase);
                Assert.Equal("Hell mode is open! Survive as long as you can.", Tooltip("ArrowTooltip"));

                // Pressing the hell start moves straight on to the in-game hell phase and records
                // the hell ready flag.
                launch.Host.Press("ReadyPopupPanel/StartButtons/HellButton");
                launch.Host.Frames(5);
                Assert.Equal(TutorialManager.PhaseType.IN_GAME_HELL, Phase);
                Assert.Equal(1, Record.Tutorial_HellReady);
            }
        }

        [Fact]
        public void TheSummonButtonEndsTheSummonStepAndTheSummonBoardStartsTheShopTutorial()
        {
            using (var launch = new Launch())
            {
                // NormalPlayCount 2 with both main steps done makes the main page enter
                // MAIN_Gotcha, the step that points at the summon button.
                ToMainPage(launch, () => { MainTutorialsDone(); Record.NormalPlayCount = 2; });
                launch.Host.Press("BottomBar/Hidable/GotchaButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Gotcha/GotchaPanel", 300), launch.Host.Show());
                launch.Host.Frames(10);

                // Pressing summon both recorded Tutorial_Main_Gotcha and let the summon page start
                // its own SHOP phase.
                Assert.Equal(TutorialManager.PhaseType.SHOP, Phase);
                Assert.Equal(1, Record.Tutorial_Main_Gotcha);
                Assert.Equal("This is the summon board: heroes and weapons wait on its boards.", Tooltip("CharacterTooltip"));
                launch.Host.Press("CharacterTooltip/Blocker");
                launch.Host.Frames(5);
                Assert.Equal("Refresh the board once for free.", Tooltip("ArrowTooltip"));
                // The refresh button the arrow points at keeps its own handler, so the step can be
                // done by pressing it.
                Assert.Equal("OnRefresh2ButtonPressed", GameHost.Find("GotchaPanel/Refresh2Button").GetComponent<UIButtonMessage>().functionName);
            }
        }

        [Fact]
        public void TheSummonShopsTutorialLeadsThroughAFreeHeroSummonToItsResult()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, MainTutorialsDone);
                // The hero count is taken before the free summon, so the check after it shows
                // exactly one hero added.
                int heroes = ModelManager.Instance.InventoryStorage.Actors.Count;
                // The summon info popup is opened directly; its Go button leads to the summon shop
                // page.
                GUIController.Instance.OpenEntityPopup("Popup/SummonInfoPopup/SummonInfoPopPanel");
                launch.Host.Frames(5);
                launch.Host.Press("SummonInfoPopPanel/GoButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Gotcha/GotchaNewPanel", 300), launch.Host.Show());
                launch.Host.Frames(10);

                Assert.Equal(TutorialManager.PhaseType.SHOP, Phase);
                Assert.Equal("This is the summon shop: call new heroes and weapons here.", Tooltip("CharacterTooltip"));
                launch.Host.Press("CharacterTooltip/Blocker");
                launch.Host.Frames(5);
                Assert.Equal("Tap the gold hero summon: your first one is free.", Tooltip("ArrowTooltip"));

                launch.Host.Press("GotchaNewPanel/High/CharacterButton");
                // Waits for both the buy popup and its arrow text, since the arrow step moves on
                // only once the popup is shown.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaBuyPopupPanel") && Tooltip("ArrowTooltip") == "Tap here to summon one hero.", 60), launch.Host.Show());
                launch.Host.Press("GotchaBuyPopupPanel/Rows/BuyButton1");
                // Buying shows an alert that must be confirmed before the summon result opens.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                launch.Host.Press("AlertPopupPanel/Single/OkButton");

                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("GotchaResultPopupPanel") && launch.PopupOpen("CharacterTooltip"), 300), launch.Host.Show());
                Assert.Equal("Here is your new hero!", Tooltip("CharacterTooltip"));
                Assert.Equal(heroes + 1, ModelManager.Instance.InventoryStorage.Actors.Count);
                // The result step ends by itself within 150 frames, with no press, and records
                // Tutorial_Gotcha.
                Assert.True(launch.Host.FramesUntil(() => Phase == TutorialManager.PhaseType.NONE, 150), launch.Host.Show());
                Assert.False(launch.PopupOpen("CharacterTooltip"));
                Assert.Equal(1, Record.Tutorial_Gotcha);
            }
        }

        [Fact]
        public void ABlockedButtonAsksToQuitTheTutorialCancelGoesOnAndOkSkipsItAndPressesTheButton()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, () => { MainTutorialsDone(); Record.NormalPlayCount = 2; });
                // MAIN_Gotcha is running, so the help button outside the step is blocked.
                Assert.Equal(TutorialManager.PhaseType.MAIN_Gotcha, Phase);

                // Pressing a blocked button does not run its action; it asks whether to skip the
                // tutorial.
                launch.Host.Press("MainPanel/HelpButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                Assert.Equal("Skip this tutorial?", Launch.Label("AlertPopupPanel/Message"));
                // Cancel keeps the step and its arrow, and the help popup stays closed.
                launch.Host.Press("AlertPopupPanel/Double/CancelButton");
                launch.Host.Frames(30);
                Assert.False(launch.PopupOpen("HelpPopupPanel"));
                Assert.Equal(TutorialManager.PhaseType.MAIN_Gotcha, Phase);
                Assert.Equal("Tap Summon to call new heroes and weapons.", Tooltip("ArrowTooltip"));

                launch.Host.Press("MainPanel/HelpButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60), launch.Host.Show());
                // OK ends the tutorial and the original press then goes through, opening the help
                // popup.
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("HelpPopupPanel"), 60), launch.Host.Show());
                Assert.Equal(TutorialManager.PhaseType.NONE, Phase);
                Assert.False(launch.PopupOpen("ArrowTooltip"));
                // Skipping gives the blocked button its own handler back.
                Assert.Equal("OnHelpButtonPressed", GameHost.Find("MainPanel/HelpButton").GetComponent<UIButtonMessage>().functionName);
            }
        }

        [Fact]
        public void WithFiveHeroesTheForgeStepPointsAtTheForgeButton()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, MainTutorialsDone);
                // A new guest starts with three heroes; the two added next bring the count to
                // five.
                Assert.Equal(3, ModelManager.Instance.InventoryStorage.Actors.Count);
                // Cache.Apply adds the two characters to the inventory without going through a run
                // or a summon.
                ApiManager.Instance.Cache.Apply(new Hashtable(), new ArrayList
                {
                    OfflineManager.Instance.MakeCharacter("Hero_1", 1), OfflineManager.Instance.MakeCharacter("Hero_2", 1)
                }, null);

                // The main page checks hero count only when it is built, so it is opened again to
                // reach MAIN_Buildup.
                ReopenMainPage(launch);
                Assert.Equal(TutorialManager.PhaseType.MAIN_Buildup, Phase);
                Assert.Equal("You have five heroes now: tap Forge to make them stronger.", Tooltip("ArrowTooltip"));
                // The Forge button the arrow points at keeps its own handler.
                Assert.Equal("OnReinforceComposePressed", GameHost.Find("BottomBar/Hidable/ReinforceButton").GetComponent<UIButtonMessage>().functionName);
            }
        }

        [Fact]
        public void TheEquipPopupsTutorialPointsAtEquipAndEquippingEndsItAndGivesTheButtonsBack()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, MainTutorialsDone);
                // The first slot's character button opens the inventory popup, which starts the
                // INVEN phase.
                launch.Host.Press("MainPanel/Slots/Slot0/CharacterButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Popup/InventoryPopup/InventoryPopupPanel", 120), launch.Host.Show());
                launch.Host.Frames(10);

                Assert.Equal(TutorialManager.PhaseType.INVEN, Phase);
                Assert.Equal("Pick a hero from the list for this slot.", Tooltip("CharacterTooltip"));
                launch.Host.Press("CharacterTooltip/Blocker");
                launch.Host.Frames(5);
                Assert.Equal("Tap Equip to put the hero in your team.", Tooltip("ArrowTooltip"));
                // During the equip step the sell button is blocked, its handler swapped for
                // TutorialBlock.
                Assert.Equal("TutorialBlock", GameHost.Find("InventoryPopupPanel/Popup/Buttons/SellButton").GetComponent<UIButtonMessage>().functionName);

                // Equipping ends the tutorial, records Tutorial_Inventory and gives the sell
                // button its handler back.
                launch.Host.Press("InventoryPopupPanel/Popup/Buttons/EquipButton");
                launch.Host.Frames(30);
                Assert.Equal(TutorialManager.PhaseType.NONE, Phase);
                Assert.Equal(1, Record.Tutorial_Inventory);
                Assert.False(launch.PopupOpen("ArrowTooltip"));
                Assert.Equal("OnSellButtonPressed", GameHost.Find("InventoryPopupPanel/Popup/Buttons/SellButton").GetComponent<UIButtonMessage>().functionName);
            }
        }

        [Fact]
        public void TheTeamPagesTutorialShowsItsStepAndEndsByItself()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, MainTutorialsDone);
                // The team page starts the INVEN phase with a single step that ends on its own
                // within 150 frames.
                launch.Host.Press("BottomBar/Hidable/TeamSettingButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Inventory/InventoryPanel", 120), launch.Host.Show());
                launch.Host.Frames(10);

                Assert.Equal(TutorialManager.PhaseType.INVEN, Phase);
                Assert.Equal("This is your team: choose a hero and a weapon for each slot here.", Tooltip("CharacterTooltip"));
                Assert.True(launch.Host.FramesUntil(() => Phase == TutorialManager.PhaseType.NONE, 150), launch.Host.Show());
                Assert.False(launch.PopupOpen("CharacterTooltip"));
                Assert.Equal(1, Record.Tutorial_Inventory);
            }
        }

        [Fact]
        public void TheForgesTutorialGoesOnWhenTheComposeTabOpensAndThenEnds()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, MainTutorialsDone);
                launch.Host.Press("BottomBar/Hidable/ReinforceButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/ReinforceCompose/ReinforceComposePanel", 120), launch.Host.Show());
                launch.Host.Frames(10);

                // The forge page starts REINFORCE; its arrow step waits for the Compose tab to be
                // opened.
                Assert.Equal(TutorialManager.PhaseType.REINFORCE, Phase);
                Assert.Equal("This is the forge: reinforce an item by using another one as material.", Tooltip("CharacterTooltip"));
                launch.Host.Press("CharacterTooltip/Blocker");
                launch.Host.Frames(5);
                Assert.Equal("Open the Compose tab to see how to combine two items.", Tooltip("ArrowTooltip"));

                // Opening the Compose tab moves on to the last step, which ends on its own and
                // records Tutorial_Reinforce.
                launch.Host.Press("ReinforceComposePanel/Page/Tabs/Tab2");
                launch.Host.Frames(5);
                Assert.Equal("Compose two items at their highest level to make one of a higher rank.", Tooltip("CharacterTooltip"));
                Assert.True(launch.Host.FramesUntil(() => Phase == TutorialManager.PhaseType.NONE, 150), launch.Host.Show());
                Assert.Equal(1, Record.Tutorial_Reinforce);
            }
        }

        [Fact]
        public void TheQuestStepLeadsToTheQuestPageWhoseTutorialGoesOnWithTheClaimAndTheAchievementTab()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, MainTutorialsDone);
                // The active daily quest's goal reached, as a run reports it.
                var daily = ModelManager.Instance.QuestStorage.QuestDictionary.Values.First(q => q.Type == QuestType.Quest && q.QuestActivated);
                // Each objective of the active daily quest is stored at its target value, so one
                // daily reward becomes ready to claim.
                foreach (var objective in daily.Objective)
                    ModelManager.Instance.QuestStorage.StoreQuestObject(objective.Key, objective.Value.TargetValue);
                Assert.Equal(1, ModelManager.Instance.QuestStorage.GetStandbyPay(QuestType.Quest));
                // The main page enters MAIN_Quest only after reopening, since its check runs when
                // the page is built.
                ReopenMainPage(launch);
                Assert.Equal(TutorialManager.PhaseType.MAIN_Quest, Phase);

                launch.Host.Press("BottomBar/Hidable/QuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Quest/QuestPanel", 120), launch.Host.Show());
                launch.Host.Frames(10);
                // The quest page's tutorial runs under the RESULT phase type and records
                // Tutorial_Result.
                Assert.Equal(TutorialManager.PhaseType.RESULT, Phase);
                Assert.Equal("Tap Claim to take your quest reward.", Tooltip("ArrowTooltip"));

                // Claiming moves the arrow to the achievement tab, and the step counter reads 1.
                launch.Host.Press("QuestItem(Clone)/SucceedButton");
                Assert.True(launch.Host.FramesUntil(() => Tooltip("ArrowTooltip") == "Achievements give rewards too: open their tab.", 60), launch.Host.Show());
                Assert.Equal(1, TutorialManager.Instance.currentPhase);

                // Opening the achievement tab shows the last step, which ends on its own.
                launch.Host.Press("QuestPanel/Tabs/Tab2");
                launch.Host.Frames(5);
                Assert.Equal("Claim an achievement's reward here whenever you reach its goal.", Tooltip("CharacterTooltip"));
                Assert.True(launch.Host.FramesUntil(() => Phase == TutorialManager.PhaseType.NONE, 150), launch.Host.Show());
                Assert.Equal(1, Record.Tutorial_Result);
            }
        }

        [Fact]
        public void ATutorialOnceShownIsClearedAndARelaunchDoesNotShowItAgain()
        {
            using (var launch = new Launch())
            {
                ToMainPage(launch, () => { MainTutorialsDone(); Record.NormalPlayCount = 2; });
                Assert.Equal(TutorialManager.PhaseType.MAIN_Gotcha, Phase);

                // Relaunching right after MAIN_Gotcha is shown, with none of its steps done.
                launch.Relaunch();
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300), launch.Host.Show());
                launch.Host.Frames(30);

                // The flag is set once the step is shown, not when it is finished, so after the
                // relaunch no phase starts and no tooltip opens.
                Assert.Equal(1, Record.Tutorial_Main_Gotcha);
                Assert.Equal(TutorialManager.PhaseType.NONE, Phase);
                Assert.False(launch.PopupOpen("ArrowTooltip"));
                Assert.False(launch.PopupOpen("CharacterTooltip"));
            }
        }
    }
}
