/*
 * Shows one party entry in the guidebook: its name, member portraits tinted by collection state,
 * and a bonus text graded against thresholds read from localized text. GuidebookPartyPortrait
 * reuses the base portrait but tints with three colours copied in Init, so Init must run before
 * SetTargetItem. SetPartyEffect picks which numeric argument to grade by bonus type, and AddSuffix
 * compares it with the High and Middle thresholds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// 파티 목록 View
	/// </summary>
	public class GuidebookPartyItemView : ViewBase
	{
		/// <summary>
		/// 컬렉션 목록의 초상화 단위
		/// </summary>
		[Serializable]
		private class GuidebookPartyPortrait : GuidebookItemView.GuidebookPortrait
		{
			private Color nonColor;
			private Color hadColor;
			private Color haveColor;
			
			public void SetColor(Color non, Color had, Color have)
			{
				nonColor = non;
				hadColor = had;
				haveColor = have;
			}

			/// <summary>
			/// Declared with new, so calls through a GuidebookPartyPortrait reference, as guideList
			/// holds, use this version. It tints the background instead of changing its sprite.
			/// </summary>
			public new void SetBackground(bool collected, bool isExist)
			{
				if (!collected)
				{
					guideBackground.color = nonColor;
					actorWeapon.color = new Color(1, 1, 1, 0.5f);
				}
				else
				{
					if (isExist)
					{
						guideBackground.color = haveColor;
						actorWeapon.color = new Color(1, 1, 1, 1);
					}
					else
					{
						guideBackground.color = hadColor;
						actorWeapon.color = new Color(1, 1, 1, 1);
					}
				}
			}
		}

		[SerializeField] private UILabel2 partyName;
		[SerializeField] private UILabel2 partyEffect;

		[SerializeField] public Color hadColor;
		[SerializeField] public Color haveColor;
		[SerializeField] public Color nonColor;

		[SerializeField] private Color highLabelColor;
		[SerializeField] private Color middleLabelColor;
		[SerializeField] private Color lowLabelColor;

		[SerializeField] private GameObject itemFocus;

		[SerializeField] private List<GuidebookPartyPortrait> guideList = new List<GuidebookPartyPortrait>();

		public override void Init()
		{
			base.Init();

			foreach (var portrait in guideList)
			{
				// The colours are copied, so changing the inspector fields later has no effect
				// until Init runs again.
				portrait.SetColor(nonColor, hadColor, haveColor);
			}
			itemFocus.SetActive(false);
		}
		
		public void SetTargetItem(int target, ActorModel actor, bool collected)
        {
			// Unlike GuidebookItemView, the slot is enabled only inside the bounds check. The rank
			// outline uses SetRank, the name ending in "2".
			if (target < guideList.Count)
			{
				SetTargetItem(target, true);

				guideList[target].SetBackground(collected, ModelManager.Instance.InventoryStorage.ExistActor(actor.Id));
				guideList[target].SetPortrait(actor.skinName);
				guideList[target].SetRank(actor.Rank);
			}
		}

		public void SetTargetItem(int target, bool enable)
        {
			if (target < guideList.Count)
			{
				guideList[target].SetEnable(enable);
			}
		}

        public void SetPartyName(string partyname)
		{
			partyName.text = partyname;
		}

		public void SetCollected(bool collected)
		{			
				
		}

		public void setFocusOn()
		{
			itemFocus.SetActive(true);
		}

        public void setFocusOff()
		{
			itemFocus.SetActive(false);
		}

		public void SetPartyEffect(PartyStorage.PartyBonusType type, float cycle, int plus, float multi)
        {
			string effect = TextManager.Instance["Guidebook.Party." + type.ToString() + ".Name"] + " ";
			// Passed to StringUtil.Coloring in high, middle, low order.
			Color[] colors = new Color[] { highLabelColor, middleLabelColor, lowLabelColor};
			// AttackBonus is graded by the int plus, and PartyAttack by cycle. The listed ratio
			// types are graded by multi. Any other type leaves only the name followed by a space.
			switch(type)
            {
				case PartyStorage.PartyBonusType.AttackBonus:
					effect += AddSuffix(type, plus, colors);
					break;
				case PartyStorage.PartyBonusType.AttackRaise:
				case PartyStorage.PartyBonusType.CriticalRaise:
				case PartyStorage.PartyBonusType.CooltimeDecrease:
				case PartyStorage.PartyBonusType.RangeIncrease:
				case PartyStorage.PartyBonusType.BerserkScoreBonus:
				case PartyStorage.PartyBonusType.KillScoreBonus:
				case PartyStorage.PartyBonusType.GainExpensiveRuby:
					effect += AddSuffix(type, multi, colors);
					break;
				case PartyStorage.PartyBonusType.PartyAttack:
					effect += AddSuffix(type, cycle, colors);
					break;
				default:
					break;
            }
			partyEffect.text = effect;
        }

		private string AddSuffix(PartyStorage.PartyBonusType type, object number, Color[] colors)
        {
			// The boxed type picks the branch. A value at or above High.Upper gets High, else at
			// or above Middle.Upper gets Middle, else Low. For example, multi 1.5 with uppers
			// "2.0" and "1.2" gives the Middle content. Any other type returns an empty string.
			if(number is float)
            {
				// The table text keeps a dot as decimal separator, so float.Parse reads it in the
				// invariant culture.
				if ((float)number >= float.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"], System.Globalization.CultureInfo.InvariantCulture))
				{
					return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"], colors);
				}
				if ((float)number >= float.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"], System.Globalization.CultureInfo.InvariantCulture))
				{
					return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"], colors);
				}
				return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"], colors);
			}
			if(number is int)
            {
				if ((int)number >= int.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"]))
				{
					return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"], colors);
				}
				if ((int)number >= int.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"]))
				{
					return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"], colors);
				}
				return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"], colors);
			}
			return string.Empty;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
