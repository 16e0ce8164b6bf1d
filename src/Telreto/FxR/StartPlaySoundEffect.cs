/*
 * Plays the sound effect set in the inspector once, when the component starts.
 */
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR
{
	public class StartPlaySoundEffect : MonoBehaviour
	{
		[SerializeField]
		private SoundType soundType;

		private void Start()
		{
			SoundController.Instance.PlayEffect(soundType);
		}
	}
}
