/*
 * Drives one gotcha platform: its base and rank sprites, an actor or weapon preview placed at its
 * anchor through the actor-weapon panel, and a tap that opens an info popup. Call SetBase before
 * SetPreview, because the preview's depth comes from ZValue, which reads the stored base name.
 * SetGotchaModel must be given a model before any tap reaches OnPlatformPressed.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GotchaPlatform : MonoBehaviour
	{
		[SerializeField] private UISprite baseSprite;
		private string currentBaseName;
		[SerializeField] private string goldBaseName;
		[SerializeField] private string silverBaseName;
		[SerializeField] private string bronzeBaseName;

		[SerializeField] private UISprite rankSprite;
		private string currentRankName;
		[SerializeField] private string SRankName;
		[SerializeField] private string ARankName;
		[SerializeField] private string BRankName;
		[SerializeField] private string CRankName;

		[SerializeField]
		private Transform anchor;

		[SerializeField]
		private UISprite bubble;

		[SerializeField]
		private UILabel2 count;
		
		[SerializeField]
		private string popupPath;

		private GUIWeapon weaponGUI;
		private GUIShopItem itemGUI;
		private SlotToActor actorGUI;
		private GotchaModel hasGotchaModel;

		public GotchaModel SetGotchaModel
		{
			set { hasGotchaModel = value; }
		}

		public int ZValue
		{
			get
			{
				// Gold gives -1, silver -2 and bronze -3; any other name, including no name set
				// yet, gives 0.
				switch (currentBaseName)
				{
					case "gold":
						return -1;
					case "silver":
						return -2;
					case "bronze":
						return -3;
					default:
						return 0;
				}
			}
		}

		public void SetRank(string rankName)
		{
			currentRankName = rankName;
			// Unlike SetBase, rank matching here is case-sensitive. An unknown rank keeps the old
			// sprite, but its name is still stored for SetBling.
			switch (rankName)
			{
				case "S":
					rankSprite.spriteName = SRankName;
					break;
				case "A":
					rankSprite.spriteName = ARankName;
					break;
				case "B":
					rankSprite.spriteName = BRankName;
					break;
				case "C":
					rankSprite.spriteName = CRankName;
					break;
				default:
					break;
			}
		}

		public void SetBase(string baseName)
		{
			// The lowercased name is stored, so "Gold" reaches ZValue and SetBling as "gold".
			currentBaseName = baseName.ToLower();
			switch (baseName.ToLower())
			{
				case "gold":
					baseSprite.spriteName = goldBaseName;
					break;
				case "silver":
					baseSprite.spriteName = silverBaseName;
					break;
				case "bronze":
					baseSprite.spriteName = bronzeBaseName;
					break;
				default:
					break;
			}
		}

		public void SetPreview(GotchaType gotchaType, GotchaModel t)
		{
			// The preview is always created first and then hidden if the model is not DrawAble;
			// any other gotcha type shows nothing.
			switch (gotchaType)
			{
				case GotchaType.ACTOR:
					SetActor(t.SlotModel);
					if (!t.DrawAble)
					{
						GUIController.Instance.ActorWeaponPanel.HideHero(actorGUI);
					}
				    break;
				case GotchaType.WEAPON:
					SetWeapon(t.WeaponModel);
					if (!t.DrawAble)
					{
						GUIController.Instance.ActorWeaponPanel.HideWeapon(weaponGUI);
					}
					break;
				default:
					break;
			}
		}

		private void SetWeapon(WeaponModel weaponModel)
		{
			SetBubble(false);
			weaponGUI = GUIController.Instance.ActorWeaponPanel.ShowWeapon(weaponModel, anchor.transform.position, 0.45f, ZValue, false, CheckGlobal(anchor.transform.position));
		}
		private void SetActor(SlotModel slotModel)
		{
			SetBubble(false);
			actorGUI = GUIController.Instance.ActorWeaponPanel.ShowHero(slotModel, anchor.transform.position, 0.55f, ZValue, false, CheckGlobal(anchor.transform.position));
		}

		private bool CheckGlobal(Vector3 position)
		{
			// Returns true when |x| + |y| of the anchor is at most 10: (3, 4) sums to 7 and gives
			// true, while (8, 5) sums to 13 and gives false.
			if (Math.Abs(position.x) + Math.Abs(position.y) > 10)
				return false;
			return true;
		}

		private void SetBubble(bool enabled)
		{
			count.enabled = enabled;
			bubble.enabled = enabled;
		}

		private void SetBubble(bool enabled, int amount)
		{
			SetBubble(enabled);
			count.text = string.Format("x{0}", amount);
		}

		public void SetBling(bool isOn)
		{
			if (isOn)
			{
				// Sprite names are rebuilt from the stored names; for example, base "gold" with
				// bling on gives "gotcha_base_gold_B". This replaces the names set from the
				// serialized fields.
				baseSprite.spriteName = "gotcha_base_" + currentBaseName + "_B";
				rankSprite.spriteName = "gotcha_base_" + currentRankName + "_B";
			}
			else
			{
				baseSprite.spriteName = "gotcha_base_" + currentBaseName;
				rankSprite.spriteName = "gotcha_base_" + currentRankName;
			}
		}
		
		public void RemovePlatformItem()
		{
			// Only the first non-null preview is hidden, and the reference to it is kept
			// afterwards.
			if(actorGUI != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideHero(actorGUI);
			}
			else if(weaponGUI != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideWeapon(weaponGUI);
			}
			else if(itemGUI != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideShopItem(itemGUI);
			}
		}

		public void OnPlatformPressed(GameObject sender)
		{
			// A tap on a platform whose model is not DrawAble does nothing.
			if(!hasGotchaModel.DrawAble)
			{
				return;
			}

			var metadata = new GotchaPopupEntityMetaData() {
				Popup = GotchaPopupType.INFO.ToString(),
				Gotcha = hasGotchaModel,
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};
			GUIController.Instance.OpenEntityPopup(popupPath, metadata);
		}
	}
}
