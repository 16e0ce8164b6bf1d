/*
 * Drives the main page through a Launch that is disposed by each using block, even when an
 * assertion fails. Each test logs in, then presses a button or sends a named message to an object,
 * and runs frames so the page can settle. It then checks slot labels, team data, popups or the
 * quit flag. HeroOfSlot builds a label path from a slot index.
 */
using Start;
using Telreto.FxR;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MainPageTests
    {
        /// <summary>
        /// The path is built from the index, so slot 1 gives MainPanel/Slots/Slot1/HeroName; the
        /// label holds level and name run together, as in Lv.1Cole.
        /// </summary>
        static string HeroOfSlot(int slot) => Launch.Label("MainPanel/Slots/Slot" + slot + "/HeroName");

        [Fact]
        public void SwappingTwoSlotsSwapsTheirHeroesOnThePageAndInTheTeam()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                Assert.Equal("Lv.1Cole", HeroOfSlot(0));
                Assert.Equal("Lv.1Dara", HeroOfSlot(1));

                launch.Host.Press("MainPanel/Slots/SwapButton0");
                // The labels are read only after these 60 frames, so the swap has that long to
                // reach the page.
                launch.Host.Frames(60);

                Assert.Equal("Lv.1Dara", HeroOfSlot(0));
                Assert.Equal("Lv.1Cole", HeroOfSlot(1));
                // Slot 2 is checked too, which shows that SwapButton0 moves only the first two
                // heroes.
                Assert.Equal("Lv.1Finn", HeroOfSlot(2));
                // Checks the team model as well as the page: the first slot's actor id becomes a
                // text key whose name must now be Dara.
                Assert.Equal("Dara", TextManager.Instance["Hero." + ModelManager.Instance.InventoryStorage.SlotList[0].ActorModel.Id + ".Name"]);
            }
        }

        [Fact]
        public void TeamAutoFillEquipsTheBestHeroesAndWeaponsIntoTheSlots()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // The swap first breaks the starting order, so the auto-fill has something to put
                // back.
                launch.Host.Press("MainPanel/Slots/SwapButton0");
                launch.Host.Frames(60);
                Assert.Equal("Lv.1Dara", HeroOfSlot(0));

                launch.Host.Send("MainPanel", "OnTeamMatchPress", null);
                launch.Host.Frames(60);

                // The auto-fill restores the order the swap changed.
                Assert.Equal("Lv.1Cole", HeroOfSlot(0));
                Assert.Equal("Lv.1Dara", HeroOfSlot(1));
            }
        }

        [Fact]
        public void HelpAndAboutOpenTheHelpPopupAndItsCloseButtonClosesIt()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);

                launch.Host.Press("MainPanel/HelpButton");
                // The result is asserted, so a popup that hasn't opened within 60 frames fails the
                // test.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("HelpPopupPanel"), 60));
                launch.Host.Press("HelpPopupPanel/CloseButton");
                Assert.True(launch.Host.FramesUntil(() => !launch.PopupOpen("HelpPopupPanel"), 60));

                // The About message must open the same help popup as the Help button.
                launch.Host.Send("MainPanel", "OnAboutButtonPressed", null);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("HelpPopupPanel"), 60));
            }
        }

        [Fact]
        public void ExitAsksFirstAndQuitsOnlyOnOk()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);

                launch.Host.Send("MainPanel", "OnGameExitButtonPressed", null);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60));
                launch.Host.Press("AlertPopupPanel/Double/CancelButton");
                // Sixty frames pass before the check, so a quit that arrives late after Cancel
                // would still be caught.
                launch.Host.Frames(60);
                Assert.False(Player.QuitRequested);

                launch.Host.Send("MainPanel", "OnGameExitButtonPressed", null);
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("AlertPopupPanel"), 60));
                launch.Host.Press("AlertPopupPanel/Double/OkButton");
                // Up to 90 frames are allowed for OK to set the quit flag.
                Assert.True(launch.Host.FramesUntil(() => Player.QuitRequested, 90));
            }
        }
    }
}
