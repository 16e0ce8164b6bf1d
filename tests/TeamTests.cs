/*
 * Drives the running game through its UI to check the team and forge features. Each test opens a
 * Launch in a using block and logs in as a returning guest. It then presses objects by their
 * hierarchy paths and lets frames pass. Afterwards it asserts on shown labels, on the in-memory
 * inventory held by ModelManager, and on the save tables held by OfflineManager. The static
 * helpers find heroes and weapons by their shown names through TextManager, read what each slot
 * holds, and tap list rows. Some tests edit the save tables directly, write them with
 * SaveOfflieData and log in again so the game loads the edited save.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Start;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The team and forge jobs: the equip panel, the team page, selling, training, option change, reinforce and
    /// compose, the guidebook and another player's team.
    /// </summary>
    public class TeamTests
    {
        /// <summary>
        /// Expression-bodied, so each call reads ModelManager.Instance again; after LoginAgain the
        /// helpers see the reloaded storage rather than a stale reference.
        /// </summary>
        static InventoryStorage Inventory => ModelManager.Instance.InventoryStorage;

        /// <summary>
        /// Matches the localized "Hero.&lt;Id&gt;.Name" text against the name. First throws when
        /// nothing matches, which fails the test. With duplicate names, such as the extra Dara
        /// copies added by SaveTwoMaxedHeroes, it returns the earliest in list order, so tests that
        /// need one exact copy use GetActorByKey instead.
        /// </summary>
        static ActorModel Actor(string name) =>
            Inventory.Actors.First(a => TextManager.Instance["Hero." + a.Id + ".Name"] == name);

        /// <summary>
        /// Same lookup as Actor, over the weapon list and the "Weapon.&lt;Id&gt;.Name" texts.
        /// </summary>
        static WeaponModel Weapon(string name) =>
            Inventory.Weapons.First(w => TextManager.Instance["Weapon." + w.Id + ".Name"] == name);

        /// <summary>
        /// The slot index is zero-based: index 0 is shown as "Slot 1" in the equip panel, and index
        /// 2 is the team page's "Slot3" button. Returns null for an empty slot, so tests can use
        /// Assert.Null.
        /// </summary>
        static string SlotHero(int slot)
        {
            var actor = Inventory.SlotList[slot].ActorModel;
            return actor == null ? null : TextManager.Instance["Hero." + actor.Id + ".Name"];
        }

        static string SlotWeapon(int slot)
        {
            // A slot without a weapon yields null here, the same null that the unequip and
            // no-weapon tests expect.
            var weapon = Inventory.SlotList[slot].WeaponModel;
            return weapon == null ? null : TextManager.Instance["Weapon." + weapon.Id + ".Name"];
        }

        /// <summary>The saved slot list's entry, as the save keeps it.</summary>
        static long SavedIdx(int slot, string key) =>
            Convert.ToInt64(((OfflineManager.Instance.SlotData["SlotList"] as ArrayList)[slot] as Hashtable)[key].ToString());

        /// <summary>Presses the list row that shows the model, as the player taps it.</summary>
        static void PressRow(Launch launch, ModelBase model)
        {
            // Only rows active in the hierarchy count, so rows in a hidden tab or a closed list
            // are never matched. The model is compared by reference, so the argument must come
            // from the current inventory, for example through Actor or Weapon after the latest
            // login.
            var row = Object.FindObjectsOfType<InventoryItemController>()
                .First(r => r.gameObject.activeInHierarchy && (r.ActorModel == model || r.WeaponModel == model));
            // SendMessage calls OnClick on whichever component of the row defines it.
            // DontRequireReceiver keeps a row without a receiver from raising an error.
            row.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            // A row press only changes the selection, so it gets fewer frames than a button press.
            launch.Host.Frames(10);
        }

        /// <summary>
        /// Reads the message of the alert popup that is currently open; tests call it straight
        /// after the press that should raise the alert.
        /// </summary>
        static string AlertMessage() => Launch.Label("AlertPopupPanel/Message");

        /// <summary>
        /// Defaults to 30 frames. Callers pass 60 when the press changes the page, opens a popup,
        /// or commits a purchase or an equip.
        /// </summary>
        static void Press(Launch launch, string path, int frames = 30)
        {
            launch.Host.Press(path);
            launch.Host.Frames(frames);
        }

        /// <summary>
        /// The main page's hero button of the slot opens the equip panel; its first press meets the equip tutorial,
        /// which the player skips (the skip presses the button again).
        /// </summary>
        static void OpenEquipPanel(Launch launch, int slot)
        {
            // The hero button needs 60 frames before the inventory popup counts as the current
            // page.
            Press(launch, "MainPanel/Slots/Slot" + slot + "/CharacterButton", 60);
            Assert.Equal("Popup/InventoryPopup/InventoryPopupPanel", launch.PagePath);
            Press(launch, "InventoryPopupPanel/Popup/Tabs/CharacterTab");
            // The tutorial alert appears only on the first visit, so it is dismissed only when it
            // is open. Its OK press is the skip.
            if (launch.PopupOpen("AlertPopupPanel")) Press(launch, "AlertPopupPanel/Double/OkButton");
        }

        [Fact]
        public void TheMainPagesHeroButtonOpensTheEquipPanelWhereAHeroAndAWeaponGoIntoTheSlotOrLeaveIt()
        {
            using (var launch = new Launch())
            {
                // A returning guest starts from the existing save: Cole in the first slot and Finn
                // and Dara in the inventory, as later assertions show.
                launch.LoginAsGuest(returning: true);
                OpenEquipPanel(launch, 0);
                // Slot index 0 is titled "Slot 1".
                Assert.Equal("Slot 1", Launch.Label("InventoryPopupPanel/Popup/Title"));

                PressRow(launch, Actor("Finn"));
                // Finn is not in this slot, so the button reads Equip.
                Assert.Equal("Equip", Launch.Label("Buttons/EquipButton/Label"));
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                Assert.Equal("Finn", SlotHero(0));
                // The save stores the hero's inventory key, a numeric string parsed here, under
                // "CharactorIdx" in the slot's entry.
                Assert.Equal(long.Parse(Actor("Finn").InventoryKey), SavedIdx(0, "CharactorIdx"));

                Press(launch, "InventoryPopupPanel/Popup/Tabs/WeaponTab");
                PressRow(launch, Weapon("Spear"));
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                Assert.Equal("Spear", SlotWeapon(0));

                // The slot's own weapon again: the button unequips it.
                PressRow(launch, Weapon("Spear"));
                // Picking the weapon the slot already holds turns the button into Unequip.
                Assert.Equal("Unequip", Launch.Label("Buttons/EquipButton/Label"));
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                Assert.Null(SlotWeapon(0));
                // An empty weapon slot is saved as -1.
                Assert.Equal(-1, SavedIdx(0, "WeaponIdx"));

                Press(launch, "TopBar/MainButton", 60);
                // The main page joins level and name with no space ("Lv.1Finn"), while popups show
                // "Lv.2 Cole".
                Assert.Equal("Lv.1Finn", Launch.Label("MainPanel/Slots/Slot0/HeroName"));
            }
        }

        [Fact]
        public void TheTeamPageFocusesASlotEquipsIntoItAndAutoTeamRefillsTheTeam()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                // The team page opens focused on the first slot, whose hero is Cole.
                Press(launch, "BottomBar/Hidable/TeamSettingButton", 60);
                Assert.Equal("Page/Inventory/InventoryPanel", launch.PagePath);
                Assert.Equal("Lv.1Cole", Launch.Label("InventoryPanel/Page/Actor/ActorName"));

                Press(launch, "InventoryPanel/Page/Team/Slot3");
                // The first tap on a slot can raise the same tutorial alert as the equip panel.
                if (launch.PopupOpen("AlertPopupPanel")) Press(launch, "AlertPopupPanel/Double/OkButton");
                PressRow(launch, Actor("Cole"));
                Press(launch, "InventoryPanel/Page/Buttons/EquipButton", 60);
                // Cole is put into the third slot (index 2).
                Assert.Equal("Cole", SlotHero(2));

                // Auto team reorders the whole team: Cole comes back to index 0 with the Short
                // Sword.
                Press(launch, "InventoryPanel/Page/Team/TeamMatchButton", 60);
                Assert.Equal("Cole", SlotHero(0));
                Assert.Equal("Short Sword", SlotWeapon(0));
            }
        }

        [Fact]
        public void AnEmptySlotShowsEmptyAndAutoTeamFillsEverySlotWithAWeaponOrNone()
        {
            using (var launch = new Launch())
            {
                // Slot 3 emptied, and one weapon sold: three heroes, two weapons.
                launch.LoginAsGuest(returning: true);
                OpenEquipPanel(launch, 2);
                Press(launch, "InventoryPopupPanel/Popup/Tabs/WeaponTab");
                // Pressing Equip with the slot's own weapon preselected unequips it, which leaves
                // the Dagger free to sell.
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                PressRow(launch, Weapon("Dagger"));
                Press(launch, "InventoryPopupPanel/Popup/Buttons/SellButton");
                // The Double alert asks for confirmation; OK sells the Dagger and leaves two
                // weapons.
                Press(launch, "AlertPopupPanel/Double/OkButton", 60);
                Press(launch, "InventoryPopupPanel/Popup/Tabs/CharacterTab");
                // On the hero tab, the same press removes slot index 2's hero, leaving the slot
                // empty.
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                Press(launch, "TopBar/MainButton", 60);

                Press(launch, "BottomBar/Hidable/TeamSettingButton", 60);
                Press(launch, "InventoryPanel/Page/Team/Slot3");
                // An empty slot shows blank labels here, not a placeholder word.
                Assert.Equal("", Launch.Label("InventoryPanel/Page/Actor/ActorName"));
                Assert.Equal("", Launch.Label("InventoryPanel/Page/Actor/WeaponName"));
                // Equip with nothing picked leaves the team as it is.
                Press(launch, "InventoryPanel/Page/Buttons/EquipButton", 60);
                Assert.Null(SlotHero(2));
                Assert.Equal("Cole", SlotHero(0));

                Press(launch, "InventoryPanel/Page/Team/TeamMatchButton", 60);
                // Nulls are dropped before counting, so three distinct heroes means every slot got
                // a hero and none was used twice. Two distinct weapons matches the two weapons
                // left after the sale, so one slot stays without a weapon.
                Assert.Equal(3, new[] { SlotHero(0), SlotHero(1), SlotHero(2) }.Where(h => h != null).Distinct().Count());
                Assert.Equal(2, new[] { SlotWeapon(0), SlotWeapon(1), SlotWeapon(2) }.Where(w => w != null).Distinct().Count());

                // The main page's auto team, with slot 3 emptied again.
                Press(launch, "TopBar/MainButton", 60);
                OpenEquipPanel(launch, 2);
                // Clears slot index 2's hero again, so the main page's auto team starts from an
                // emptied slot as well.
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                Assert.Null(SlotHero(2));
                Press(launch, "TopBar/MainButton", 60);
                // Calls the main panel's handler by message, the same handler its auto-team button
                // would run.
                launch.Host.Send("MainPanel", "OnTeamMatchPress", null);
                launch.Host.Frames(60);
                Assert.Equal(3, new[] { SlotHero(0), SlotHero(1), SlotHero(2) }.Where(h => h != null).Distinct().Count());
                // No element in the shown hierarchy may still read "Empty" after the refill.
                Assert.DoesNotContain("Empty", launch.Host.Show());
            }
        }

        [Fact]
        public void WithoutWeaponsAutoTeamRanksTheHeroesWithTheirOwnOptions()
        {
            using (var launch = new Launch())
            {
                // A save without weapons: Cole (attack 20, Step 10) and Dara (attack 18, Evade 15), each scored alone.
                launch.LoginAsGuest(returning: true);
                ((ArrayList)OfflineManager.Instance.WeaponInventory["WeaponInventory"]).Clear();
                foreach (Hashtable slot in (ArrayList)OfflineManager.Instance.SlotData["SlotList"]) slot["WeaponIdx"] = -1;
                OfflineManager.Instance.SaveOfflieData("WeaponInventory.json", OfflineManager.Instance.WeaponInventory);
                OfflineManager.Instance.SaveOfflieData("Slot.json", OfflineManager.Instance.SlotData);
                launch.LoginAgain();

                Press(launch, "BottomBar/Hidable/TeamSettingButton", 60);
                Press(launch, "InventoryPanel/Page/Team/TeamMatchButton", 60);
                // The ranking is Dara first (attack 18 with Evade 15), then Cole (attack 20 with
                // Step 10), then Finn. Each hero is scored with only its own option.
                Assert.Equal(new[] { "Dara", "Cole", "Finn" }, new[] { SlotHero(0), SlotHero(1), SlotHero(2) });
                // new string[3] is three nulls, so no slot may hold a weapon.
                Assert.Equal(new string[3], new[] { SlotWeapon(0), SlotWeapon(1), SlotWeapon(2) });
            }
        }

        [Fact]
        public void SellingRefusesAnItemInTheTeamAndSellsAFreeOneForRubies()
        {
            using (var launch = new Launch())
            {
                // Starts with 5 rubies so the sale's payout can be checked exactly.
                launch.LoginAsGuest(returning: true, ruby: 5);
                OpenEquipPanel(launch, 2);
                Press(launch, "InventoryPopupPanel/Popup/Tabs/WeaponTab");

                // Slot index 2's weapon is preselected, and it is in the team, so the sale is
                // refused.
                Press(launch, "InventoryPopupPanel/Popup/Buttons/SellButton");
                Assert.Equal("An item in your team cannot be sold.", AlertMessage());
                // The refusal uses the single-button alert.
                Press(launch, "AlertPopupPanel/Single/OkButton");

                // Unequip first so the Dagger is no longer in the team.
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                Assert.Null(SlotWeapon(2));
                var dagger = Weapon("Dagger");
                PressRow(launch, dagger);
                Press(launch, "InventoryPopupPanel/Popup/Buttons/SellButton");
                // The confirmation quotes the weapon's own Price.
                Assert.Equal("Sell Dagger for " + dagger.Price + " rubies?", AlertMessage());
                Press(launch, "AlertPopupPanel/Double/OkButton", 60);

                // The payout is added to the starting 5: with a price of 30, Ruby becomes 35.
                Assert.Equal(5 + dagger.Price, OfflineManager.Instance.Ruby);
                Assert.Equal(2, Inventory.Weapons.Count);
                Assert.DoesNotContain(Inventory.Weapons, w => w.InventoryKey == dagger.InventoryKey);
                // The count label shows the weapons left over the capacity: 2 of 20.
                Assert.Equal("2/20", Launch.Label("InventoryPopupPanel/Popup/MaxSize"));
            }
        }

        [Fact]
        public void TrainingLevelsTheHeroUpAndShowsTheUpgradePopup()
        {
            using (var launch = new Launch())
            {
                // With 1000 rubies and a training price of 200, 800 must remain after one level.
                launch.LoginAsGuest(returning: true, ruby: 1000);
                OpenEquipPanel(launch, 0);
                Press(launch, "InventoryPopupPanel/Popup/Buttons/TrainButton");
                Assert.Equal("Cole", Launch.Label("TrainPopupPanel/Name"));
                Assert.Equal("x 200", Launch.Label("TrainPopupPanel/Price"));

                Press(launch, "TrainPopupPanel/OkButton", 60);
                // Show() is the failure message, so a missing popup reports the whole shown
                // hierarchy.
                Assert.True(launch.PopupOpen("GotchaPopupPanel"), launch.Host.Show());
                Assert.Equal("Lv.2 Cole", Launch.Label("GotchaPopupPanel/ItemName"));
                Assert.Equal(2, Actor("Cole").Level);
                Assert.Equal(800, OfflineManager.Instance.Ruby);
            }
        }

        [Fact]
        public void TrainingRefusesWithoutRubiesAndAtTheHighestLevel()
        {
            using (var launch = new Launch())
            {
                // 100 rubies is below the 200 training price.
                launch.LoginAsGuest(returning: true, ruby: 100);
                OpenEquipPanel(launch, 0);
                Press(launch, "InventoryPopupPanel/Popup/Buttons/TrainButton");
                Press(launch, "TrainPopupPanel/OkButton", 60);
                Assert.Equal("You need more rubies. Go to the shop?", AlertMessage());
                // The refused training leaves the level unchanged.
                Assert.Equal(1, Actor("Cole").Level);
                Press(launch, "AlertPopupPanel/Double/OkButton", 60);
                // OK on the refusal alert opens the shop.
                Assert.True(launch.PopupOpen("ShopPopupPanel"), launch.Host.Show());
                Press(launch, "ShopPopupPanel/CloseButton");

                // Large enough funds that only the level cap can stop the training loop.
                OfflineManager.Instance.Ruby = 100000;
                OfflineManager.Instance.Crystal = 100000;
                // Each round trains once and closes the result popup. The loop ends as soon as any
                // alert stays open, which should be the level-cap refusal. The cap of 40 rounds
                // makes a missing refusal end the loop and fail the assertion instead of hanging
                // the test.
                for (int i = 0; i < 40 && !launch.PopupOpen("AlertPopupPanel"); i++)
                {
                    Press(launch, "InventoryPopupPanel/Popup/Buttons/TrainButton");
                    if (launch.PopupOpen("TrainPopupPanel")) Press(launch, "TrainPopupPanel/OkButton", 60);
                    if (launch.PopupOpen("GotchaPopupPanel")) Press(launch, "GotchaPopupPanel/OKButton");
                }
                Assert.Equal("This item is already at its highest level.", AlertMessage());
                Assert.True(Actor("Cole").isMaxLevel);
            }
        }

        [Fact]
        public void OptionChangeRollsNewSkillsForCrystalsAndRefusesWithoutThem()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OpenEquipPanel(launch, 0);
                Press(launch, "InventoryPopupPanel/Popup/Buttons/ChangeOptionButton");
                // Cole's one option is Step.
                Assert.Equal("Step", Launch.Label("OpChangePopupPanel/OpInfoOnly/Name"));
                Press(launch, "OpChangePopupPanel/OkButton", 60);
                // At the starting crystal amount the change is refused.
                Assert.Equal("You need more crystals. Go to the shop?", AlertMessage());
                // Cancel closes the alert without opening the shop.
                Press(launch, "AlertPopupPanel/Double/CancelButton");

                OfflineManager.Instance.Crystal = 10;
                // The price is read from the storage, so the check does not depend on its value:
                // with a price of 3, 7 crystals remain.
                int price = (int)Inventory.OptionChangePrice;
                Press(launch, "InventoryPopupPanel/Popup/Buttons/ChangeOptionButton");
                Press(launch, "OpChangePopupPanel/OkButton", 60);
                Assert.True(launch.PopupOpen("GotchaPopupPanel"), launch.Host.Show());
                Assert.Equal(10 - price, OfflineManager.Instance.Crystal);
                // The roll replaces the option and keeps the count at one.
                Assert.Single(Actor("Cole").OptionList);
            }
        }

        [Fact]
        public void TheTeamPagesOptionChangeShowsItsResultForAWeaponPickedForASlotWithoutOne()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OpenEquipPanel(launch, 2);
                Press(launch, "InventoryPopupPanel/Popup/Tabs/WeaponTab");
                // Unequips slot index 2's weapon, so that slot has no weapon and the Dagger is
                // free to pick.
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                Press(launch, "TopBar/MainButton", 60);

                OfflineManager.Instance.Crystal = 10;
                Press(launch, "BottomBar/Hidable/TeamSettingButton", 60);
                Press(launch, "InventoryPanel/Page/Team/Slot3");
                // The first tap on a slot can raise the tutorial alert.
                if (launch.PopupOpen("AlertPopupPanel")) Press(launch, "AlertPopupPanel/Double/OkButton");
                Press(launch, "InventoryPanel/Page/Tabs/WeaponTab");
                // The Dagger is picked for a slot that has no weapon.
                PressRow(launch, Weapon("Dagger"));
                Press(launch, "InventoryPanel/Page/Buttons/SkillChangeButton");
                Press(launch, "OpChangePopupPanel/OkButton", 60);
                Assert.True(launch.PopupOpen("GotchaPopupPanel"), launch.Host.Show());
                // The result popup shows the Dagger itself, not the slot's empty weapon.
                Assert.Equal("Lv.1 Dagger", Launch.Label("GotchaPopupPanel/ItemName"));
            }
        }

        /// <summary>The forge's select button of the target, then the row of the model and the picker's select button.</summary>
        static void PickForForge(Launch launch, int target, ModelBase model)
        {
            // Target 1 is the item to work on and target 2 the material; each opens its own
            // picker.
            Press(launch, "ReinforceComposePanel/Page/SelectButton" + target, 60);
            Assert.True(launch.PopupOpen("SelectInvenPopupPanel"), launch.Host.Show());
            PressRow(launch, model);
            // The picker's select button applies the row picked in the line before.
            Press(launch, "SelectInvenPopupPanel/Popup/Buttons/SelectButton");
        }

        [Fact]
        public void ReinforceTakesAFreeMaterialAndShowsItsOutcome()
        {
            using (var launch = new Launch())
            {
                // 10000 rubies covers the reinforce price.
                launch.LoginAsGuest(returning: true, ruby: 10000);
                OpenEquipPanel(launch, 1);
                // The hero tab's Equip removes slot index 1's hero, which frees Finn.
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);
                Assert.Null(SlotHero(1));

                Press(launch, "BottomBar/Hidable/ReinforceButton", 60);
                Assert.Equal("Page/ReinforceCompose/ReinforceComposePanel", launch.PagePath);
                // Pressing the proc button with nothing selected raises the selection alert.
                Press(launch, "ReinforceComposePanel/Page/ProcButton");
                Assert.Equal("Choose the item and its material first.", AlertMessage());
                Press(launch, "AlertPopupPanel/Single/OkButton");

                var finn = Actor("Finn");
                var dara = Actor("Dara");
                PickForForge(launch, 1, finn);
                Assert.Equal("Lv.1 Finn", Launch.Label("ReinforceComposePanel/Page/Selected1/Name"));

                // The material may not be in the team.
                PickForForge(launch, 2, Actor("Cole"));
                Assert.Equal("An item in your team cannot be used.", AlertMessage());
                Press(launch, "AlertPopupPanel/Single/OkButton");
                // The picker stays open after the refusal alert, so it is closed before the next
                // pick.
                Press(launch, "SelectInvenPopupPanel/Popup/Buttons/CloseButton");

                PickForForge(launch, 2, dara);
                Press(launch, "ReinforceComposePanel/Page/ProcButton");
                Assert.StartsWith("Reinforce for ", AlertMessage());
                // Rubies are read between the price alert and the confirm, so the drop is measured
                // across the reinforce alone.
                int rubies = OfflineManager.Instance.Ruby;
                Press(launch, "AlertPopupPanel/Double/OkButton", 60);

                Assert.True(launch.PopupOpen("GotchaPopupPanel"), launch.Host.Show());
                // The material is consumed and removed from the inventory by its key.
                Assert.DoesNotContain(Inventory.Actors, a => a.InventoryKey == dara.InventoryKey);
                Assert.True(OfflineManager.Instance.Ruby < rubies);
                // One reinforce raises Finn from +0 to +1.
                Assert.Equal(1, Actor("Finn").ReinforceVal);
            }
        }

        [Fact]
        public void ComposeRefusesAnItemInTheTeamAndOneBelowTheHighestLevel()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                OpenEquipPanel(launch, 2);
                // Removes slot index 2's hero, so the hero picked next is free but below the level
                // cap.
                Press(launch, "InventoryPopupPanel/Popup/Buttons/EquipButton", 60);

                Press(launch, "BottomBar/Hidable/ReinforceButton", 60);
                Press(launch, "ReinforceComposePanel/Page/Tabs/Tab2");
                // Tab2 switches the forge to compose, which relabels the proc button.
                Assert.Equal("Compose", Launch.Label("ReinforceComposePanel/Page/ProcButton/Label"));

                // Cole is in the team and is refused here too.
                PickForForge(launch, 1, Actor("Cole"));
                Assert.Equal("An item in your team cannot be used.", AlertMessage());
                Press(launch, "AlertPopupPanel/Single/OkButton");

                // The picker is still open, so Finn is picked from it directly.
                PressRow(launch, Actor("Finn"));
                Press(launch, "SelectInvenPopupPanel/Popup/Buttons/SelectButton");
                Assert.Equal("The item must be at its highest level.", AlertMessage());
            }
        }

        /// <summary>
        /// Puts into the save two more Dara heroes (rank B) at their highest level (Lv.15) and +5, outside the team,
        /// and logs in again so the game loads them; returns their inventory keys.
        /// </summary>
        static string[] SaveTwoMaxedHeroes(Launch launch)
        {
            // Works on the loaded save table; the new entries are written to disk at the end.
            var saved = (ArrayList)OfflineManager.Instance.CharacterInventory["CharacterInventory"];
            var keys = new string[2];
            for (int i = 0; i < 2; i++)
            {
                // Builds a hero entry at level 15, the highest level, as the save format holds it.
                var hero = OfflineManager.Instance.MakeCharacter("Hero_4", 15);
                var value = (Hashtable)hero["Value"];
                // Marks training as done and the reinforce value as 5, the +5 cap.
                value["IsTrainingMax"] = true;
                value["ReinforceVal"] = 5;
                // The inventory key is the part after the last dot of the made entry's key.
                keys[i] = hero["Key"].ToString().Split('.').Last();
                // A new Hashtable with only Key and Value goes into the save.
                saved.Add(new Hashtable { { "Key", keys[i] }, { "Value", value } });
            }
            OfflineManager.Instance.SaveOfflieData("CharacterInventory.json", OfflineManager.Instance.CharacterInventory);
            // Logging in again makes the game load the two added heroes into the inventory.
            launch.LoginAgain();
            return keys;
        }

        [Fact]
        public void ReinforceRefusesAnItemAlreadyAtPlusFive()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true, ruby: 10000);
                string key = SaveTwoMaxedHeroes(launch)[0];
                Press(launch, "BottomBar/Hidable/ReinforceButton", 60);
                PickForForge(launch, 1, Inventory.GetActorByKey(key));
                // The +5 cap refuses the pick before the target is set.
                Assert.Equal("This item is already at +5.", AlertMessage());
                // The refused target stays unset.
                Assert.Null(Inventory.selectState.selectTarget1_Id);
            }
        }

        [Fact]
        public void ComposeTurnsTwoMaxedItemsIntoOneOfTheNextRank()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true, ruby: 10000);
                string[] keys = SaveTwoMaxedHeroes(launch);
                Press(launch, "BottomBar/Hidable/ReinforceButton", 60);
                Press(launch, "ReinforceComposePanel/Page/Tabs/Tab2");
                PickForForge(launch, 1, Inventory.GetActorByKey(keys[0]));
                PickForForge(launch, 2, Inventory.GetActorByKey(keys[1]));
                Press(launch, "ReinforceComposePanel/Page/ProcButton");
                // Composing two rank B heroes at +5 costs 4500 rubies.
                Assert.Equal("Compose for 4500 rubies?", AlertMessage());
                Press(launch, "AlertPopupPanel/Double/OkButton", 60);

                Assert.True(launch.PopupOpen("GotchaPopupPanel"), launch.Host.Show());
                // 10000 - 4500 leaves 5500.
                Assert.Equal(5500, OfflineManager.Instance.Ruby);
                // Five heroes (three from the save plus two added) lose the two materials and gain
                // one: 5 - 2 + 1 = 4.
                Assert.Equal(4, Inventory.Actors.Count);
                // The result is the only rank A hero, and it starts at Lv.1.
                var made = Inventory.Actors.Single(a => a.Rank == "A");
                Assert.Equal("Lv.1 " + TextManager.Instance["Hero." + made.Id + ".Name"], Launch.Label("GotchaPopupPanel/ItemName"));
                // The saved inventory must already hold the new key and neither of the consumed
                // keys.
                var saved = ((ArrayList)OfflineManager.Instance.CharacterInventory["CharacterInventory"]).Cast<Hashtable>().Select(e => e["Key"].ToString()).ToList();
                Assert.Contains(made.InventoryKey, saved);
                Assert.DoesNotContain(keys[0], saved);
                Assert.DoesNotContain(keys[1], saved);

                // The guidebook counts the new hero at once.
                Press(launch, "GotchaPopupPanel/OKButton");
                Press(launch, "TopBar/Hidables/GuideBookButton", 60);
                // The guidebook count uses the four owned heroes without reloading.
                Assert.Equal("4/" + ModelManager.Instance.GuidebookStorage.ActorCount, Launch.Label("GuidebookPopupPanel/Popup/Count"));
            }
        }

        [Fact]
        public void TheGuidebookShowsEachTabWithItsCountsAndAPortraitOpensItsInfo()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                Press(launch, "TopBar/Hidables/GuideBookButton", 60);
                Assert.True(launch.PopupOpen("GuidebookPopupPanel"), launch.Host.Show());
                var guidebook = ModelManager.Instance.GuidebookStorage;
                // The count label reads collected over total for the tab that is shown.
                Assert.Equal(guidebook.getActerCollectCount() + "/" + guidebook.ActorCount, Launch.Label("GuidebookPopupPanel/Popup/Count"));

                // The sorter's choice orders the portraits.
                launch.Host.Type("ActorWeaponPanel/Sorter", "Name");
                launch.Host.Frames(10);
                Assert.Equal("Name", Launch.Label("ActorWeaponPanel/Sorter/Selected"));
                var names = guidebook.heroIds.Select(id => TextManager.Instance["Hero." + id + ".Name"]).ToList();
                // The hero ids must already be in current-culture name order after sorting by
                // name.
                Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);

                Press(launch, "GuidebookPopupPanel/Popup/Tabs/TabB");
                // TabB shows the weapons with their own counts.
                Assert.Equal(guidebook.getWeaponCollectCount() + "/" + guidebook.WeaponCount, Launch.Label("GuidebookPopupPanel/Popup/Count"));
                // The first item row's first portrait opens the info popup for a weapon.
                Press(launch, "ActorWeaponPanel/List/Rows/GuidebookItem(Clone)/Portrait1", 60);
                Assert.Equal("Weapon", Launch.Label("GotchaPopupPanel/ItemType"));
                Press(launch, "GotchaPopupPanel/OKButton");

                Press(launch, "GuidebookPopupPanel/Popup/Tabs/TabC");
                // TabC lists the parties, and the first one is Twin Blades.
                Assert.Equal("Twin Blades", Launch.Label("PartyPanel/List/Rows/GuidebookPartyItem(Clone)/PartyName"));

                Press(launch, "GuidebookPopupPanel/Popup/Tabs/TabA");
                Press(launch, "ActorWeaponPanel/List/Rows/GuidebookItem(Clone)/Portrait1", 60);
                Assert.True(launch.PopupOpen("GotchaPopupPanel"), launch.Host.Show());
                // Back on the heroes, the first portrait is the first name in sorted order.
                Assert.Equal(names[0], Launch.Label("GotchaPopupPanel/ItemName"));
                Press(launch, "GotchaPopupPanel/OKButton");

                Press(launch, "GuidebookPopupPanel/Popup/CloseButton");
                Assert.False(launch.PopupOpen("GuidebookPopupPanel"));

                // The ready popup's guidebook button opens the guidebook on its party panel.
                launch.OpenReadyPopup();
                Press(launch, "ReadyPopupPanel/GuideBook/GuideBookButton", 60);
                Assert.True(launch.PopupOpen("GuidebookPopupPanel"), launch.Host.Show());
                Assert.True(launch.Active("GuidebookPopupPanel/Popup/PartyPanel"));
            }
        }

        /// <summary>The main page's ranking rows with the player id each holds.</summary>
        static (MainRankingItemController row, string uid)[] RankingRows()
        {
            // UID is a non-public instance field read by reflection. Only active rows are
            // returned, each paired with its id.
            var uid = typeof(MainRankingItemController).GetField("UID", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return Object.FindObjectsOfType<MainRankingItemController>().Where(r => r.gameObject.activeInHierarchy)
                .Select(r => (r, (string)uid.GetValue(r))).ToArray();
        }

        [Fact]
        public void ARankingRowOpensThatPlayersTeamFromTheServer()
        {
            using (var launch = new Launch())
            {
                // The other player: its save swaps its first two slots and logs in again, which sends its team.
                launch.LoginAsGuest(returning: true);
                // Swapping the first two slots makes this player's team Dara then Cole.
                Press(launch, "MainPanel/Slots/SwapButton0", 60);
                // After the relaunch, the guest button logs in with the same save folder. The wait
                // allows up to 300 frames to reach the main page.
                launch.Relaunch();
                launch.WaitForPage("Page/Login/LoginPanel");
                launch.Host.Press("LoginPanel/GuestButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Main/MainPanel", 300));
                launch.Host.Frames(30);
                // Single requires exactly one ranking row, the one for this player.
                string other = RankingRows().Single().uid;

                // This player: a new save folder on the same server.
                launch.Host.Quit();
                // Quitting and deleting the data folder makes the next guest login a different
                // player.
                Directory.Delete(launch.Data, true);
                launch.Relaunch();
                launch.LoginAsGuest(returning: true);

                RankingRows().First(r => r.uid == other).row.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                // The team comes from the server, so the popup can take up to 120 frames to open.
                Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("UserInformation"), 120), launch.Host.Show());
                launch.Host.Frames(10);

                Assert.Equal("Player Info", Launch.Label("UserInformation/Popup/Title"));
                // The popup shows the swapped team of the other player.
                Assert.Equal("Dara", Launch.Label("UserInformation/Popup/Slot0/ActorName"));
                Assert.Equal("Cole", Launch.Label("UserInformation/Popup/Slot1/ActorName"));
                // The viewer's own team is untouched, with Cole still in slot index 0.
                Assert.Equal("Cole", SlotHero(0));
                Press(launch, "UserInformation/Popup/CloseButton");
                Assert.False(launch.PopupOpen("UserInformation"));
            }
        }

        /// <summary>The option icons shown in the first slot of another player's team.</summary>
        static string[] OptionIcons() =>
            Enumerable.Range(1, 4).Select(i => GameHost.Find("UserInformation/Popup/Slot0/Options/Option" + i).GetComponent<UISprite>())
                .Where(s => s.enabled).Select(s => s.spriteName).ToArray();

        [Fact]
        public void AnotherPlayersTeamSentWithoutGradeOrOptionsShowsAtPlusZeroWithNoOptions()
        {
            using (var launch = new Launch())
            {
                // Two rivals with the same hero and weapon: one sends Grade and Options, the other
                // leaves both fields out.
                long rival = QuestTests.Rival(launch, "Rival", 5000,
                    "{\"Type\":0,\"Level\":3,\"ItemID\":\"Hero_3\",\"Rank\":\"B\",\"SlotNum\":0,\"Grade\":2,\"Options\":\"Step\"}," +
                    "{\"Type\":1,\"Level\":1,\"ItemID\":\"Weapon_3\",\"Rank\":\"B\",\"SlotNum\":0,\"Grade\":0,\"Options\":\"Burst\"}");
                long plain = QuestTests.Rival(launch, "Plain", 4000,
                    "{\"Type\":0,\"Level\":3,\"ItemID\":\"Hero_3\",\"Rank\":\"B\",\"SlotNum\":0}," +
                    "{\"Type\":1,\"Level\":1,\"ItemID\":\"Weapon_3\",\"Rank\":\"B\",\"SlotNum\":0}");
                launch.LoginAsGuest(returning: true);
                // Taps the ranking row holding that id and waits for the team popup.
                void OpenTeam(long uid)
                {
                    RankingRows().First(r => r.uid == uid.ToString()).row.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    Assert.True(launch.Host.FramesUntil(() => launch.PopupOpen("UserInformation"), 120), launch.Host.Show());
                    launch.Host.Frames(10);
                }
                string hero = TextManager.Instance["Hero.Hero_3.Name"];

                OpenTeam(rival);
                // Grade 2 is shown as a "+2" suffix after the hero's name.
                Assert.Equal(hero + " +2", Launch.Label("UserInformation/Popup/Slot0/ActorName"));
                // The hero's Step icon comes first, then the weapon's Burst icon.
                Assert.Equal(new[] { "pop_gotcha_icon_option_step", "pop_gotcha_icon_option_burst" }, OptionIcons());
                Press(launch, "UserInformation/Popup/CloseButton");

                // Without Grade the items are at +0; without Options none of the options shown before stays.
                OpenTeam(plain);
                Assert.Equal(hero, Launch.Label("UserInformation/Popup/Slot0/ActorName"));
                Assert.Equal(TextManager.Instance["Weapon.Weapon_3.Name"], Launch.Label("UserInformation/Popup/Slot0/WeaponName"));
                // No enabled option icon remains from the team shown before.
                Assert.Empty(OptionIcons());
            }
        }
    }
}
