/*
 * Fills the stat panel for a character on the gotcha screens and animates changes. SetActorModel
 * writes labels, then either shows the previous attack and speed with new values revealed by timed
 * coroutines, or shows stats computed by OfflineManager; it also fills weapon, option slots and
 * description. On an option change the old options are drawn first, and
 * ShowOptionChangeAniCoroutine swaps the first two slots to the new options with a fade, particle
 * and sound. The attack coroutine starts the speed one itself, so the two reveals run in sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
	public class GotchaActorPanelView : ViewBase
	{
		[SerializeField]
		private UILabel2 attack;
		[SerializeField]
		private UILabel2 agility;
		[SerializeField]
		private UILabel2 mainWeapon;

		[SerializeField]
		private UILabel2 uniqueWeapon;

		[SerializeField]
		private GameObject trainObject;
		[SerializeField]
		private GameObject attackArrow;

		[SerializeField]
		private UILabel2 attackUp;
		[SerializeField]
		private GameObject agilityArrow;

		[SerializeField]
		private UILabel2 agilityUp;

		[SerializeField]
		private UILabel2 attackLabel;
		[SerializeField]
		private UILabel2 agilityLabel;
		[SerializeField]
		private UILabel2 mainWeaponLabel;
		[SerializeField]
		private UILabel2 uniqueWeaponLabel;
		[SerializeField]
		private UISprite uniqueWeaponIcon;

		[SerializeField]
		private List<UISprite> optionIcons;
		[SerializeField]
		private List<UILabel2> optionLabels;

		[SerializeField]
		private UILabel2 details;
		[SerializeField]
		private UILabel2 DefaultOptionLabel;

		[SerializeField]
		private Transform OpchangeEffectPos1;
		[SerializeField]
		private Transform OpchangeEffectPos2;

		[SerializeField]
		private AudioClip EffectSound;

		public GotchaActorPanelView()
		{
		}

		public override void Init()
		{
			base.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetActorModel (ActorModel target, bool isUpgrading,  bool isOpChange, bool isReinforce, bool isHaveItem, bool isGotchIn)
		{
			attackLabel.text = TextManager.Instance["Gotcha.InfoLabel.Attack"];
			agilityLabel.text = TextManager.Instance["Gotcha.InfoLabel.Speed"];
			mainWeaponLabel.text = TextManager.Instance["Gotcha.InfoLabel.MainWeapon"];
			uniqueWeaponLabel.text = TextManager.Instance["Gotcha.InfoLabel.UniqueWeapon"];


			// Reinforce delays the first reveal by 2 extra seconds, upgrading by none. Attack is
			// compared exactly, speed after Convert.ToInt32 rounding, so 10.4 to 10.6 (10 versus
			// 11) animates but 10.2 to 10.4 does not.
			if (isUpgrading || isReinforce)
			{
        float delay = isReinforce ? 2.0f : 0.0f;
				trainObject.SetActive(true);
				attack.text = Convert.ToInt32(target.PrevActorModel.Attack).ToString();
				agility.text = Convert.ToInt32(target.PrevActorModel.Speed).ToString();
				
				attackArrow.SetActive(false);
				attackUp.gameObject.SetActive(false);
				agilityArrow.SetActive(false);
				agilityUp.gameObject.SetActive(false);
				// When attack changed, its coroutine also handles speed afterwards; only otherwise
				// is speed started here, so speed is never animated twice.
				if (target.PrevActorModel.Attack != target.Attack)
				{
					StartCoroutine(ShowUpgradeAniCoroutineAttack(delay, target));
				}
				else
				{
					if (Convert.ToInt32(target.PrevActorModel.Speed) != Convert.ToInt32(target.Speed))
					{
						StartCoroutine(ShowUpgradeAniCoroutineSpeed(delay, target.Speed));
					}
				}
				
			}
			else
			{
				trainObject.SetActive(false);
				int calcAttack = OfflineManager.Instance.GetCalcAttack (target.Id, 1, target.ReinforceVal, 0);
				float calcSpeed = OfflineManager.Instance.GetCalcSpeed (target.Id, 1, target.ReinforceVal);



				attack.text = Convert.ToInt32(calcAttack).ToString();
				agility.text = Convert.ToInt32(calcSpeed).ToString();
				

			}



			mainWeapon.text = EnumToText.WeaponTypeToString(target.prefer);
      // The unique weapon row shows only with an item and a non-empty best value; its text is set
      // even when hidden.
      if (isHaveItem)
      {
          uniqueWeaponIcon.enabled = !string.IsNullOrEmpty(target.best);
          uniqueWeaponLabel.enabled = !string.IsNullOrEmpty(target.best);
          uniqueWeapon.enabled = !string.IsNullOrEmpty(target.best);
          uniqueWeapon.text = TextManager.Instance["Weapon." + target.best + ".Name"];
      }else{
        uniqueWeaponIcon.enabled = false;
        uniqueWeaponLabel.enabled = false;
        uniqueWeapon.enabled = false;
      }

			// Counts the option slots filled below; slots from this index up are hidden
			// afterwards. Each option list is expected to fit within optionIcons and optionLabels.
			int n_active = 0;
			if (isHaveItem)
			{
				// The previous options are drawn first so the coroutine can fade them out and
				// bring in the new ones.
				if (isOpChange)
				{
					if (target.PrevActorModel.OptionList != null && target.PrevActorModel.OptionList.Count != 0)
					{
						for (int i = 0; i < target.PrevActorModel.OptionList.Count; ++i)
						{
							optionIcons[i].spriteName = "pop_gotcha_icon_option_" + target.PrevActorModel.OptionList[i].ToLower();
							optionLabels[i].text = TextManager.Instance["Option." + target.PrevActorModel.OptionList[i]];
							n_active++;
						}
					}
					StartCoroutine(ShowOptionChangeAniCoroutine(target));
				}
				else
				{
					if (target.OptionList != null && target.OptionList.Count != 0)
					{
						for (int i = 0; i < target.OptionList.Count; ++i)
						{
							optionIcons[i].spriteName = "pop_gotcha_icon_option_" + target.OptionList[i].ToLower();
							optionLabels[i].text = TextManager.Instance["Option." + target.OptionList[i]];
							n_active++;
						}
					}
				}
        // With an item the rank skill text is shown only when isGotchIn is true, otherwise the
        // label is disabled; without an item the text is always set.
        if(isGotchIn) 
        {
          DefaultOptionLabel.text = TextManager.Instance["Gotcha.ItemSkillInfo_" + target.Rank];
        }else{
          DefaultOptionLabel.enabled=false;
        }
			}
			else
			{
				DefaultOptionLabel.text = TextManager.Instance["Gotcha.ItemSkillInfo_" + target.Rank];
			}

			// Stops at the shorter list, so a count mismatch never indexes past either one.
			for (int i = n_active; i < optionIcons.Count && i < optionLabels.Count; ++i)
			{
				optionIcons[i].enabled = false;
				optionLabels[i].enabled = false;
			}

			details.text = TextManager.Instance["Hero." + target.Id + ".Description"];
		}

		/// <summary>
		/// Timeline with a reinforce delay of 2: attack arrow at 2.3 s, new attack at 2.6 s, then,
		/// if the rounded speed changed, its arrow at 2.9 s and its value at 3.2 s. Speeds are read
		/// before the wait, and the new attack text is set while still hidden.
		/// </summary>
		private IEnumerator ShowUpgradeAniCoroutineAttack(float fTime, ActorModel target)
		{
			attackUp.text = Convert.ToInt32(target.Attack).ToString();
			
			float prevSpeed = target.PrevActorModel.Speed;
			float speed = target.Speed;
			yield return new WaitForSeconds(0.3f + fTime);
			
			attackArrow.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			
			attackUp.gameObject.SetActive(true);

			if (Convert.ToInt32(prevSpeed) != Convert.ToInt32(speed))
			{
				StartCoroutine(ShowUpgradeAniCoroutineSpeed(0, speed));
			}
			
		}

		private IEnumerator ShowUpgradeAniCoroutineSpeed(float fTime, float speed)
		{
			agilityUp.text = Convert.ToInt32(speed).ToString();
			yield return new WaitForSeconds(0.3f + fTime);

			agilityArrow.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			
			agilityUp.gameObject.SetActive(true);
		}

		/// <summary>
		/// Needs at least two option slots. Each of the first two slots fades out in 0.1 steps only
		/// if both its icon and label are enabled; a slot with a new option then gets a particle
		/// parented to its effect anchor, a sound when the effect-sound setting is on, a 0.2 s
		/// pause, the new sprite and text, and a fade back in. A slot without a new option stays
		/// faded out.
		/// </summary>
		private IEnumerator ShowOptionChangeAniCoroutine(ActorModel target)
		{
			yield return new WaitForSeconds(0.3f);
			for (int i = 0; i < 2; ++i)
			{
				float tmpAlpha = 1f;
				if (optionIcons[i].enabled && optionLabels[i].enabled)
				{
					while (tmpAlpha > 0)
					{
						tmpAlpha -= 0.1f;
						optionIcons[i].alpha = tmpAlpha;
						optionLabels[i].alpha = tmpAlpha;
						yield return new WaitForSeconds(0.01f);
					}
				}
				

				if (i < target.OptionList.Count)
				{
					if (i == 0)
					{
						Transform tmpEff = Instantiate(ResourceManager.Instance.LoadEffectResource("Particle Outgame/SkillEffectParticle")) as Transform;
						tmpEff.position = OpchangeEffectPos1.position;
						tmpEff.parent = OpchangeEffectPos1;
					}
					else{
						Transform tmpEff = Instantiate(ResourceManager.Instance.LoadEffectResource("Particle Outgame/SkillEffectParticle")) as Transform;
						tmpEff.position = OpchangeEffectPos2.position;
						tmpEff.parent = OpchangeEffectPos2;
					}
					if (EffectSound != null &&  ModelManager.Instance.SettingStorage.EffectSound)
					{
						AudioSource.PlayClipAtPoint(EffectSound, i == 0 ? OpchangeEffectPos1.position : OpchangeEffectPos2.position);
					}
					yield return new WaitForSeconds(0.2f);
					optionIcons[i].enabled = true;
					optionIcons[i].spriteName = "pop_gotcha_icon_option_" + target.OptionList[i].ToLower();
					optionLabels[i].enabled = true;
					optionLabels[i].text = TextManager.Instance["Option." + target.OptionList[i]];
					tmpAlpha = 0;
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
