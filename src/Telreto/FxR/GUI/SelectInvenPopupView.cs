/*
 * Drives a target-selection popup. SetPreview shows a slot's level and fusion caption, then
 * displays either the weapon or the hero model through the ActorWeaponPanel, depending on
 * useWeapon. The shown model is kept in savedWeapon or savedHero so that the next preview and
 * OnDestroy can hide it. No stats or options are shown, and the train button setter switches only
 * its collider.
 */
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
		public class SelectInvenPopupView : PopupView
		{
				public enum EquipMode
				{
						Equip,
						Unequip
				}

				[SerializeField]
				private UILabel2 levelLabel;

				[SerializeField]
				private Vector3 heroPosition;

				[SerializeField]
				private UILabel2 maxSize;
				
				[SerializeField]
				private UILabel2 selectButtonLabel;

				[SerializeField]
				private GameObject trainButton;

				[SerializeField]
			private UILabel2 trainButtonLabel;
				[SerializeField]
				private UILabel2 characterListLabel;

				[SerializeField]
				private UILabel2 tap_LabelA;
				[SerializeField]
				private UILabel2 tap_LabelB;

		private SlotToActor savedHero;
		private GUIWeapon savedWeapon;

		/// <summary>
		/// Localizes the select caption and the character list title, only when the select and
		/// train labels are assigned.
		/// </summary>
		public override void Init ()
		{
			base.Init ();

			if (selectButtonLabel != null
								&& trainButtonLabel != null) {
								selectButtonLabel.text =TextManager.Instance["ReinforceCompose.pop_selectTarget"];
								characterListLabel.text = TextManager.Instance ["Inventory.CharacterList"];
						}
				}

				protected override void OnDestroy ()
				{
						base.OnDestroy ();

						// Each model is hidden on teardown only if one was shown and the
						// controller and panel still exist.
						if (GUIController.Instance != null
								&& GUIController.Instance.ActorWeaponPanel != null) {

								if (savedHero != null) {
				    GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(savedHero);
				}
				if (savedWeapon != null) {
				    GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy(savedWeapon);
				}
			}
		}

		public void SetCountMax (int maxSize, int nowSize)
		{
						this.maxSize.text = string.Format ("{0}/{1}", nowSize, maxSize);
				}

				public void SetTrainButtonEnabled(bool enabled)
				{
						HOTween.Complete(trainButtonLabel);
						trainButton.transform.GetComponent<BoxCollider>().enabled = enabled;
				}

				public void SetFocusedSlot (InventoryStorage.EquipType equipType)
				{
			tap_LabelA.text = TextManager.Instance["Inventory.ActorTitle"];
			tap_LabelB.text = TextManager.Instance["Inventory.WeaponTitle"];
				}
		
		/// <summary>
		/// Both previous models are hidden first, whichever mode the last preview used, so
		/// switching between weapon and hero leaves a single model on screen.
		/// </summary>
		public void SetPreview (SlotModel slotToUse, bool useWeapon)
		{
						if (savedHero != null) {
								GUIController.Instance.ActorWeaponPanel.HideHero (savedHero);
						}

						if (savedWeapon != null) {
								GUIController.Instance.ActorWeaponPanel.HideWeapon (savedWeapon);
						}

						if (slotToUse != null) {
								SetCombinationLabels (slotToUse, useWeapon);
						}
						
						if (slotToUse != null) {
								if (useWeapon) {
			// Weapon mode passes only the WeaponModel; the integer argument is heroPosition.z plus
			// the parent's local z, each truncated.
			savedWeapon = GUIController.Instance.ActorWeaponPanel.ShowWeapon (slotToUse.WeaponModel, heroPosition, 0.9f, (int)heroPosition.z + (int)transform.parent.localPosition.z, false, false);
				if (savedWeapon != null) {
					TurnOnTargetMove (savedWeapon.transform);
				}
			} else {
				savedHero = GUIController.Instance.ActorWeaponPanel.ShowHero (slotToUse, heroPosition, 0.9f, (int)heroPosition.z + (int)transform.parent.localPosition.z, false);
				if (savedHero != null) {
					TurnOnTargetMove (savedHero.transform);
										}
								}
						}
				}

				/// <summary>
				/// useWeapon picks the weapon's level and the weapon fusion caption, otherwise the
				/// actor's; a missing model shows Lv.0.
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
				}
		}
}
