/*
 * Drives the popup that presents a drawn or upgraded hero, weapon or item. Callers set the name,
 * rank ribbon, type, dialog text and which buttons are visible. The figure itself is shown through
 * the shared GUIController ActorWeaponPanel one frame after the request. References returned by
 * that panel are kept in fields, so OnDestroy can hand any non-null ones back and kill the tweens
 * still running on the banner transforms. The level-up and result banners are HOTween chains: a
 * drop-in, then a yoyo shake on completion, then for the result banners a coroutine fade that ends
 * by deactivating the banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GotchaPopupView : PopupView
	{
		private const string ribbonName = "pop_ribbon_rank_";

		//==========================================================
		//  VARIABLES
		//==========================================================

		//-------------------------------
		//	Serializable Private Variable
		//-------------------------------

		[Serializable]
		private class StableLabels
		{
			[SerializeField]
			public UILabel2 labelOk;
			[SerializeField]
			public UILabel2 labelSell;
			[SerializeField]
			public UILabel2 labelMain;
			[SerializeField]
			public UILabel2 labelRegotcha;
			[SerializeField]
			public UILabel2 labelLevelup;
			[SerializeField]
			public UILabel2 labelResult_S;
			[SerializeField]
			public UILabel2 labelResult_F;
			[SerializeField]
			public UILabel2 labelRetrain;
		}


		[SerializeField]
		private GameObject OKButton;
		[SerializeField]
		private GameObject NextButton;
		[SerializeField]
		private GameObject resultButtons;
		[SerializeField]
		private GameObject retrainButton;
		[SerializeField]
		private GameObject dialogBox;
		[SerializeField]
		private UILabel2 dialog;
		[SerializeField]
		private UILabel2 title;

		[SerializeField]
		private GameObject infoPanel;
		[SerializeField]
		private UILabel2 count;
		[SerializeField]
		private UISprite bubble;

		/// <summary>
		/// SetName indexes this as S=0, A=1, B=2, C=3, so it needs at least four entries whenever
		/// those ranks occur.
		/// </summary>
		[SerializeField]
		private List<Color> rankColor;
		[SerializeField]
		private UILabel2 itemName;
		[SerializeField]
		private UILabel2 itemType;

		[SerializeField]
		private UISprite ribbon;
		[SerializeField]
		private UILabel2 rankName;

		/// <summary>
		/// Position passed to the panel for both heroes and weapons in SetActor and SetWeapon.
		/// </summary>
		[SerializeField]
		private Vector3 heroPosition;
		[SerializeField]
		private Transform levelUp;
		[SerializeField]
		private Transform result_S;
		[SerializeField]
		private Transform result_F;

		[SerializeField]
		private GUIFirework firework;
		
		[SerializeField]
		private StableLabels stableLabels;

		/// <summary>
		/// Set from the panel's return values. Init clears all three, and OnDestroy hides whichever
		/// are non-null.
		/// </summary>
		private GUIWeapon weaponGUI;
		private SlotToActor actorGUI;
		private GUIShopItem itemGUI;

		//==========================================================
		//  GENERAL
		//==========================================================

		public GotchaPopupView()
		{
		}

		public override void Init()
		{
			base.Init();

			weaponGUI = null;
			actorGUI = null;
			itemGUI = null;
			SetStableLabels();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Panel cleanup is skipped entirely when no GUIController instance exists, but the
			// tween kills below still run.
			if (GUIController.Instance != null)
			{
				if (weaponGUI != null)
					GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy(weaponGUI);

				if (actorGUI != null)
					GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(actorGUI);

				if (itemGUI != null)
					GUIController.Instance.ActorWeaponPanel.HideShopItemForOnDestroy(itemGUI);
			}
			// Stops any drop or shake tween still targeting the three banner transforms, so none
			// keeps animating this destroyed view.
			HOTween.Kill(levelUp);
			HOTween.Kill(result_S);
			HOTween.Kill(result_F);
		}

		public void setCloseButtonLabel()
		{
			// Overwrites the Main text that SetStableLabels gave labelMain with the Close string.
			stableLabels.labelMain.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Close"];
		}

		//==========================================================
		//  LABELING
		//==========================================================

		private void SetStableLabels()
		{
			// Texts are filled only when the main, regotcha, sell, level-up and retrain labels are
			// all assigned. If any of these is missing, none of the six texts is set.
			if (stableLabels.labelMain != null && stableLabels.labelRegotcha != null && stableLabels.labelSell != null && stableLabels.labelLevelup && stableLabels.labelRetrain != null)
			{
				stableLabels.labelOk.text       = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Close"];
				stableLabels.labelMain.text     = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Main"];
				stableLabels.labelSell.text     = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Sell"];
				stableLabels.labelRegotcha.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.ReGotcha"];
				stableLabels.labelLevelup.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.LevelUp"];
				stableLabels.labelRetrain.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.NextTrain"];
			}
		}

		//==========================================================
		//  SET ACTOR, WEAPON
		//==========================================================

		public void SetWeapon(WeaponModel weaponModel)
		{
			SetBubble(false);
			// The panel call is deferred one frame through DoAfter1Frame, so weaponGUI keeps its
			// previous value until then.
			StartCoroutine(DoAfter1Frame(delegate
			{
				// The int argument is -1004 plus the parent's local z, truncated toward zero. A
				// parent z of 4 gives -1000, and a parent z of 0.5 gives -1003.5, which becomes
				// -1003.
				weaponGUI = GUIController.Instance.ActorWeaponPanel.ShowWeapon(weaponModel, heroPosition, 1.0f, (int)(-1004f + transform.parent.localPosition.z), false, false);
				if (weaponGUI != null)
				{
					TurnOnTargetMove(weaponGUI.transform);
				}
			}));
		}

		public void SetActor(SlotModel slotModel)
		{
			SetBubble(false);
			StartCoroutine(DoAfter1Frame(delegate
			{
				// Uses the same deferral and depth value as SetWeapon. The bubble is hidden at
				// once, before the hero appears.
				actorGUI = GUIController.Instance.ActorWeaponPanel.ShowHero(slotModel, heroPosition, 1.0f, (int)(-1004f + transform.parent.localPosition.z), false, false);
				if (actorGUI != null)
				{
					TurnOnTargetMove(actorGUI.transform);
				}
			}));
		}

		private IEnumerator DoAfter1Frame(Action action)
		{
			// Yielding a plain value makes Unity resume the coroutine on the next frame, so the
			// action runs one frame after StartCoroutine.
			yield return 1f;
			if (action != null)
			{
				action();
			}
		}

		private bool CheckGlobal(Vector3 position)
		{
			// Sums the absolute x and y. (3, -4) gives 7 and returns true, and (8, 5) gives 13 and
			// returns false. A sum of exactly 10 still returns true.
			if (Math.Abs(position.x) + Math.Abs(position.y) > 10)
				return false;
			return true;
		}


		public void SetOKButtonEnable(bool enable)
		{
			OKButton.SetActive(enable);
		}

		public void SetNextButtonEnable(bool enable)
		{
			NextButton.SetActive(enable);
		}

		public void SetResultButtonEnable(bool enable)
		{
			resultButtons.SetActive(enable);
		}
		
		public void SetRetrainButtonEnable(bool enable)
		{
			retrainButton.SetActive(enable);
		}

		public void SetDialogBoxEnable(bool enable)
		{
			// The title is hidden while the dialog box shows and is shown again when the box
			// hides.
			dialogBox.SetActive(enable);
			title.enabled = !enable;
		}

		public void SetDialog(string dialogString)
		{
			dialog.text = dialogString;
		}
		public void SetGotchaTitle(string titlename)
		{
			title.text = titlename;
		}

        public void SetName(string name, string rank, int level, int reinforceVal)
		{
			// Levels -1 and 0 show the bare name. Level 5, name Sword and reinforceVal 2 give
			// "Lv.5 Sword +2", and reinforceVal 0 gives "Lv.5 Sword".
			if (level != -1 && level != 0)
			{
				if (reinforceVal > 0)
				{
					itemName.text = "Lv." + level + " " + name + " +" + reinforceVal;
				}
				else
				{
					itemName.text = "Lv." + level + " " + name;
				}
			}
			else
			{
				itemName.text = name;
			}

			// Ranks other than S, A, B and C leave the label's previous colour unchanged.
			switch (rank)
			{
				case "S": itemName.color = rankColor[0]; break;
				case "A": itemName.color = rankColor[1]; break;
				case "B": itemName.color = rankColor[2]; break;
				case "C": itemName.color = rankColor[3]; break;
			}
		}
		public void SetType(string type)
		{
			itemType.text = type;
		}

		public void SetRibbon(string rank)
		{
			// Rank A gives the sprite pop_ribbon_rank_A, and the same rank string is shown as the
			// label text.
			ribbon.spriteName = ribbonName + rank;
			rankName.text = rank;
		}

		private void SetBubble(bool enabled)
		{
			count.enabled = enabled;
			bubble.enabled = enabled;
		}

		private void SetBubble(bool enabled, int amount)
		{
			SetBubble(enabled);
			// An amount of 3 renders as x3. The text is set even when the bubble is being hidden.
			count.text = string.Format("x{0}", amount);
		}

		//==========================================================
		//  RESULT ANIMATION
		//==========================================================

		public void ShowLevelUp()
		{
			levelUp.gameObject.SetActive(true);
			stableLabels.labelLevelup.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.LevelUp"];
			// Snaps the banner to y -100 first, so every call starts the 0.3 s drop to y -35 from
			// the same place. The shake is then chained on completion.
			levelUp.transform.localPosition = new Vector3(levelUp.transform.localPosition.x, -100, levelUp.transform.localPosition.z);
			
			HOTween.To(levelUp, 0.3f, new TweenParms().Prop("localPosition", new Vector3(levelUp.localPosition.x, -35, levelUp.localPosition.z)).Ease(EaseType.EaseInQuad).OnComplete(ShowLevelUpShake));
		}

		private void ShowLevelUpShake()
		{
			// Yoyos the banner between -35 and -25. The completion callback puts it back at -35.
			HOTween.To(levelUp, 0.3f, new TweenParms().Prop("localPosition", new Vector3(levelUp.localPosition.x, -25, levelUp.localPosition.z)).Loops(-5, LoopType.Yoyo).OnComplete(
				delegate
				{
					levelUp.transform.localPosition = new Vector3(levelUp.localPosition.x, -35, levelUp.localPosition.z);
				}
				));
		}

		public void ShowResult_S(GotchaPopupType type)
		{
            result_S.gameObject.SetActive(true);

			// Only REINFORCE_SUC and COMPOSE set the text. Any other type keeps the label's
			// current text.
			if(type == GotchaPopupType.REINFORCE_SUC) 
				stableLabels.labelResult_S.text = TextManager.Instance["ReinforceCompose.reinforceResultSuccess"];
			else if(type == GotchaPopupType.COMPOSE)
				stableLabels.labelResult_S.text = TextManager.Instance["ReinforceCompose.composeResultSuccess"];
            
			result_S.transform.localPosition = new Vector3(result_S.transform.localPosition.x, 60, result_S.transform.localPosition.z);
            
			// Drops the banner from y 60 to 0 in 0.3 s, and the shake starts from there.
			HOTween.To(result_S, 0.3f, new TweenParms().Prop("localPosition", new Vector3(result_S.localPosition.x, 0, result_S.localPosition.z)).Ease(EaseType.EaseInQuad).OnComplete(ShowResultShake_S));
		}

		private void ShowResultShake_S()
		{
			// Yoyos between 0 and -20 for four loops, then starts the fade coroutine.
			HOTween.To(result_S, 0.3f, new TweenParms().Prop("localPosition", new Vector3(result_S.localPosition.x, -20, result_S.localPosition.z)).Loops(4, LoopType.Yoyo).OnComplete(
				delegate
				{
					StartCoroutine(ShowResultHide_S());
				}
			));
		}

		private IEnumerator ShowResultHide_S()
		{
			yield return new WaitForSeconds(0.1f);
			
			// Alpha drops by 0.1 per step, and each step waits at least a frame. Starting from 1,
			// it reaches zero or just below in about ten steps. The banner is then deactivated and
			// its tweens are killed.
			float tmpAlpha = stableLabels.labelResult_S.alpha;
			while (tmpAlpha > 0)
			{
				tmpAlpha -= 0.1f;
				stableLabels.labelResult_S.alpha = tmpAlpha;
				yield return new WaitForSeconds(0.01f);
			}
			result_S.gameObject.SetActive(false);
			HOTween.Kill(result_S);
		}

		public void ShowResult_F(GotchaPopupType type)
		{
            result_F.gameObject.SetActive(true);
		
			// Only REINFORCE_FAIL sets the text, and other types keep the current one. The motion
			// matches ShowResult_S: a drop from y 60 to 0, a shake, then a fade.
			if (type == GotchaPopupType.REINFORCE_FAIL) 
			    stableLabels.labelResult_F.text = TextManager.Instance["ReinforceCompose.reinforceResultFail"];
            result_F.transform.localPosition = new Vector3(result_F.transform.localPosition.x, 60, result_F.transform.localPosition.z);
            HOTween.To(result_F, 0.3f, new TweenParms().Prop("localPosition", new Vector3(result_F.localPosition.x, 0, result_F.localPosition.z)).Ease(EaseType.EaseInQuad).OnComplete(ShowResultShake_F));
		}

		private void ShowResultShake_F()
		{
			HOTween.To(result_F, 0.3f, new TweenParms().Prop("localPosition", new Vector3(result_F.localPosition.x, -20, result_F.localPosition.z)).Loops(4, LoopType.Yoyo).OnComplete(
				delegate
				{
					StartCoroutine(ShowResultHide_F());
				}
			));
		}

		private IEnumerator ShowResultHide_F()
		{
			yield return new WaitForSeconds(0.1f);

			// Same fade as ShowResultHide_S, applied to labelResult_F.
			float tmpAlpha = stableLabels.labelResult_F.alpha;
			while (tmpAlpha > 0)
			{
				tmpAlpha -= 0.1f;
				stableLabels.labelResult_F.alpha = tmpAlpha;
				yield return new WaitForSeconds(0.01f);
			}
			result_F.gameObject.SetActive(false);
			HOTween.Kill(result_F);
		}

		public void ShowGotchaCongratulationEffect(string rank)
		{
			// Each of S, A, B and C maps to its SummonEffect_ name on this transform. Any other
			// rank shows no effect.
			if (rank.Equals("S"))
			{
				firework.ShowFirework(transform, "SummonEffect_S", true);
			}
			else if (rank.Equals("A"))
			{
				firework.ShowFirework(transform, "SummonEffect_A", true);
			}
			else if (rank.Equals("B"))
			{
				firework.ShowFirework(transform, "SummonEffect_B", true);
			}
			else if (rank.Equals("C"))
			{
				firework.ShowFirework(transform, "SummonEffect_C", true);
			}
		}		
	}
}
