/*
 * Drives the inventory popup that previews a slot's actor and weapon. SetPreview fills level,
 * rank, attack and speed labels, colors each value against a previous slot, lists the combined
 * skill options and shows a hero model through the ActorWeaponPanel. The hero returned by ShowHero
 * is kept in savedHero, so the next preview or OnDestroy can hide it. SetFocusedSlot should run
 * before SetPreview, because the stored slot number is used to borrow an actor when the previewed
 * slot has none. The button setters switch colliders, sprites and label colors taken from the
 * inspector-set ColorSet.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
		public class InventoryPopupView : PopupView
		{
				/// <summary>
				/// Chooses the button face in SetEquipMode: Equip gives the green button and
				/// Unequip the orange one.
				/// </summary>
				public enum EquipMode
				{
						Equip,
						Unequip
				}

				/// <summary>
				/// Colors assigned in the inspector and exposed through read-only getters to the
				/// button setters, SetVariationColor and SetOptionValues.
				/// </summary>
				[System.Serializable]
				private class ColorSet
				{
						[SerializeField]
						private Color enableButtonColor;
						[SerializeField]
						private Color enableBeigeButtonColor;
						[SerializeField]
						private Color disableButtonColor;
						[SerializeField]
						private Color enableButtonOutlineColor;
						[SerializeField]
						private Color disableButtonOutlineColor;
						[SerializeField]
						private Color negativeValueColor;
						[SerializeField]
						private Color positiveValueColor;
						[SerializeField]
						private Color normalValueColor;
						[SerializeField]
						private Color trainButtonColor;

						public Color EnableButtonColor {
								get { return enableButtonColor; }
						}

						public Color EnableBeigeButtonColor {
								get { return enableBeigeButtonColor; }
						}

						public Color DisableButtonColor {
								get { return disableButtonColor; }
						}

						public Color EnableButtonOutlineColor {
								get { return enableButtonOutlineColor; }
						}

						public Color DisableButtonOutlineColor {
								get { return disableButtonOutlineColor; }
						}

						public Color NegativeValueColor {
								get { return negativeValueColor; }
						}

						public Color PositiveValueColor {
								get { return positiveValueColor; }
						}

						public Color NormalValueColor {
								get { return normalValueColor; }
						}

						public Color TrainButtonColor {
								get { return trainButtonColor; }
						}
				}

				/// <summary>
				/// 전투력 획득량.
				/// </summary>
				[System.Serializable]
				private class CombinationSet
				{
						/// <summary>
						/// Labels filled with values by SetCombinationLabels and colored by
						/// SetAlteredColor; damageFromMainWeapon and damageFromUniqueWeapon are
						/// bonus captions whose visibility SetOptionValues decides.
						/// </summary>
						[SerializeField]
						public UILabel2 attackSpeed;
						[SerializeField]
						public UILabel2 attackSpeedFromActor;
						[SerializeField]
						public UILabel2 attackCooltimeFromWeapon;
						[SerializeField]
						public UILabel2 damage;
						[SerializeField]
						public UILabel2 damageFromWeapon;
						[SerializeField]
						public UILabel2 damageFromActor;
						[SerializeField]
						public UILabel2 damageFromMainWeapon;
						[SerializeField]
						public UILabel2 damageFromUniqueWeapon;
						[SerializeField]
						public UILabel2 mainWeapon;
						[SerializeField]
						public UILabel2 equipWeaponType;
			
						[SerializeField]
						public UISprite actorRank;
						[SerializeField]
						public UISprite weaponRank;

            [SerializeField]
            public UILabel2 labelDamage;
            [SerializeField]
            public UILabel2 labelSpeed;

            /// <summary>
            /// Switched on in Init, and only when optionSet has rows.
            /// </summary>
            [SerializeField]
            public GameObject underWeaponEffect;
			}

				/// <summary>
				/// 스킬 획득량.
				/// </summary>
				[System.Serializable]
				private class OptionSet
				{
						/// <summary>
						/// One row of the skill list; SetSkillInfo fills rows in order and hides
						/// the rows it does not use.
						/// </summary>
						[SerializeField]
						public UISprite optionIcon;
						[SerializeField]
						public UILabel2 optionLabel;
						[SerializeField]
						public UILabel2 optionNotMainWeapon;
						[SerializeField]
						public UISlicedSprite upperLine;

						/// <summary>
						/// Used to hide an unused row; its icon and name keep whatever they showed
						/// before.
						/// </summary>
						public void SetOption (bool enable)
						{
								SetEnable (enable);
						}

						/// <summary>
						/// optionName feeds both the sprite and the text key, e.g. an option named
						/// X gives sprite pop_gotcha_icon_option_x and key Option.X.
						/// </summary>
						public void SetOption (bool enable, string optionName)
						{
								SetEnable (enable);
								SetOptionIcon (optionName);
								SetOptionName (optionName);
						}

						private void SetEnable (bool enable)
						{
								if (optionIcon != null) {
										// Toggles the icon's parent object rather than the icon
										// itself.
										optionIcon.transform.parent.gameObject.SetActive (enable);
								}
								if (upperLine != null) {
										upperLine.enabled = enable;
								}
						}

						private void SetOptionIcon (string spriteName)
						{
								if (optionIcon != null) {
										// The name is lowercased for the sprite but used unchanged
										// for the text key, so it must not be null.
										optionIcon.spriteName = "pop_gotcha_icon_option_" + spriteName.ToLower ();
								}
						}

						private void SetOptionName (string optionName)
						{
								if (optionLabel != null) {
										optionLabel.text = TextManager.Instance ["Option." + optionName];
								}
						}

						/// <summary>
						/// Turns the LabelEffector on the name label and the not-main-weapon
						/// caption on or off together; SetSkillInfo enables both for weapon options
						/// missing from the slot's ActiveOptionList.
						/// </summary>
						public void SetLabelEffect (bool enable)
						{
							LabelEffector labelEffector = optionLabel.GetComponent<LabelEffector>();
							if(labelEffector != null)
							{
								labelEffector.EnableEffect(enable);
							}
							if (optionNotMainWeapon != null) {
								optionNotMainWeapon.enabled = enable;
							}
						}

						/// <summary>
						/// Sets only the caption text; whether it shows is decided by
						/// SetLabelEffect.
						/// </summary>
						public void SetStableLabel()
						{
						  if (optionNotMainWeapon != null) {
										optionNotMainWeapon.text = TextManager.Instance["Inventory.NotMainWeapon"];
						  }
						}
				}

				[SerializeField]
				private ColorSet colorSet;

				[SerializeField]
				private CombinationSet combinationSet;

				[SerializeField]
				private UILabel2 levelLabel;

				/// <summary>
				/// Position handed to ShowHero; its z, truncated to int and added to the parent's
				/// local z, also becomes ShowHero's integer argument.
				/// </summary>
				[SerializeField]
				private Vector3 heroPosition;

				[SerializeField]
				private UILabel2 maxSize;

				[SerializeField]
				private GameObject equipButton;

				[SerializeField]
				private UISlicedSprite equipButtonSprite;

				/// <summary>
				/// Index 0 is the outline for the green Equip face and index 1 for the orange
				/// Unequip face, so SetEquipMode needs at least two entries.
				/// </summary>
				[SerializeField]
				private Color[] equipLabelEffectColor;

				[SerializeField]
				private GameObject sellButton;

				[SerializeField]
				private GameObject trainButton;

				[SerializeField]
				private GameObject ChangeOptionButton;
		
				[SerializeField]
				private UILabel2 equipButtonLabel;
				[SerializeField]
				private UILabel2 sellButtonLabel;
				[SerializeField]
				private UILabel2 trainButtonLabel;
				[SerializeField]
				private UILabel2 ChangeOptionButtonLabel;
				[SerializeField]
				private UILabel2 combinationLabel;
				[SerializeField]
				private UILabel2 characterListLabel;
				
				/// <summary>
				/// SetSkillInfo indexes these rows by a running count, so there must be at least as
				/// many rows as options a slot can display.
				/// </summary>
				[SerializeField]
				private List<OptionSet> optionSet;
				[SerializeField]
				private UISlicedSprite optionBackground;

				[SerializeField]
				private UILabel2 tap_LabelA;
				[SerializeField]
				private UILabel2 tap_LabelB;

		/// <summary>
		/// Hero shown by the last SetPreview; it is hidden before the next one is shown and again
		/// in OnDestroy.
		/// </summary>
		private SlotToActor savedHero;

		/// <summary>
		/// Slot number set by SetFocusedSlot; SetPreview uses it to find an actor for a slot that
		/// has none.
		/// </summary>
		private int focusedSlotNum;

		/// <summary>
		/// When true, SetFocusedSlot shows the sell title instead of the per-slot title.
		/// </summary>
		[NonSerialized]
		public bool isForSell = false;

		/// <summary>
		/// Localizes static labels. The button captions are set only when all six labels are
		/// assigned; trainButtonLabel is part of that check, but its text is set later by
		/// SetCombinationLabels.
		/// </summary>
		public override void Init()
				{
						base.Init ();

						if (equipButtonLabel != null
								&& sellButtonLabel != null
								&& ChangeOptionButtonLabel != null
								&& trainButtonLabel != null
								&& combinationLabel != null
								&& characterListLabel != null) {
								equipButtonLabel.text = TextManager.Instance ["Inventory.EquipButtonLabel"];
								sellButtonLabel.text = TextManager.Instance ["Inventory.SellButtonLabel"];
								ChangeOptionButtonLabel.text = TextManager.Instance ["Inventory.SkillReset"];
								combinationLabel.text = TextManager.Instance ["Inventory.Combination"];
								characterListLabel.text = TextManager.Instance ["Inventory.CharacterList"];
						}

						if (combinationSet.damageFromMainWeapon != null && combinationSet.damageFromUniqueWeapon != null) {
								combinationSet.damageFromMainWeapon.text = TextManager.Instance ["Inventory.MainWeaponBonusLabel"];
								combinationSet.damageFromUniqueWeapon.text = TextManager.Instance ["Inventory.UniqueWeaponBonusLabel"];
						}

						if (combinationSet.labelSpeed != null && combinationSet.labelDamage != null) {
								combinationSet.labelDamage.text = TextManager.Instance ["Inventory.AttackLabel"];
								combinationSet.labelSpeed.text = TextManager.Instance ["Inventory.SpeedLabel"];
						}

						if (optionSet.Count > 0) {
								foreach (var one in optionSet) {
										one.SetStableLabel ();
								}
            combinationSet.underWeaponEffect.SetActive(true);
						}
				}

				protected override void OnDestroy ()
				{
						base.OnDestroy ();

						// The controller and panel may already be gone during teardown, so each
						// link is checked before the hero is hidden.
						if (GUIController.Instance != null
								&& GUIController.Instance.ActorWeaponPanel != null
			    && savedHero != null) {
			    GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(savedHero);
			}
		}

		public void SetEquipMode (InventoryStorage.EquipType equipType, EquipMode equip)
		{
			// Only the Unequip caption differs between actor and weapon; the two Equip cases set
			// the same sprite, color and text.
			switch (equipType) {

			case InventoryStorage.EquipType.Actor:
				switch (equip) {
				case EquipMode.Equip:
					equipButtonSprite.spriteName = "common_button_green";
					equipButtonLabel.effectColor = equipLabelEffectColor [0];
					equipButtonLabel.text = TextManager.Instance["Inventory.EquipButtonLabel"];
										break;

				case EquipMode.Unequip:
					equipButtonSprite.spriteName = "common_button_orange";
					equipButtonLabel.effectColor = equipLabelEffectColor [1];
					equipButtonLabel.text = TextManager.Instance["Inventory.UnequipActorButtonLabel"];
										break;
								}
							break;

			case InventoryStorage.EquipType.Weapon:
				switch (equip) {
				case EquipMode.Equip:
					equipButtonSprite.spriteName = "common_button_green";
					equipButtonLabel.effectColor = equipLabelEffectColor [0];
					equipButtonLabel.text = TextManager.Instance["Inventory.EquipButtonLabel"];
				    break;

				case EquipMode.Unequip:
					equipButtonSprite.spriteName = "common_button_orange";
					equipButtonLabel.effectColor = equipLabelEffectColor [1];
						equipButtonLabel.text = TextManager.Instance["Inventory.UnequipButtonLabel"];
										break;
								}
							break;
			}
		}

		/// <summary>
		/// Shows the current count before the maximum, e.g. nowSize 12 and maxSize 50 give 12/50.
		/// The parameter shadows the field, hence this.maxSize.
		/// </summary>
		public void SetCountMax (int maxSize, int nowSize)
		{
			this.maxSize.text = string.Format ("{0}/{1}", nowSize, maxSize);
		}

		public void SetEquipButtonShown (bool enabled)
		{
			equipButton.SetActive (enabled);
		}

		/// <summary>
		/// HOTween.Complete first jumps any tween on the label to its end, so a running tween
		/// cannot overwrite the outline color set below. Besides the look, the button's BoxCollider
		/// is switched.
		/// </summary>
		public void SetEquipButtonEnabled (bool enabled)
		{
			HOTween.Complete (equipButtonLabel);
			equipButton.transform.GetComponent<BoxCollider> ().enabled = enabled;
			equipButtonSprite.spriteName = enabled ? "common_button_green" : "common_button_grey";
			equipButtonLabel.effectColor = enabled ? colorSet.EnableButtonOutlineColor : colorSet.DisableButtonOutlineColor;
		}

		/// <summary>
		/// Same pattern as SetEquipButtonEnabled, but only the label color changes and the sprite
		/// is left alone.
		/// </summary>
		public void SetSellButtonEnabled (bool enabled)
		{
			HOTween.Complete (sellButtonLabel);
			sellButton.transform.GetComponent<BoxCollider> ().enabled = enabled;
			sellButtonLabel.color = enabled ? colorSet.EnableButtonColor : colorSet.DisableButtonColor;
		}

		/// <summary>
		/// The enabled state uses TrainButtonColor rather than EnableButtonColor.
		/// </summary>
		public void SetTrainButtonEnabled (bool enabled)
		{
			HOTween.Complete (trainButtonLabel);
			trainButton.transform.GetComponent<BoxCollider> ().enabled = enabled;
			trainButtonLabel.color = enabled ? colorSet.TrainButtonColor : colorSet.DisableButtonColor;
		}

		/// <summary>
		/// Stores the slot number for SetPreview and sets the tab and title texts. Outside sell
		/// mode the title comes from a per-slot key, e.g. slot 2 reads Inventory.FocusedSlot.2 and
		/// formats the SlotTitle word into it.
		/// </summary>
		public void SetFocusedSlot (int slotNum, InventoryStorage.EquipType equipType)
		{
			focusedSlotNum = slotNum;
									tap_LabelA.text = TextManager.Instance ["Inventory.ActorTitle"];
									tap_LabelB.text = TextManager.Instance ["Inventory.WeaponTitle"];
									string slot = TextManager.Instance ["Inventory.SlotTitle"];

									if (isForSell == false) {
											SetTitle (string.Format (TextManager.Instance ["Inventory.FocusedSlot." + slotNum.ToString ()], slot));
									} else {
											SetTitle (TextManager.Instance ["Inventory.SellTitle"]);
									}
		}

								/// <summary>
								/// Colors by comparing the first value with the second: larger is
								/// positive, smaller is negative, equal is normal. Callers that
								/// want a decrease shown as positive pass the previous value first.
								/// </summary>
								private void SetVariationColor (UILabel2 label, float attack, float attackPrv)
								{
										if (attack > attackPrv) {
												label.color = colorSet.PositiveValueColor;
										} else if (attack < attackPrv) {
												label.color = colorSet.NegativeValueColor;
										} else {
												label.color = colorSet.NormalValueColor;
										}
								}

				/// <summary>
				/// Fills option rows with the actor's options first, then with the weapon options
				/// the actor does not already have, so a shared option appears once and without the
				/// effect. A weapon option gets the label effect when the slot's ActiveOptionList
				/// exists and lacks it; with a null list none do. Example: actor A, B and weapon B,
				/// C fill rows A, B, C, and C is highlighted if it is inactive.
				/// </summary>
				private void SetSkillInfo (SlotModel slot)
				{
						var actor = slot.ActorModel;
						var weapon = slot.WeaponModel;
						int optionCount = 0;

						//actor skill
						if (actor != null) {
								for (int index = 0; index < actor.OptionList.Count; index++) {
										optionSet [optionCount].SetOption (true, actor.OptionList [index]);
                    optionSet[optionCount].SetLabelEffect(false);
										optionCount++;
								}
						}

						//weapon skill
						if (weapon != null) {
								for (int index = 0; index < weapon.OptionList.Count; index++) {
						if (actor != null) {
										bool hasSkill = false;
										for (int index2 = 0; index2 < actor.OptionList.Count; index2++) {
												if (actor.OptionList [index2] == weapon.OptionList [index]) {
														hasSkill = true;
												}
										}
										if (hasSkill) {
												continue;
										}
								}

								  optionSet[optionCount].SetOption(true, weapon.OptionList[index]);
						  if (slot.ActiveOptionList != null && !slot.ActiveOptionList.Contains(weapon.OptionList[index])) {
										optionSet[optionCount].SetLabelEffect(true);
								  }
								  else {
										optionSet[optionCount].SetLabelEffect(false);
								  }
										optionCount++;
						  }
						}

						//hide remained optinos
						for (int index = optionCount; index < optionSet.Count; index++) {
								optionSet [index].SetOption (false);
						}

						//option label background
						if (optionCount > 0) {
								optionBackground.enabled = true;
								optionBackground.transform.localScale = new Vector3 (optionBackground.transform.localScale.x, 18.0f + optionCount * (14.0f + 20.0f), optionBackground.transform.localScale.z);
						}
						else {
								optionBackground.enabled = false;
						}
				}

				/// <summary>
				/// Previews in actor mode, showing the actor's level and the character fusion
				/// caption.
				/// </summary>
				public void SetPreview (SlotModel slotToUse, SlotModel prvSlot)
				{
						SetPreview (slotToUse, prvSlot, false);
				}

				/// <summary>
				/// Order matters: SetCombinationLabels hides both bonus captions, and
				/// SetOptionValues then re-enables the one that applies. Colors need both slots, so
				/// without prvSlot the labels keep their earlier colors.
				/// </summary>
				public void SetPreview (SlotModel slotToUse, SlotModel prvSlot, bool useWeapon)
				{
						// The previous hero is hidden before anything else, so only one is on
						// screen.
						if (savedHero != null) {
								GUIController.Instance.ActorWeaponPanel.HideHero (savedHero);
						}

			// A slot with no actor borrows the actor of the inventory slot at focusedSlotNum,
			// which is assigned onto slotToUse.ActorModel.
			if (slotToUse != null && slotToUse.ActorModel == null) {
				SlotModel tempSlot = ModelManager.Instance.InventoryStorage.GetSlotWithIndex (focusedSlotNum, ModelManager.Instance.InventoryStorage.SlotList);
								if (tempSlot != null) {
										slotToUse.ActorModel = ModelManager.Instance.InventoryStorage.GetSlotWithIndex (focusedSlotNum, ModelManager.Instance.InventoryStorage.SlotList).ActorModel;
								}
			}

						if (slotToUse != null) {
								SetCombinationLabels (slotToUse, useWeapon);
						}
            
						if (prvSlot != null && slotToUse != null) {
								SetAlteredColor (slotToUse, prvSlot);
						}

						if (slotToUse != null) {
								SetOptionValues (slotToUse);
						}

						if (slotToUse != null) {
								// The integer argument is heroPosition.z plus the parent's local
								// z, each truncated toward zero, e.g. 5.7 and -3.2 give 5 + -3 =
								// 2.
								savedHero = GUIController.Instance.ActorWeaponPanel.ShowHero (slotToUse, heroPosition, 0.9f, (int)heroPosition.z + (int)transform.parent.localPosition.z, false);
								if (savedHero != null) {
										TurnOnTargetMove (savedHero.transform);
						}
		}
	}

				/// <summary>
				/// Uses the same fallbacks as SetCombinationLabels (speed 100, cooltime 0.28,
				/// weapon attack 10, actor attack 0), so the colored values are computed like the
				/// shown ones.
				/// </summary>
				private void SetAlteredColor (SlotModel slotToUse, SlotModel prvSlot)
				{
						var actor = slotToUse.ActorModel;
						var weapon = slotToUse.WeaponModel;
						float currSpeed = (float)(actor != null ? actor.Speed : 100.0f);
						float currCooltime = (float)(weapon != null ? weapon.Cooltime : .28f);
						float attackWeapon = (float)(weapon != null ? weapon.Attack : 10.0f);
						float attackActor = (float)(actor != null ? actor.Attack : 0.0f);
						float attackPrvActor = (float)(prvSlot.ActorModel != null ? prvSlot.ActorModel.Attack : 0.0f);
						float attackPrvWeapon = (float)(prvSlot.WeaponModel != null ? prvSlot.WeaponModel.Attack : 10.0f);

						float prvSpeed = (float)(prvSlot.ActorModel != null ? prvSlot.ActorModel.Speed : 100.0f);
						float prvCooltime = prvSlot.WeaponModel != null ? prvSlot.WeaponModel.Cooltime : .28f;

						// Totals are summed from truncated parts, as the displayed damage is, e.g.
						// 12.7, 10.0 and a bonus of 3.4 give 25.
						SetVariationColor (combinationSet.damage, (int)attackActor + (int)attackWeapon + (int)slotToUse.BonusAttack, (int)attackPrvActor + (int)attackPrvWeapon + (int)prvSlot.BonusAttack);
						SetVariationColor (combinationSet.damageFromActor, attackActor, attackPrvActor);
						SetVariationColor (combinationSet.damageFromWeapon, attackWeapon, attackPrvWeapon);

						// The attack interval is cooltime divided by speed as a fraction. Previous
						// goes first, so a shorter current interval shows positive, e.g. previous
						// 0.28 at 100 against current 0.28 at 140: 0.28 > 0.2, positive.
						SetVariationColor (combinationSet.attackSpeed, prvCooltime / (prvSpeed / 100.0f), currCooltime / (currSpeed / 100.0f));
						SetVariationColor (combinationSet.attackSpeedFromActor, currSpeed, prvSpeed);
						// Cooltime also passes the previous value first, so a shorter current
						// cooltime shows positive, while speed on the line above passes the
						// current value first.
						SetVariationColor (combinationSet.attackCooltimeFromWeapon, prvCooltime, currCooltime);
				}

				/// <summary>
				/// useWeapon selects whose level is shown and which fusion caption the train button
				/// gets; the stats below always combine actor and weapon.
				/// </summary>
				private void SetCombinationLabels (SlotModel slotToUse, bool useWeapon)
				{
						var actor = slotToUse.ActorModel;
						var weapon = slotToUse.WeaponModel;
			
						if (useWeapon) {
								int level = (int)(weapon != null ? weapon.Level : 0);
								levelLabel.text = string.Format ("Lv.{0}", level);
								trainButtonLabel.text = TextManager.Instance ["Inventory.FusionWeaponButtonLabel"];
						} else {
								int level = (int)(actor != null ? actor.Level : 0);
								levelLabel.text = string.Format ("Lv.{0}", level);
								trainButtonLabel.text = TextManager.Instance ["Inventory.FusionCharacterButtonLabel"];
				}

				float actorSpeed = (float)(actor != null ? actor.Speed : 100.0f);
				float weaponCooltime = (float)(weapon != null ? weapon.Cooltime : .28f);
				// The ### format prints the speed without decimals, e.g. 120 becomes 120%.
				combinationSet.attackSpeedFromActor.text = string.Format ("{0:###}%", actorSpeed);
				combinationSet.attackCooltimeFromWeapon.text = string.Format ("{0}", weaponCooltime);
// The shown attack interval is cooltime divided by speed/100, e.g. 0.28 / (140 / 100) = 0.2,
// printed with up to two decimals.
combinationSet.attackSpeed.text = string.Format ("{0:0.##}", weaponCooltime / (actorSpeed/100.0f));

						float attackWeapon = (float)(weapon != null ? weapon.Attack : 10.0f);
						float attackActor = (float)(actor != null ? actor.Attack : 0.0f);
						combinationSet.damage.text = string.Format ("{0}", (int)attackActor + (int)attackWeapon + (int)slotToUse.BonusAttack);
						combinationSet.damageFromActor.text = string.Format ("{0}", (int)attackActor);
						combinationSet.damageFromWeapon.text = string.Format ("{0}", (int)attackWeapon);

						// The rank sprite comes from the lowercased rank and falls back to rank c
						// when there is no model.
						combinationSet.actorRank.spriteName = actor != null ? "common_rank_" + actor.Rank.ToLower() : "common_rank_c";
						combinationSet.weaponRank.spriteName = weapon != null ? "common_rank_" + weapon.Rank.ToLower() : "common_rank_c";
						SetSkillInfo(slotToUse);

            // Both bonus captions start hidden here; SetOptionValues turns one back on when it
            // applies.
            combinationSet.damageFromMainWeapon.enabled = false;
						combinationSet.damageFromUniqueWeapon.enabled = false;
				}

				/// <summary>
				/// Shows the actor's preferred weapon type and the equipped type. The equipped type
				/// is colored positive when it matches the preference, which also enables the
				/// main-weapon bonus caption. If the weapon is the actor's best weapon, the unique
				/// bonus caption replaces the main one. With no actor, equipWeaponType is left as
				/// it was.
				/// </summary>
				private void SetOptionValues(SlotModel slotToUse)
				{
						var actor = slotToUse.ActorModel;
						var weapon = slotToUse.WeaponModel;

						if (actor != null) {
								combinationSet.mainWeapon.enabled = true;
								if (actor.prefer != WeaponType.None) {
										combinationSet.mainWeapon.text = string.Format (TextManager.Instance["Inventory.MainWeapon"], EnumToText.WeaponTypeToString(actor.prefer));
								}
								else {
								// Literal text, not looked up through TextManager.
								combinationSet.mainWeapon.text = "None";
								}
						} else {
								combinationSet.mainWeapon.enabled = false;
						}
			
						if (weapon != null && actor != null) {
								combinationSet.equipWeaponType.enabled = true;
								if (actor.prefer == weapon.type) {
										combinationSet.damageFromMainWeapon.enabled = true;
										combinationSet.equipWeaponType.color = colorSet.PositiveValueColor;
								} else {
										combinationSet.equipWeaponType.color = colorSet.NegativeValueColor;
								}

								// An empty or null best skips the id comparison, so only the
								// main-weapon bonus can show.
								if (actor.best != string.Empty && actor.best != null) {
										if (weapon.Id == actor.best) {
												combinationSet.damageFromMainWeapon.enabled = false;
												combinationSet.damageFromUniqueWeapon.enabled = true;
										}
								}

								combinationSet.equipWeaponType.text = string.Format(TextManager.Instance["Inventory.EquippedType"], EnumToText.WeaponTypeToString(slotToUse.WeaponModel.type));
						}
						else if(weapon == null && actor != null)
						{
								combinationSet.equipWeaponType.enabled = false;
						}
				}
		}
}
