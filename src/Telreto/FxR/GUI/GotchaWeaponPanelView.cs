/*
 * Shows a weapon's stats, option tags and description in a gacha weapon panel, and animates
 * changes after an upgrade, a reinforcement or an option change. SetWeapon lays out the text.
 * Depending on its flags, it also starts coroutines that reveal the new values after short waits.
 * The attack coroutine can chain into the cooldown one. Those paths read old values from
 * target.PrevWeaponModel, so that model must be present whenever isUpgrading, isReinforce or
 * isOpChange is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// 가챠 무기 정보를 출력하는 클래스
	/// </summary>
	public class GotchaWeaponPanelView : ViewBase
	{
		[SerializeField] private UILabel2 attack;
		[SerializeField] private UILabel2 cooltime;
		[SerializeField] private UILabel2 weaponType;

		[SerializeField] private GameObject trainObject;

		[SerializeField] private GameObject attackArrow;
		[SerializeField] private UILabel2 attackUp;

		[SerializeField] private GameObject cooltimeArrow;
		[SerializeField] private UILabel2 cooltimeUp;

		[SerializeField] private UILabel2 attackLabel;
		[SerializeField] private UILabel2 cooltimeLabel;
		[SerializeField] private UILabel2 weaponTypeLabel;

		[SerializeField] private List<UISprite> optionIcons;
		[SerializeField] private List<UILabel2> optionLabels;

		[SerializeField] private UILabel2 detailText;
		[SerializeField] private UILabel2 DefaultOptionLabel;

		[SerializeField] private Transform OpchangeEffectPos1;
		[SerializeField] private Transform OpchangeEffectPos2;
		[SerializeField] private AudioClip EffectSound;

		public override void Init()
		{
			base.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetWeapon(WeaponModel target, bool isUpgrading, bool isOpChange, bool isReinforce, bool isHaveItem, bool isGotchIn)
		{
			attackLabel.text = TextManager.Instance["Gotcha.InfoLabel.Attack"];
			cooltimeLabel.text = TextManager.Instance["Gotcha.InfoLabel.Cooltime"];
			weaponTypeLabel.text = TextManager.Instance["Gotcha.InfoLabel.WeaponType"];

			// The previous stats are shown and the arrows and new-value labels hidden, then
			// revealed in turn. Only one coroutine starts here: attack if it changed, otherwise
			// cooldown. The attack coroutine starts the cooldown one itself if both changed.
			// Reinforcement adds 2 s, so the attack arrow appears at 2.3 s instead of 0.3 s.
			if (isUpgrading || isReinforce)
			{
				trainObject.SetActive(true);
				attack.text = target.PrevWeaponModel.Attack.ToString();
				cooltime.text = target.PrevWeaponModel.Cooltime.ToString();

				attackArrow.SetActive(false);
				attackUp.gameObject.SetActive(false);

				cooltimeArrow.SetActive(false);
				cooltimeUp.gameObject.SetActive(false);

				if (target.PrevWeaponModel.Attack != target.Attack)
				{
					StartCoroutine(ShowUpgradeAniCoroutineAttack(isReinforce ? 2f : 0f, target));
				}
				else if (target.PrevWeaponModel.Cooltime != target.Cooltime)
				{
					StartCoroutine(ShowUpgradeAniCoroutineSpeed(isReinforce ? 2f : 0f, target.Cooltime));
				}
			}
			else
			{
				trainObject.SetActive(false);

				// Outside the upgrade path, attack is recomputed by OfflineManager.GetCalcAttack
				// from the Id and ReinforceVal rather than read from target.Attack.
				int attack = OfflineManager.Instance.GetCalcAttack(target.Id, 1, target.ReinforceVal, 1);
				this.attack.text = Convert.ToInt32(attack).ToString();
				this.cooltime.text = target.Cooltime.ToString();
			}
			weaponType.text = EnumToText.WeaponTypeToString(target.type);

			// tagCount counts the filled option slots; the hiding loop below disables every slot
			// from that index on.
			int tagCount = 0;
			if(isHaveItem)
			{
				// For an option change, the slots first show the previous options.
				// ShowOptionChangeAniCoroutine then swaps in the new ones.
				if (isOpChange)
				{
					if (target.PrevWeaponModel.OptionList != null && target.PrevWeaponModel.OptionList.Count != 0)
					{
						for (int i = 0; i < target.PrevWeaponModel.OptionList.Count; i++)
						{
							optionIcons[i].spriteName = "pop_gotcha_icon_option_" + target.PrevWeaponModel.OptionList[i].ToLower();
							optionLabels[i].text = TextManager.Instance["Option." + target.PrevWeaponModel.OptionList[i]];

							tagCount++;
						}
					}

					StartCoroutine(ShowOptionChangeAniCoroutine(target));
				}
				else if (target.OptionList != null && target.OptionList.Count != 0)
				{
					for (int i = 0; i < target.OptionList.Count; i++)
					{
						optionIcons[i].spriteName = "pop_gotcha_icon_option_" + target.OptionList[i].ToLower();
						optionLabels[i].text = TextManager.Instance["Option." + target.OptionList[i]];

						tagCount++;
					}
				}
				// The rank-based skill text, for example key "Gotcha.ItemSkillInfo_A" for rank
				// "A", shows when the item is not owned, or is owned and isGotchIn is set. It is
				// disabled otherwise.
				if (isGotchIn)
				{
					DefaultOptionLabel.text = TextManager.Instance["Gotcha.ItemSkillInfo_" + target.Rank];
				}
				else
				{
					DefaultOptionLabel.enabled = false;
				}
			}
			else
			{
				DefaultOptionLabel.text = TextManager.Instance["Gotcha.ItemSkillInfo_" + target.Rank];
			}

			// When isHaveItem is false, tagCount stays 0 and every option slot is hidden.
			for (int i = tagCount; i < optionIcons.Count && i < optionLabels.Count; i++)
			{
				optionIcons[i].enabled = false;
				optionLabels[i].enabled = false;
			}

			detailText.text = TextManager.Instance["Weapon." + target.Id + ".Description"];
		}
		
		/// <summary>
		/// 공격력 상승/하강 연출
		/// </summary>
		/// <param name="fTime">연출 대기 시간</param>
		/// <param name="target">출력할 무기 객체</param>
		/// <returns>IEnumerator</returns>
		IEnumerator ShowUpgradeAniCoroutineAttack(float fTime, WeaponModel target)
		{
			// The new attack goes to attackUp at once but stays hidden. Both cooldowns are
			// captured before the waits. The arrow appears after 0.3 s plus fTime and the value
			// 0.3 s later.
			attackUp.text = target.Attack.ToString();
			float prevCool = target.PrevWeaponModel.Cooltime;
			float cool = target.Cooltime;
			yield return new WaitForSeconds(0.3f + fTime);
			attackArrow.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			attackUp.gameObject.SetActive(true);

			// Chained with no extra delay, so the cooldown arrow follows 0.3 s after the attack
			// value appears.
			if (prevCool != cool)
			{
				StartCoroutine(ShowUpgradeAniCoroutineSpeed(0.0f, cool));
			}
		}

		/// <summary>
		/// 공격속도 상승/하강 연출
		/// </summary>
		/// <param name="fTime">연출 대기 시간</param>
		/// <param name="cool">쿨타임</param>
		/// <returns>IEnumerator</returns>
		IEnumerator ShowUpgradeAniCoroutineSpeed(float fTime, float cool)
		{
			// Unlike attack, the new cooldown replaces the main label immediately; only the arrow
			// and cooldownUp are delayed.
			cooltime.text = cool.ToString();
			yield return new WaitForSeconds(0.3f + fTime);
			cooltimeArrow.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			cooltimeUp.gameObject.SetActive(true);
		}

		/// <summary>
		/// 옵션 교체 연출
		/// </summary>
		/// <param name="target">출력할 무기 객체</param>
		/// <returns>IEnumerator</returns>
		IEnumerator ShowOptionChangeAniCoroutine(WeaponModel target)
		{
			// Handles only the first two slots. Each enabled slot fades out in about ten 0.1 alpha
			// steps. Slots that have a new option get a particle and a sound at that slot's
			// anchor, then after 0.2 s the new option fades in. Slots beyond the new option count
			// only fade out.
			yield return new WaitForSeconds(0.3f);

			for (int i = 0; i < 2; i++)
			{
				float tmpAlpha = 1f;
				if (optionIcons[i].enabled && optionLabels[i].enabled)
				{
					while (tmpAlpha > 0f)
					{
						tmpAlpha -= 0.1f;
						optionIcons[i].alpha = tmpAlpha;
						optionLabels[i].alpha = tmpAlpha;

						yield return new WaitForSeconds(0.01f);
					}
				}

				if (i < target.OptionList.Count)
				{
					// Skill Effect
					if (i == 0)
					{
						// Setting the position before the parent places the effect on the anchor,
						// and parenting makes it follow the anchor afterwards.
						Transform tmpEff = GameObject.Instantiate(ResourceManager.Instance.LoadEffectResource("Particle Outgame/SkillEffectParticle")) as Transform;
						tmpEff.position = OpchangeEffectPos1.position;
						tmpEff.parent = OpchangeEffectPos1;
					}
					else
					{
						Transform tmpEff = GameObject.Instantiate(ResourceManager.Instance.LoadEffectResource("Particle Outgame/SkillEffectParticle")) as Transform;
						tmpEff.position = OpchangeEffectPos2.position;
						tmpEff.parent = OpchangeEffectPos2;
					}

					// Plays only if a clip is assigned and the player's effect sound setting is
					// on.
					if (EffectSound != null && ModelManager.Instance.SettingStorage.EffectSound)
					{
						AudioSource.PlayClipAtPoint(EffectSound, i == 0 ? OpchangeEffectPos1.position : OpchangeEffectPos2.position);
					}
					yield return new WaitForSeconds(0.2f);
					optionIcons[i].enabled = true;
					optionIcons[i].spriteName = "pop_gotcha_icon_option_" + target.OptionList[i].ToLower();
					optionLabels[i].enabled = true;
					optionLabels[i].text = TextManager.Instance["Option." + target.OptionList[i]];
					tmpAlpha = 0f;
					while (tmpAlpha < 1f)
					{
						tmpAlpha += 0.1f;
						optionIcons[i].alpha = tmpAlpha;
						optionLabels[i].alpha = tmpAlpha;

						yield return new WaitForSeconds(0.01f);
					}
				}
			}
		}
	}
}
