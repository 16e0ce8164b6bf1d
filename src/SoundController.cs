/*
 * Plays sound effects and background music through a singleton that is found by GameObject name.
 * Named effects in soundList are queued on their own timers: each play waits for the effect's
 * remaining time and then adds its duration, and Update counts that time down. Names not in the
 * list are loaded through ResourceManager, cached by full name, and played either on a layer
 * AudioSource or as a one-shot at this object's position. Effects are suppressed during the first
 * frame after Start or BlockSound1Frame, when effect sound is off in settings, and outside the
 * play phase unless the final berserk is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telreto;
using Telreto.FxR;
using System;

public class SoundController : MonoBehaviour {

	//! Variables

	// Instance
	private static SoundController instance;
	/// <summary>
	/// Awake renames the hosting object to this value so that GameObject.Find in the Instance
	/// getter can locate it.
	/// </summary>
	protected static string lookupName = "SoundController";


	// Serialized Fields
	[SerializeField]
	private AudioSource bgm;
	[SerializeField]
	private List<SoundResourceObject> soundList = new List<SoundResourceObject>();
	[SerializeField]
	private List<string> soundToPlayEvenSceneLoad = new List<string>();


	// Non-Serialized Fields
	[SerializeField]
	Dictionary<string, AudioClip> noneCachedSoundList = new Dictionary<string, AudioClip>();

	[SerializeField]
	private List<AudioSource> layerListForSound = new List<AudioSource>();


	//! Singleton
	public static SoundController Instance {
		get {
			// The instance is resolved lazily by name and cached; the getter returns null when no
			// such object exists, and OnDestroy clears the cache so the next access looks it up
			// again.
			if (instance == null) {
				GameObject targetObject = GameObject.Find(lookupName);

				if (targetObject == null) return null;

				instance = targetObject.GetComponent<SoundController>();

				return instance;
			}

			return instance;
		}
	}

	private void Awake() {
		gameObject.name = lookupName;
	}

	private void OnDestroy() {
		instance = null;
	}


	//! Accessors
	public AudioSource BGM {
		get { return bgm; }

		set {
			// Assigning a non-null source starts it at once through PlayBGM, which still honours
			// the BGM setting; assigning null only clears the reference.
			bgm = value;

			if (bgm != null) {
				PlayBGM();
			}
		}
	}


	//! Unity Methods
	// Set Middleware
	void Start () {
		BlockSound1Frame();
	}

    /// <summary>
    /// Starts true, so any effect requested before Start's coroutine finishes is dropped rather
    /// than queued.
    /// </summary>
    bool blockSound = true;
	/// <summary>
	/// Blocks the sound1 frame.
    /// Dont play sound until 1 frame passed
	/// </summary>
	public void BlockSound1Frame()
	{
        blockSound = true;
        StartCoroutine(AvailableCoroutine());
    }
    IEnumerator AvailableCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // The flag is cleared at the end of the frame in which blocking began.
        blockSound = false;
    }



	// Update Time
	void Update () {
		// Each effect's time is its queued delay, drained by frame time and floored at zero; for
		// example, 0.3 with a deltaTime of 0.016 becomes 0.284.
		foreach (SoundResourceObject soundResource in soundList)
		if (soundResource.time > 0) {
				soundResource.time -= Time.deltaTime;
			} else {
				soundResource.time = 0;
			}
	}
	
	
	//! Methods
	// Play SFX Methods
	public void PlayEffect(int index) {
        if (blockSound)
        {
            return;
        }
        // The index must lie within soundList.
        PlayEffect(soundList[index]);
	}
	
	public void PlayEffect(string effectName) {
        if (blockSound)
        {
            return;
        }
        foreach (SoundResourceObject soundResource in soundList) {
			if (soundResource.name.Equals(effectName)) {
				PlayEffect(soundResource);
				return;
			}
		}

		// A name missing from soundList falls back to a one-shot load at full volume.
		PlayEffectIndependant(effectName, 1.0f);
	}
	
	public void PlayEffect(SoundResourceObject target) {
        if (blockSound)
        {
            return;
        }
        if (!ModelManager.Instance.SettingStorage.EffectSound) {
			return;
		}

        // Outside PLAY and the final berserk, only names listed in soundToPlayEvenSceneLoad may
        // still play.
        if ((int)PhaseController.Instance.CurrentGamePhase != (int)GamePhase.PLAY && !PhaseController.Instance.IsInFinalBerserk && !soundToPlayEvenSceneLoad.Contains(target.name)) {
			return;
		}

		// The delay equals the queued time, and the duration is then added. With a duration of
		// 0.5, the first call plays now and leaves time at 0.5, and a second call waits 0.5 and
		// leaves 1.0. A third call gets a delay of 1.0, which is not below 2 × 0.5, so it never
		// plays, yet time still grows to 1.5.
		StartCoroutine(PlayEffectAfterCoroutine(target, target.time));

		target.time += target.duration;
	}

	IEnumerator PlayEffectAfterCoroutine(SoundResourceObject target, float after) {
		// A duration of -1 disables the twice-duration cap and skips the Stop before Play.
		if (after < target.duration * 2 || target.duration == -1) {
			yield return new WaitForSeconds(after);

			if (target.duration != -1) {
				target.source.Stop();
			}

			target.source.Play();
		}
	}
	
	
	// Play Independant
	public void PlayEffectIndependant(string effectName, float volume = 1.0f) {
		PlayEffectIndependant(effectName, volume, -1);
	}

	public void PlayEffectIndependant(string effectName, float volume, int layer) {
        if (blockSound)
        {
            return;
        }

        if (!ModelManager.Instance.SettingStorage.EffectSound) {
			return;
		}

        if ((int)PhaseController.Instance.CurrentGamePhase != (int)GamePhase.PLAY && !PhaseController.Instance.IsInFinalBerserk) {
			return;
		}

		AudioClip sound = LoadSound(effectName);

		if (sound != null) {
			// A layer of -1 means a one-shot through PlayClipAtPoint, and only that path uses
			// volume. Any other layer must be below layerListForSound.Count; otherwise nothing
			// plays.
			if (layer != -1) {
				if (layerListForSound.Count > layer) {
					layerListForSound[layer].clip = sound;
					layerListForSound[layer].Play();
				}
			} else {
				AudioSource.PlayClipAtPoint(sound, transform.position, volume);
			}
		}
    }


    /// <summary>
    /// The cache key is the full name, but the resource is loaded by the last '/' segment, so
    /// "ui/click" loads "click". A null result is cached as well, so a missing clip is not
    /// requested again.
    /// </summary>
    public AudioClip LoadSound(string nameToLoad) {
		AudioClip sound = null;

		if (noneCachedSoundList.ContainsKey(nameToLoad)) {
			sound = noneCachedSoundList[nameToLoad];
		} else {
			sound = ResourceManager.Instance.LoadSoundResource(nameToLoad.Split('/').Last());
			noneCachedSoundList.Add(nameToLoad, sound);
		}

		return sound;
	}
	
	
	// Stop SFX Methods
	public void StopEffect(string effectName) {
		foreach (SoundResourceObject soundResource in soundList) {
			if (soundResource.name.Equals(effectName)) {
				StopEffect(soundResource);
				return;
			}
		}
	}
	
	public void StopEffect(SoundResourceObject target) {
		// With a zero delay the coroutine reaches Stop before its first yield, so the source stops
		// during this call.
		StartCoroutine(StopEffectCoroutine(target, 0.0f));
	}
	
	IEnumerator StopEffectCoroutine(SoundResourceObject target, float after) {
		if (after != 0) {
			yield return new WaitForSeconds(after);
		}

		target.source.Stop();
	}
	
	
	// Play BGM Methods
	public void PlayBGM() {
		// Only starting honours the BGM setting; StopBGM stops unconditionally.
		if (!ModelManager.Instance.SettingStorage.BGM) {
			return;
		}

		bgm.Play();
	}

	public void StopBGM() {
		bgm.Stop();
	}

	/// <summary>
	/// AudioSource.Stop rewinds the clip, so after a pause the music starts again from the
	/// beginning.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if (pause) {
			Debug.Log("ingame pause stop sound");
			StopBGM();
		} else {
			Debug.Log("ingame pause play sound");
			PlayBGM();
		}
	}

}
