/*
 * Loads and tears down per-stage content and fades an ambient colour. Awake loads the stage: it
 * replaces the background music with a freshly instantiated "BGM" stage resource handed to
 * SoundController, runs each Instantiator, finds the scene's BackgroundColor, swaps the tile atlas
 * and refreshes the enemy slot and spawner. ProcessFadeIn and ProcessFadeOut restart a coroutine
 * that moves CurrentAmbientColor between black and white over Duration seconds, and ask the
 * background and tiles to apply the ambient colour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telreto.FxR;

public class StageController : MonoBehaviour {

	//! Variables

	// Instance
	private static StageController instance;
	protected static string lookupName = "StageController";


	// Serialized Fields
	public EnemySlot enemySlot;
	public EnemySpawner enemySpawner;
	public BackgroundColor backgoundColorToUse;
	/// <summary>
	/// Fade length in seconds; at zero or below the loop never runs, and the colour stays at the
	/// fade's starting value.
	/// </summary>
	public float Duration = 5.0f;

	public List<Instantiator> instantiators = new List<Instantiator>();


	// Non-Serialized Fields
	private Color currentAmbientColor = new Color(1, 1, 1, 1);
	private Color targetAmbientColor = new Color(1, 1, 1, 1);

	private bool shouldChangeAmbientColor = false;

	private float passed = 0.0f;


	//! Singleton
	public static StageController Instance {
		get {
			if (instance == null) {
				GameObject targetObject = GameObject.Find(lookupName);
				
				if (targetObject == null) {
					return null;
				}
				
				instance = targetObject.GetComponent<StageController>();
				
				return instance;
			}
			
			return instance;
		}
	}
	
	private void Awake() {
		gameObject.name = lookupName;
		LoadStageData();
    }


	//! Accessor
	public Color CurrentAmbientColor {
		get { return currentAmbientColor; }
	}

	public Color TargetAmbientColor {
		get { return targetAmbientColor; }
	}

	public bool ShouldChangeAmbientColor {
		get { return shouldChangeAmbientColor; }
	}

	public float Passed {
		get { return passed; }
	}
	
	//! Unity Methods
	private void OnDestroy() {
		instance = null;
    }
	
	
	//! Methods

	public void ProcessFadeIn() {
		// Cancels any fade already running so that two coroutines never write the colour at once;
		// this stops every coroutine on this component.
		StopAllCoroutines();

		StartCoroutine(ProcessFadeInCoroutine());

		// StartCoroutine has already run up to the first yield, so the starting colour is set
		// before the background and tiles apply it.
		if (backgoundColorToUse != null) {
			backgoundColorToUse.ApplyAmbient();
		}

		TileController.Instance.ApplyTileAmbient();
	}

	IEnumerator ProcessFadeInCoroutine() {
		passed = 0;

		currentAmbientColor = new Color(0, 0, 0, 1);
		targetAmbientColor = new Color(1, 1, 1, 1);

		while (Passed < Duration) {

			// The lerp uses Passed before this frame's time is added, and the loop exits without
			// assigning the target. With a Duration of 5, the last value written might be 4.98/5
			// of the way.
			currentAmbientColor = Color.Lerp(new Color(0, 0, 0, 1), targetAmbientColor, Passed/Duration);
		
			passed += Time.deltaTime;

			yield return 1;
		}

		// Only the fade-in resets passed at the end; after a fade-out it stays at or above
		// Duration.
		passed = 0;
	}

	public void ProcessFadeOut() {
		StopAllCoroutines();

		StartCoroutine(ProcessFadeOutCoroutine());

		if (backgoundColorToUse != null) {
			backgoundColorToUse.ApplyAmbient();
		}

		TileController.Instance.ApplyTileAmbient();
	}

	IEnumerator ProcessFadeOutCoroutine() {
		passed = 0;

		currentAmbientColor = new Color(1, 1, 1, 1);
		targetAmbientColor = new Color(0, 0, 0, 1);

		while (Passed < Duration) {
			
			currentAmbientColor = Color.Lerp(new Color(1, 1, 1, 1), targetAmbientColor, Passed/Duration);
			
			passed += Time.deltaTime;
			
			yield return 1;
		}
	}


	// Load Functions
	public void LoadStageData() {
		LoadBGM();

        backgoundColorToUse = null;
        // The instantiators run before the lookup below so that a BackgroundColor they create can
        // be found; if none exists the field stays null and the fades skip it.
        foreach (Instantiator instantiator in instantiators)
        {
            instantiator.ProcessInstantiation();
        }

        backgoundColorToUse = FindObjectOfType(typeof(BackgroundColor)) as BackgroundColor;

		LoadTileAtlas();

		enemySlot.LoadEnemySlotData();

		enemySpawner.SetLifeOfObjects();
		enemySpawner.RefreshModelForEnemies();
	}

	public void UnloadStageData()
	{
        UnLoadBGM();
        foreach (Instantiator instantiator in instantiators)
        {
            instantiator.ProcessDeInstantiation();
        }
    }

    private void UnLoadBGM()
    {
        if (SoundController.Instance.BGM != null)
        {
            // Clearing through the BGM setter with null does not trigger PlayBGM.
            DestroyImmediate(SoundController.Instance.BGM.gameObject);
            SoundController.Instance.BGM = null;
        }
    }

	private void LoadBGM() {
        UnLoadBGM();

		var bgmTransform = Instantiate(ResourceManager.Instance.LoadStageResource("BGM")) as Transform;
		// Removes the last six characters of the instantiated object's name.
		bgmTransform.name = bgmTransform.name.Substring(0, bgmTransform.name.Length - 6);

		if (bgmTransform != null) {
			bgmTransform.parent = this.transform;

			// Assigning through the BGM setter starts playback, subject to the BGM setting.
			SoundController.Instance.BGM = bgmTransform.GetComponent<AudioSource>();
		}
	}

	private void LoadTileAtlas() {
		TileController.Instance.ChangeTileAtlas(ResourceManager.Instance.LoadStageResource("Visualization"));
	}

}
