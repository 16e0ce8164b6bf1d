/*
 * Shows a grid of collection portraits for heroes or weapons and opens an info popup for the one
 * pressed. Each GuidebookPortrait is paired by index with a StringTag in stringTags. SetTargetItem
 * writes the item's Id into the tag and styles the portrait. OnPortraitPressed reads that Id back
 * from the pressed object to build the popup metadata. Init enables every portrait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// 컬렉션 목록 View
	/// </summary>
	public class GuidebookItemView : ViewBase
	{
		/// <summary>
		/// 컬렉션 목록의 초상화 단위
		/// </summary>
		[Serializable]
		public class GuidebookPortrait
		{
			[SerializeField] protected UISlicedSprite guideBackground;
			[SerializeField] protected UITexture actorWeapon;
			[SerializeField] protected UITexture rankIcon;

			public void SetEnable(bool enable)
			{
				// Besides toggling visibility, this resets the background and portrait to opaque
				// white, undoing tints from SetBackground.
				if (guideBackground != null)
				{
					guideBackground.enabled = enable;
					guideBackground.color = new Color(1, 1, 1, 1);
				}
				if (actorWeapon != null)
				{
					actorWeapon.enabled = enable;
					actorWeapon.color = new Color(1, 1, 1, 1);
				}
				if (rankIcon != null)
				{
					rankIcon.enabled = enable;
				}
			}

			public void SetBackground(bool collected, bool isExist)
			{
				// Three looks: not collected uses the off sprite with a half-transparent portrait;
				// collected and owned is fully opaque; collected but not owned uses the on sprite
				// with the background at 0.2 alpha.
				if (!collected)
				{
					guideBackground.spriteName = "Guide_BG_Thumb_Off";
					guideBackground.color = new Color(1, 1, 1, 1);
					actorWeapon.color = new Color(1, 1, 1, 0.5f);
				}
				else
				{
					if (isExist)
					{
						guideBackground.spriteName = "Guide_BG_Thumb_On";
						guideBackground.color = new Color(1, 1, 1, 1);
						actorWeapon.color = new Color(1, 1, 1, 1);
					}
					else
					{
						guideBackground.spriteName = "Guide_BG_Thumb_On";
						guideBackground.color = new Color(1, 1, 1, 0.2f);
						actorWeapon.color = new Color(1, 1, 1, 1);
					}
				}
			}
			
			public void SetRank(string rank)
			{
				if (rankIcon != null)
				{
					// Rank "S" loads "guidebook_outline_party_s2". SetRank2 loads the same name
					// without the trailing "2".
					var rankName = "guidebook_outline_party_" + rank.ToLower() + "2";

					rankIcon.mainTexture = ResourceManager.Instance.LoadDefaultResource(rankName);
				}
			}
			public void SetRank2(string rank)
			{
				if (rankIcon != null)
				{
					var rankName = "guidebook_outline_party_" + rank.ToLower();

					rankIcon.mainTexture = ResourceManager.Instance.LoadDefaultResource(rankName);
				}
			}
			
			public void SetPortrait(string path)
			{
				actorWeapon.mainTexture = ResourceManager.Instance.LoadThumbResource(path);
			}
			
			public void SetWeaponPortrait(string path)
			{
				actorWeapon.mainTexture = ResourceManager.Instance.LoadThumbResource(path);
			}
		}
		
		/// <summary>
		/// Index i here pairs with index i in stringTags.
		/// </summary>
		[SerializeField] private List<GuidebookPortrait> guideList = new List<GuidebookPortrait>();

		[SerializeField] private List<StringTag> stringTags;
		
		[SerializeField] private string infoPopupPath;

		/// <summary>
		/// Number of portrait slots, counted from guideList alone.
		/// </summary>
		public int Portraits { get { return guideList.Count; } }

		public override void Init()
		{
			base.Init();

			for (int i = 0; i < guideList.Count; i++)
			{
				SetTargetItem(i, true);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		public void SetTargetItem(int target, ActorModel actor, bool collected)
		{
			// The slot is enabled first. The tag and looks are set only when target is within both
			// guideList and stringTags.
			SetTargetItem(target, true);

			if(target < guideList.Count
				&& target < stringTags.Count)
			{
				stringTags[target].StrTag = actor.Id;
				guideList[target].SetBackground(collected, ModelManager.Instance.InventoryStorage.ExistActor(actor.Id));
				guideList[target].SetRank2(actor.Rank);
				guideList[target].SetPortrait(actor.skinName);
			}
		}

		public void SetTargetItem(int target, WeaponModel weapon, bool collected)
		{
			SetTargetItem(target, true);

			if(target < guideList.Count
				&& target < stringTags.Count)
			{
				stringTags[target].StrTag = weapon.Id;
				guideList[target].SetBackground(collected, ModelManager.Instance.InventoryStorage.ExistWeapon(weapon.Id));
				guideList[target].SetRank2(weapon.Rank);
				guideList[target].SetWeaponPortrait(weapon.keyImageValue);
			}
		}
		
		public void SetTargetItem(int target, bool enable)
		{
			if (target < guideList.Count)
			{
				guideList[target].SetEnable(enable);
			}
		}
		
		/// <summary>
		/// 정보창 팝업을 띄운다.
		/// </summary>
		/// <param name="sender">클릭된 객체</param>
		public void OnPortraitPressed(GameObject sender)
		{
			// The pressed object must carry a StringTag. WhereIt maps its Id to a model type:
			// heroes fill Slot and weapons fill Weapon. Any other type opens no popup.
			string tag = sender.GetComponent<StringTag>().StrTag;
			GotchaPopupEntityMetaData metaData = null;
			Type type = ModelManager.Instance.GuidebookStorage.WhereIt(tag);

			if (type == typeof(ActorModel))
			{
				metaData = new GotchaPopupEntityMetaData
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Slot = ModelManager.Instance.GuidebookStorage.GetInstantSlotModel(tag),
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
			}
			else if (type == typeof(WeaponModel))
			{
				metaData = new GotchaPopupEntityMetaData
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Weapon = ModelManager.Instance.GuidebookStorage.GetInstantWeaponModel(tag),
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
			}

			if (metaData != null)
			{				
					GUIController.Instance.OpenEntityPopup(infoPopupPath, metaData);
			}

		}
	}
}
