/*
 * Plays the compose preview. SetActor or SetWeapon places a figure at the anchor's world position
 * through the shared ActorWeaponPanel one frame later. The StartComposingAnimation coroutine then
 * runs two configurable tween phases, shownFirst and move, on this view and the figure, with a
 * black-and-tint flash on fadeBlack between them. After the move phase it hides the figure and
 * invokes animationEnd, but only when a callback has been assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GotchaPreviewPanelView : PopupView
	{
		const string ribbonName = "pop_ribbon_rank_";

		/// <summary>
		/// Inspector settings for one tween phase. Type turns tweenType into the property name
		/// HOTween animates and falls back to color for any unlisted value.
		/// </summary>
		[Serializable]
		private class TweenEffect
		{
			public enum TweenType { Position, Scale, Color }

			//==========================================================
			//  VARIABLES
			//==========================================================
			
			//-------------------------------
			//	Serializable Private Variable
			//-------------------------------
			[SerializeField]
			private TweenType tweenType;
			[SerializeField]
			public float duration;
			/// <summary>
			/// targetPosition is the goal for this view's transform, and anchorPosition is the goal
			/// for the figure. Each target keeps its own current z.
			/// </summary>
			[SerializeField]
			public Vector2 targetPosition;
			[SerializeField]
			public Vector2 anchorPosition;
			[SerializeField]
			public Color targetColor;
			[SerializeField]
			public float delay;
			[SerializeField]
			public EaseType easeType;
			[SerializeField]
			public LoopType loopType;
			/// <summary>
			/// Passed straight to Loops together with loopType. The default of 1 runs each tween
			/// once.
			/// </summary>
			[SerializeField]
			public int loopTime = 1;
			public String Type
            {
                get
                {
					switch (tweenType)
					{
						case TweenType.Color: return "color";
						case TweenType.Position: return "localPosition";
						case TweenType.Scale: return "localScale";
					}
					return "color";
                }
            }

		}

		//-------------------------------
		//	Serializable Private Variable
		//-------------------------------
		[SerializeField]
		private Transform anchor;
		[SerializeField]
		private UISprite ribbon;
		[SerializeField]
		private UILabel2 rankName;
		[SerializeField]
		private TweenEffect shownFirst;
		[SerializeField]
		private TweenEffect move;
		[SerializeField]
		private UISprite fadeBlack;
		[SerializeField]
		private UILabel2 posingLabel;
		[SerializeField]
		private float sparkTime;
		
		private GUIWeapon weaponGUI;
		private SlotToActor actorGUI;
		/// <summary>
		/// Invoked once the move phase ends. If it is left null, StartComposingAnimation never
		/// hides the figure.
		/// </summary>
		public Action animationEnd;
		
		//==========================================================
		//  GENERAL
		//==========================================================
		
		public override void Init()
		{
			base.Init();
			posingLabel.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Posing"];
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		//==========================================================
		//  DATA
		//==========================================================


		public void SetRibbon(string rank)
		{
			ribbon.spriteName = ribbonName + rank;
			rankName.text = rank;
		}

		public void SetWeapon(WeaponModel weaponModel)
		{
			StartCoroutine(DoAfter1Frame(delegate
			{
				// The last argument is CheckGlobal of the anchor's world position. For example, an
				// anchor at (2, 3) sums to 5 and passes true. The depth value follows the same
				// -1004 plus parent z rule as the popup view.
				weaponGUI = GUIController.Instance.ActorWeaponPanel.ShowWeapon(weaponModel, anchor.transform.position, 1.0f, (int)(-1004f + transform.parent.localPosition.z), false, CheckGlobal(anchor.transform.position));
			}));
		}

		public void SetActor(SlotModel slotModel)
		{
			StartCoroutine(DoAfter1Frame(delegate
			{
				actorGUI = GUIController.Instance.ActorWeaponPanel.ShowHero(slotModel, anchor.transform.position, 1.0f, (int)(-1004f + transform.parent.localPosition.z), false, CheckGlobal(anchor.transform.position));
			}));
		}

		private IEnumerator DoAfter1Frame(Action action)
		{
			yield return 1f;
			if (action != null)
				action();
		}

		/// <summary>
		/// True when the absolute x plus the absolute y is at most 10.
		/// </summary>
		private bool CheckGlobal(Vector3 position)
		{
			if (Math.Abs(position.x) + Math.Abs(position.y) > 10)
				return false;
			return true;
		}

		

		//==========================================================
		//  ANIMATION
		//==========================================================
		
		public IEnumerator StartComposingAnimation()
		{
			
			// Waits one frame before the first tween. The figure tweens below run only if actorGUI
			// or weaponGUI is already set by then.
			yield return 1f;

			// These tweens run for a third of shownFirst.duration, but the wait below lasts the
			// full duration and does not include the delay. A duration of 0.9 gives 0.3 s of
			// motion inside a 0.9 s pause.
			HOTween.To(transform, shownFirst.duration / 3f,
				new TweenParms().Prop(shownFirst.Type, new Vector3(shownFirst.targetPosition.x, shownFirst.targetPosition.y, transform.localPosition.z))
				.Delay(shownFirst.delay)
				.Ease(shownFirst.easeType)
				.Loops(shownFirst.loopTime, shownFirst.loopType));

			if(actorGUI != null)
				HOTween.To(actorGUI.transform, shownFirst.duration / 3f,
					new TweenParms().Prop(shownFirst.Type, new Vector3(shownFirst.anchorPosition.x, shownFirst.anchorPosition.y, actorGUI.transform.localPosition.z))
					.Delay(shownFirst.delay)
					.Ease(shownFirst.easeType)
					.Loops(shownFirst.loopTime, shownFirst.loopType));

			if (weaponGUI != null)
				HOTween.To(weaponGUI.transform, shownFirst.duration / 3f,
					new TweenParms().Prop(shownFirst.Type, new Vector3(shownFirst.anchorPosition.x, shownFirst.anchorPosition.y, weaponGUI.transform.localPosition.z))
					.Delay(shownFirst.delay)
					.Ease(shownFirst.easeType)
					.Loops(shownFirst.loopTime, shownFirst.loopType));

			yield return new WaitForSeconds(shownFirst.duration);

			// These two colour tweens target the same property one after the other: the second
			// starts once the first has finished. Alpha stays within the 0..1 range.
			HOTween.To(fadeBlack, sparkTime / 2,
				new TweenParms().Prop("color", new Color(0, 0, 0, 1))
				.Delay(0)
				.Ease(EaseType.Linear)
				.Loops(1, LoopType.Restart));
			HOTween.To(fadeBlack, sparkTime / 2,
				new TweenParms().Prop("color", new Color(1, 1, 1, 160f / 255f))
				.Delay(sparkTime / 2)
				.Ease(EaseType.Linear)
				.Loops(1, LoopType.Restart));
			
			// The posing label disappears as soon as the flash starts.
			posingLabel.enabled = false;
			
			// Waits out both halves of the flash. With sparkTime 1, the fade to black runs from 0
			// to 0.5 s and the tint from 0.5 to 1 s.
			yield return new WaitForSeconds(sparkTime);

			// fadeBlack clears to transparent in a third of move.duration, while the view and the
			// figure move for the full move.duration.
			HOTween.To(fadeBlack, move.duration / 3f, 
				new TweenParms().Prop("color", new Color(0, 0, 0, 0))
				.Delay(move.delay)
				.Ease(EaseType.Linear)
				.Loops(1, LoopType.Restart));

			HOTween.To(transform, move.duration,
				new TweenParms().Prop(move.Type, new Vector3(move.targetPosition.x, move.targetPosition.y, transform.localPosition.z))
				.Delay(move.delay)
				.Ease(move.easeType)
				.Loops(move.loopTime, move.loopType));

			if(actorGUI != null)
				HOTween.To(actorGUI.transform, move.duration,
					new TweenParms().Prop(move.Type, new Vector3(move.anchorPosition.x, move.anchorPosition.y, actorGUI.transform.localPosition.z))
					.Delay(move.delay)
					.Ease(move.easeType)
					.Loops(move.loopTime, move.loopType));

			if(weaponGUI != null)
				HOTween.To(weaponGUI.transform, move.duration,
					new TweenParms().Prop(move.Type, new Vector3(move.anchorPosition.x, move.anchorPosition.y, weaponGUI.transform.localPosition.z))
					.Delay(move.delay)
					.Ease(move.easeType)
					.Loops(move.loopTime, move.loopType));

			yield return new WaitForSeconds(move.duration);

			// Without a callback, the figure stays shown and nothing further happens.
			if (animationEnd != null)
			{
				if (actorGUI != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideHero(actorGUI);
				}

				if (weaponGUI != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideWeapon(weaponGUI);
				}

				animationEnd();
			}
		}
	}
}
