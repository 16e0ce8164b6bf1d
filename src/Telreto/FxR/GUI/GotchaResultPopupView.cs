/*
 * Fills a gacha result popup with the obtained weapon's or hero's stats, option tags, description
 * and rank-coloured name, and shows a 3D preview of it. setInfo activates one of two panel objects
 * and hands the model to the matching nested holder, InfoWeapon or InfoActor, which build every
 * text from TextManager keys made from the model's Id. SetPreview and OnDestroy share savedHero
 * and savedWeapon: each new preview first hides the one before it, and destroying the view hides
 * any preview still shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// 가챠 결과 팝업의 뷰
	/// </summary>
	public class GotchaResultPopupView : PopupView
	{
		#region Serializable
		
		/// <summary>
		/// 연출로 나온 무기 정보 클래스
		/// </summary>
		[Serializable]
		class InfoWeapon
		{
			[SerializeField] private UILabel2 attack;
			[SerializeField] private UILabel2 cooltime;
			[SerializeField] private UILabel2 weaponType;

			[SerializeField] private UILabel2 attackLabel;
			[SerializeField] private UILabel2 cooltimeLabel;
			[SerializeField] private UILabel2 weaponTypeLabel;

			[SerializeField] private List<UISprite> optionIcons;
			[SerializeField] private List<UILabel2> optionLabels;

			[SerializeField] private UILabel2 detailText;
			[SerializeField] private UILabel2 NameLabel;
			[SerializeField] private UILabel2 TypeLabel;

			/// <summary>
			/// Fixed captions come first, then the stat values, then one option slot per entry of
			/// OptionList in order. Every slot from the option count onward is disabled, so 2
			/// options on 4 slots leave slots 2 and 3 hidden. The name colour is looked up in
			/// rankColor by ModelUtil.ToIntRank, so rankColor needs an entry at every index that
			/// method can return.
			/// </summary>
			public void set(WeaponModel target, List<Color> rankColor)
			{
				int tagCount = 0;

				attackLabel.text = TextManager.Instance["Gotcha.InfoLabel.Attack"];
				cooltimeLabel.text = TextManager.Instance["Gotcha.InfoLabel.Cooltime"];
				weaponTypeLabel.text = TextManager.Instance["Gotcha.InfoLabel.WeaponType"];

				attack.text = target.Attack.ToString();
				cooltime.text = target.Cooltime.ToString();
				weaponType.text = EnumToText.WeaponTypeToString(target.type);
				if (target.OptionList != null && target.OptionList.Count != 0)
				{
					for (int i = 0; i < target.OptionList.Count; i++)
					{
						optionIcons[i].enabled = true;
						optionLabels[i].enabled = true;
						// The sprite name uses the lower-cased option key while the text key keeps
						// its case: option "Fire" gives sprite "pop_gotcha_icon_option_fire" and
						// key "Option.Fire".
						optionIcons[i].spriteName = "pop_gotcha_icon_option_" + target.OptionList[i].ToLower();
						optionLabels[i].text = TextManager.Instance["Option." + target.OptionList[i]];

						tagCount++;
					}
				}

				// tagCount is 0 when the option list is null or empty, so every slot is hidden.
				// The loop stops at the shorter of the two lists.
				for (int i = tagCount; i < optionIcons.Count && i < optionLabels.Count; i++)
				{
					optionIcons[i].enabled = false;
					optionLabels[i].enabled = false;
				}

				detailText.text = TextManager.Instance["Weapon." + target.Id + ".Description"];
				NameLabel.color = rankColor[ModelUtil.ToIntRank(target.Rank)];
				NameLabel.text = TextManager.Instance["Weapon." + target.Id + ".Name"];
				TypeLabel.text = TextManager.Instance["Gotcha.GotchaType.Weapon"];
			}
		}

		/// <summary>
		/// 연출로 나온 영웅 정보 클래스
		/// </summary>
		[Serializable]
		class InfoActor
		{
			[SerializeField] private UILabel2 attack;
			[SerializeField] private UILabel2 agility;
			[SerializeField] private UILabel2 mainWeapon;
			[SerializeField] private UILabel2 uniqueWeapon;

			[SerializeField] private UILabel2 attackLabel;
			[SerializeField] private UILabel2 agilityLabel;
			[SerializeField] private UILabel2 mainWeaponLabel;
			[SerializeField] private UILabel2 uniqueWeaponLabel;

			[SerializeField] private UISprite uniqueWeaponIcon;

			[SerializeField] private List<UISprite> optionIcons;
			[SerializeField] private List<UILabel2> optionLabels;

			[SerializeField] private UILabel2 details;
			[SerializeField] private UILabel2 NameLabel;
			[SerializeField] private UILabel2 TypeLabel;

			/// <summary>
			/// Works like InfoWeapon.set, with hero captions. Attack and speed go through
			/// Convert.ToInt32 so they display as whole numbers.
			/// </summary>
			public void set(ActorModel target, List<Color> rankColor)
			{
				int tagCount = 0;

				attackLabel.text = TextManager.Instance["Gotcha.InfoLabel.Attack"];
				agilityLabel.text = TextManager.Instance["Gotcha.InfoLabel.Speed"];
				mainWeaponLabel.text = TextManager.Instance["Gotcha.InfoLabel.MainWeapon"];
				uniqueWeaponLabel.text = TextManager.Instance["Gotcha.InfoLabel.UniqueWeapon"];

				attack.text = Convert.ToInt32(target.Attack).ToString();
				agility.text = Convert.ToInt32(target.Speed).ToString();
				mainWeapon.text = EnumToText.WeaponTypeToString(target.prefer);

				// The unique weapon icon, caption and value show only when best is non-empty. The
				// value text is still assigned either way.
				uniqueWeaponIcon.enabled = !string.IsNullOrEmpty(target.best);
				uniqueWeaponLabel.enabled = !string.IsNullOrEmpty(target.best);
				uniqueWeapon.enabled = !string.IsNullOrEmpty(target.best);
				uniqueWeapon.text = TextManager.Instance["Weapon." + target.best + ".Name"];
				if (target.OptionList != null && target.OptionList.Count != 0)
				{
					for (int i = 0; i < target.OptionList.Count; i++)
					{
						optionIcons[i].enabled = true;
						optionLabels[i].enabled = true;
						optionIcons[i].spriteName = "pop_gotcha_icon_option_" + target.OptionList[i].ToLower();
						optionLabels[i].text = TextManager.Instance["Option." + target.OptionList[i]];

						tagCount++;
					}
				}

				for (int i = tagCount; i < optionIcons.Count && i < optionLabels.Count; i++)
				{
					optionIcons[i].enabled = false;
					optionLabels[i].enabled = false;
				}

				details.text = TextManager.Instance["Hero." + target.Id + ".Description"];
				NameLabel.color = rankColor[ModelUtil.ToIntRank(target.Rank)];
				NameLabel.text = TextManager.Instance["Hero." + target.Id + ".Name"];
				TypeLabel.text = TextManager.Instance["Gotcha.GotchaType.Actor"];
			}
		}

		#endregion
		
		[SerializeField] private UILabel2 titleNameLabel;
		[SerializeField] private Vector3 modelPosition;

		[SerializeField] private UISprite ribbon;
		[SerializeField] private UILabel2 ribbonRankName;

		[SerializeField] private GameObject Info_Weapon;
		[SerializeField] private GameObject Info_Actor;

		[SerializeField] private InfoWeapon InfoClsWeapon;
		[SerializeField] private InfoActor InfoClsActor;

		[SerializeField] private UILabel2 SummonCountInfo;

		[SerializeField] private UILabel2 WeChatButtonLabel;
		[SerializeField] private GameObject WeChatButton;

		/// <summary>
		/// Indexed by ModelUtil.ToIntRank of the shown model's rank in both info holders.
		/// </summary>
		[SerializeField] private List<Color> rankColor;

		/// <summary>
		/// Previews currently on screen. SetPreview replaces them and OnDestroy hides them.
		/// </summary>
		private SlotToActor savedHero = null;
		private GUIWeapon savedWeapon = null;
		
		public override void Init()
		{
			base.Init();

			// Cleared here so a reused view does not hide previews left over from an earlier
			// showing.
			savedHero = null;
			savedWeapon = null;

			titleNameLabel.text = TextManager.Instance["Gotcha.GotchaTitle.Result"];
			WeChatButtonLabel.text = TextManager.Instance["Boast.StableLabels.BoastButtonLabel"];
			WeChatButton.SetActive(false);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// 프리뷰 오브젝트가 뷰가 삭제되어도 사라지지 않게 강제로 삭제
			if (GUIController.Instance != null && GUIController.Instance.ActorWeaponPanel != null)
			{
				// Reached only while both the controller and its panel still exist; otherwise the
				// previews are left as they are.
				if (savedHero != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(savedHero);
				}

				if (savedWeapon != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy(savedWeapon);
				}
			}
		}

		/// <summary>
		/// 가챠 소환 획득 갯수 타이틀 표시
		/// </summary>
		/// <param name="count">획득 갯수</param>
		public void setSummonCountInfo(int count)
		{
			// count fills the first format placeholder of the localized summon result text.
			SummonCountInfo.text = string.Format(TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonResult"], count);
		}

		/// <summary>
		/// 획득된 정보 표시
		/// </summary>
		/// <param name="slotToUse">획득된 슬롯 모델</param>
		/// <param name="useWeapon">무기 사용 여부</param>
		public void setInfo(SlotModel slotToUse, bool useWeapon)
		{
			// Exactly one of the two info panels ends up active. slotToUse must carry the model
			// that matches useWeapon.
			if (useWeapon)
			{
				Info_Weapon.SetActive(true);
				Info_Actor.SetActive(false);
				InfoClsWeapon.set(slotToUse.WeaponModel, rankColor);
			}
			else
			{
				Info_Weapon.SetActive(false);
				Info_Actor.SetActive(true);
				InfoClsActor.set(slotToUse.ActorModel, rankColor);
			}
		}

		/// <summary>
		/// 획득된 슬롯이 중급 이상일 경우 리본과 리본 랭크 이미지를 표시
		/// </summary>
		/// <param name="rank">리본 정보</param>
		public void SetRibbon(string rank)
		{
			// Nothing in this view turns the ribbon off again. The rank string is used unchanged,
			// so rank "S" gives sprite "pop_ribbon_rank_S" and label "S".
			ribbon.gameObject.SetActive(true);
			ribbonRankName.gameObject.SetActive(true);

			ribbon.spriteName = "pop_ribbon_rank_" + rank;
			ribbonRankName.text = rank;
		}

		/// <summary>
		/// 무기나 영웅의 프리뷰 표시
		/// </summary>
		/// <param name="slotToUse">획득된 슬롯 모델</param>
		/// <param name="useWeapon">무기 사용 여부</param>
		public void SetPreview(SlotModel slotToUse, bool useWeapon)
		{
			// Hiding first keeps at most one preview on screen. Passing null for slotToUse only
			// hides.
			if (savedHero != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideHero(savedHero);
			}

			if (savedWeapon != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideWeapon(savedWeapon);
			}

			if (slotToUse != null)
			{
				if (useWeapon)
				{
					// The int argument adds the two z values after truncating each one separately.
					// For example, modelPosition.z 5.7 and parent z -2.3 give 5 + (-2) = 3.
					// TurnOnTargetMove runs only when the panel returned an object.
					savedWeapon = GUIController.Instance.ActorWeaponPanel.ShowWeapon(slotToUse.WeaponModel, modelPosition, 0.65f, (int)modelPosition.z + (int)transform.parent.localPosition.z, false, false);

					if (savedWeapon != null)
					{
						TurnOnTargetMove(savedWeapon.transform);
					}
				}
				else
				{
					savedHero = GUIController.Instance.ActorWeaponPanel.ShowHero(slotToUse, modelPosition, 0.65f, (int)modelPosition.z + (int)transform.parent.localPosition.z, false);

					if (savedHero != null)
					{
						TurnOnTargetMove(savedHero.transform);
					}
				}
			}
		}
	}
}
