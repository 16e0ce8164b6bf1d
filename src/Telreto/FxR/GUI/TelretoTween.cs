using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// A move tween set up in the inspector: the object moves from its original local position to
	/// position, or, with isFrom, from position back to its original one.
	/// </summary>
	public class TelretoTween : MonoBehaviour
	{
		/// <summary>
		/// Call plays the tween when given this name or an empty one; an empty name here answers
		/// every call.
		/// </summary>
		[SerializeField]
		private string tweenName;
		[SerializeField]
		private Vector3 position;
		[SerializeField]
		private bool isFrom;
		[SerializeField]
		private float duration = 1.0f;
		[SerializeField]
		private float delay;
		/// <summary>
		/// -1 loops forever.
		/// </summary>
		[SerializeField]
		private int loops = 1;
		[SerializeField]
		private LoopType loopType;
		[SerializeField]
		private EaseType easeType;
		[SerializeField]
		private bool playOnEnable;

		private Vector3 originalPosition;
		private bool hasOriginalPosition;

		/// <summary>
		/// The local position the object had before any tween moved it.
		/// </summary>
		public Vector3 OriginalPosition
		{
			get
			{
				StoreOriginalPosition();
				return originalPosition;
			}
		}

		/// <summary>
		/// The settings of this tween by name: name, position, isFrom, duration, delay, loops,
		/// loopType, easeType.
		/// </summary>
		public Hashtable Info
		{
			get
			{
				Hashtable info = new Hashtable();
				info["name"] = tweenName;
				info["position"] = position;
				info["isFrom"] = isFrom;
				info["duration"] = duration;
				info["delay"] = delay;
				info["loops"] = loops;
				info["loopType"] = loopType;
				info["easeType"] = easeType;
				return info;
			}
		}

		private void Awake()
		{
			StoreOriginalPosition();
		}

		private void OnEnable()
		{
			if (playOnEnable)
			{
				Call(tweenName);
			}
		}

		private void OnDestroy()
		{
			HOTween.Kill(transform);
		}

		/// <summary>
		/// Restarts the tween from the original position when the name matches; another name is
		/// ignored.
		/// </summary>
		public void Call(string nameToPlay)
		{
			if (!string.IsNullOrEmpty(nameToPlay) && !string.IsNullOrEmpty(tweenName) && nameToPlay != tweenName)
			{
				return;
			}

			KillHotweenAndReset();

			Vector3 target = position;
			if (isFrom)
			{
				transform.localPosition = position;
				target = originalPosition;
			}

			HOTween.To(transform, duration, new TweenParms().Prop("localPosition", target).Delay(delay).Loops(loops, loopType).Ease(easeType));
		}

		/// <summary>
		/// Stops the tween where it is and puts the object back at its original position.
		/// </summary>
		public void KillHotweenAndReset()
		{
			StoreOriginalPosition();
			HOTween.Kill(transform);
			transform.localPosition = originalPosition;
		}

		private void StoreOriginalPosition()
		{
			if (hasOriginalPosition)
			{
				return;
			}
			hasOriginalPosition = true;
			originalPosition = transform.localPosition;
		}
	}
}
