/*
 * Plays background music and sound effects through serialized AudioSources, gated by the BGM and
 * EffectSound flags in ModelManager's settings. Other code reaches it through Instance, which
 * looks up a GameObject by name; Awake renames this object so that lookup finds it. Only one of
 * the three music sources plays at a time, and the last requested track is kept so it can be
 * resumed when the application is unpaused. Effects with no AudioSource of their own are loaded by
 * name on first use and cached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using	Telreto.FxR;

namespace Telreto.FxR
{
	public class SoundController : MonoBehaviour {

		public CurrentBGMType currentBGMType = CurrentBGMType.NONE;
		/// <summary>
		/// Last track passed to PlayBGM; StopBGM does not reset it, so OnApplicationPause(false)
		/// can restart it.
		/// </summary>
		CurrentBGMType gameSuspendResumeBGMType;

		public enum CurrentBGMType {
			NONE,
			MAIN,
			TITLE,
			GAME_OVER
		}

		protected static string lookupName = "SoundController";

		private static SoundController instance;
		/// <summary>
		/// Returns null when no object has that name; a found component stays cached until
		/// OnDestroy clears it.
		/// </summary>
		public static SoundController Instance
		{
			get
			{
				if(instance == null)
				{
					GameObject controller = GameObject.Find (lookupName);

					if(controller == null)
					{
						return null;
					}

					instance = controller.GetComponent<SoundController>();

					return instance;
				}

				return instance;
			}
		}

		void Awake()
		{
			gameObject.name = lookupName;
		}

		void OnDestroy()
		{
			instance = null;
		}

		// ----------------------------------------------

		[SerializeField]
		private AudioSource bgm;
		[SerializeField]
		private AudioSource title;
		[SerializeField]
		private AudioSource gameOver;
		[SerializeField]
		private AudioSource button;
		[SerializeField]
		private AudioSource crystal;
		[SerializeField]
		private AudioSource ruby;
		[SerializeField]
		private AudioSource coin;
		[SerializeField]
		private AudioSource useCoin;
		[SerializeField]
		private AudioSource popup;
		[SerializeField]
		private AudioSource goodPopup;
		[SerializeField]
		private AudioSource levelUpPopup;
		[SerializeField]
		private AudioSource gotcha_1;
		[SerializeField]
		private AudioSource gotcha_2;
		[SerializeField]
		private AudioSource levelUp;
		[SerializeField]
		private AudioSource score_new_record;
		[SerializeField]
		private AudioSource score_normal;

		// 이펙트 사운드 이름으로 조정이 불가능한 경우 (ex.장비지급)에 매번 로드
		[SerializeField]
		Dictionary<string, AudioClip> noneCachedSoundList = new Dictionary<string, AudioClip>();

		// ----------------------------------------------

		bool isPlayingBGM;

		/// <summary>
		/// Does nothing when BGM is off in settings or this track is already playing; NONE records
		/// the state but neither stops nor starts a source.
		/// </summary>
		public void PlayBGM(CurrentBGMType typeToUse){
			if(!ModelManager.Instance.SettingStorage.BGM){
				return;
			}

			if(isPlayingBGM && typeToUse == currentBGMType){
				return;
			}

			currentBGMType = typeToUse;
			gameSuspendResumeBGMType = currentBGMType;
			isPlayingBGM = true;

			switch(currentBGMType){
			case CurrentBGMType.GAME_OVER:
				title.Stop();
				bgm.Stop();
				gameOver.Play();
				break;
			case CurrentBGMType.MAIN:
				title.Stop();
				gameOver.Stop();
				bgm.Play();
				break;
			case CurrentBGMType.TITLE:
				bgm.Stop();
				gameOver.Stop();
				title.Play();
				break;
			}
		}

		public void StopBGM(){
			// All three music sources are stopped here, whichever one is the current track.
			bgm.Stop();
			title.Stop();
			gameOver.Stop();
			isPlayingBGM = false;
			currentBGMType = CurrentBGMType.NONE;
		}

		/// <summary>
		/// GAME_OVER, TITLE and MAIN switch music only when BGM is on; the EffectSound check below
		/// is separate, so effects and music are toggled independently.
		/// </summary>
		public void PlayEffect(SoundType soundType){

			if(ModelManager.Instance.SettingStorage.BGM){
				// switch between bgms
				switch(soundType){
				case SoundType.GAME_OVER:
					PlayBGM(CurrentBGMType.GAME_OVER);
					break;
				case SoundType.TITLE:
					PlayBGM(CurrentBGMType.TITLE);
					break;
				case SoundType.MAIN:
					PlayBGM(CurrentBGMType.MAIN);
					break;
				}
			}

			// if sound off, do nothing
			if(!ModelManager.Instance.SettingStorage.EffectSound){
				return;
			}

			switch(soundType){
			case SoundType.LEVEL_UP_POPUP:
				levelUpPopup.Play();
				break;
			case SoundType.BUTTON:
				button.Play();
				break;
			case SoundType.COIN:
				coin.Play();
				break;
			case SoundType.CRYSTAL:
				crystal.Play();
				break;
			case SoundType.GOOD_POPUP:
				goodPopup.Play();
				break;
			case SoundType.GOTCHA_1:
				gotcha_1.Play();
				break;
			case SoundType.GOTCHA_2:
				gotcha_2.Play();
				break;
			case SoundType.LEVEL_UP:
				levelUp.Play();
				break;
			case SoundType.NORMAL_POPUP:
				popup.Play();
				break;
			case SoundType.RUBY:
				ruby.Play();
				break;
			case SoundType.USE_COIN:
				useCoin.Play();
				break;
			case SoundType.SCORE_NORMAL:
				score_normal.Play();
				break;
			case SoundType.SCORE_NEW_RECORD:
				score_new_record.Play();
				break;
			}
		}

		public void PlayEffectIndependant(string effectName)
		{
			PlayEffectIndependant(0f, effectName);
		}

		/// <summary>
		/// Nothing is scheduled when effect sound is off; a delay of 0 plays without waiting.
		/// </summary>
		public void PlayEffectIndependant(float delay, string effectName)
		{
			if(!ModelManager.Instance.SettingStorage.EffectSound){
				return;
			}

			StartCoroutine(PlayEffectIndependantCoroutine(delay, effectName));
		}

		IEnumerator PlayEffectIndependantCoroutine(float delay, string effectName)
		{
			if(delay != 0f)
				yield return new WaitForSeconds(delay);

			if(noneCachedSoundList.ContainsKey(effectName))
			{
				AudioClip tmpAudioClip = noneCachedSoundList[effectName];

				if(tmpAudioClip != null)
					AudioSource.PlayClipAtPoint(tmpAudioClip, transform.position);
			}
			else
			{
				// The clip is cached by the full effectName but loaded by its last path segment
				// only; a null result is cached too, so a missing clip is not looked up again.
				AudioClip tmp  = ResourceManager.Instance.LoadSoundResource(effectName.Split('/').Last());
				noneCachedSoundList.Add(effectName, tmp);

				if(tmp != null)
					AudioSource.PlayClipAtPoint(tmp , transform.position);
			}
		}

		/// <summary>
		/// Pausing stops all music; resuming replays the last requested track, which PlayBGM still
		/// gates by the BGM setting.
		/// </summary>
		void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				Debug.Log("outgame pause stop sound");
				StopBGM();
			}
			else
			{
				Debug.Log("outgame pause play sound : " + gameSuspendResumeBGMType.ToString());
				PlayBGM(gameSuspendResumeBGMType);
			}
		}
	}
}
