/*
 * Runs the in-game tutorial step by step. Init runs once, from Awake or from the first accessor.
 * It starts the normal or hell sequence according to TutorialManager's phase, with hell only when
 * hell mode is active in settings, and otherwise opens all input. Each coroutine walks its
 * TutorialItem list, waiting on death, distance and real time per item. It exposes which input is
 * allowed through PossibleInput. It waits until IsOutConditionInputMet is set true from outside,
 * then signals TutorialManager and resets the tiles when the list ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;
using Telreto.FxR;

public class TutorialController : MonoBehaviour {

	//! Variables

	// Instance
	private static TutorialController instance;
	protected static string lookupName = "TutorialController";

	// Non-Serialized Fields
	private bool isInited = false;

	[SerializeField]
	private Transform targetRoot;
	[SerializeField]
	private Transform arrowTooltipPrefab;
	[SerializeField]
	private Transform tooltipPrefab;

	/// <summary>
	/// True from the start of a tutorial coroutine until it finishes.
	/// </summary>
	private bool isTutorial;
	/// <summary>
	/// NONE between items, ALL when input is unrestricted, or the current item's OutCondition while
	/// that item blocks input.
	/// </summary>
	private IngameTutorialCondition possibleInput;
	/// <summary>
	/// False only while a blocking item waits for its required input.
	/// </summary>
	private bool isOutConditionInputMet;

	/// <summary>
	/// The item currently being processed, kept so that skipTutorialItem can shorten it.
	/// </summary>
	private TutorialItem currentItem = null;


	// Serialized Fields
	[SerializeField]
	private List<TutorialItem> tutorialItems = new List<TutorialItem>();
    [SerializeField]
    private List<TutorialItem> tutorialIHelltems = new List<TutorialItem>();

	//! Singleton
	public static TutorialController Instance {
		get {
			if (instance == null) {
				GameObject targetObject = GameObject.Find(lookupName);

				if (targetObject == null) {
					return null;
				}
				
				instance = targetObject.GetComponent<TutorialController>();
				
				return instance;
			}
			
			return instance;
		}
	}

	/// <summary>
	/// Init is also called from the accessors; its guard makes the first caller do the work and the
	/// rest return.
	/// </summary>
	private void Awake() {
		gameObject.name = lookupName;

		Init();
	}

	private void OnDestroy() {
		instance = null;
	}

	//! Accessor
	public bool IsTutorial {
		get {
			Init();

			return isTutorial;
		}
	}

	public IngameTutorialCondition PossibleInput {
		get {
			Init();

			return possibleInput;
		}
	}

	public bool IsOutConditionInputMet {
		set {
			Init();

			isOutConditionInputMet = value;
		}
	}


    //! Methods
    public void skipTutorialItem()
    {
        // Only items without an out-condition can be skipped; zeroing the duration ends the
        // real-time wait on its next check.
        if (currentItem != null && currentItem.OutCondition == IngameTutorialCondition.NONE)
        {
            currentItem.duration = 0;
        }
    }

	public void ProcessTutorial() {
		// Any other phase type starts no coroutine.
		if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL)
        {
            StartCoroutine(ProcessTutorialCoroutine());
        }
        else if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_HELL)
        {
            StartCoroutine(ProcessTutorialHellCoroutine());
        }
	}

	IEnumerator ProcessTutorialCoroutine() {

		// Set before the first yield, so it is already true when StartCoroutine returns.
		isTutorial = true;

		yield return 1;

		Transform previousTooltip = null;
		
		for (int i = 0; i < tutorialItems.Count; i++) {

			// Between items, input is held at NONE while the out-condition counts as met.
			possibleInput = IngameTutorialCondition.NONE;
			isOutConditionInputMet = true;

			TutorialItem currentTutorialItem = tutorialItems[i];
			currentItem = currentTutorialItem;
			// Items for later stages are skipped outright; an item with showOnStage 2 runs once
			// ScoreModel.Stage is at least 1.
			if(currentTutorialItem.showOnStage <= ScoreController.Instance.ScoreModel.Stage + 1) {
				// The previous tooltip stays on screen until the next shown item begins.
				if (previousTooltip != null) {
					DestroyImmediate(previousTooltip.gameObject);
				}

				if (currentTutorialItem.shouldDieCheck) {
			

					// Waits frame by frame until the phase records a fall death.
					while(PhaseController.Instance.endReason != EndReason.DIE_FALL) {
						yield return 1;
					}
				}

				while(ScoreController.Instance.ScoreModel.Distance < currentTutorialItem.showOnMeters) {
					yield return 1;
				}

				// A timeScale of 0 freezes scaled time, which is why the display wait below
				// measures real time.
				if (currentTutorialItem.shouldStopTime) {
					Time.timeScale = 0;
				} else {
					Time.timeScale = 1;
				}

				if (currentTutorialItem.shouldBlockInput) {
					possibleInput = currentTutorialItem.OutCondition;

					isOutConditionInputMet = false;
				} else {
					possibleInput = IngameTutorialCondition.ALL;

					isOutConditionInputMet = true;
				}
				

				// The text key maps to a list, and index picks one entry; an index beyond the list
				// leaves the message empty.
				ArrayList tmp = TextManager.Instance.GetValue<ArrayList>(currentTutorialItem.textKey);

				string message = string.Empty;

				if (tmp.Count > currentTutorialItem.index) {
					message = (tmp[currentTutorialItem.index]) as string;
				}


				// Without an arrow, the plain tooltip also shows the item's portrait; with an
				// arrow, it takes the direction and arrow position and shows no portrait.
				if (currentTutorialItem.toolTipArrow == TooltipEntityMetadata.ArrowDirection.NONE) {
					previousTooltip = Instantiate(tooltipPrefab) as Transform;
				} else {
					previousTooltip = Instantiate(arrowTooltipPrefab) as Transform;
				}

				if (previousTooltip != null) {
					TooltipView toolTipView = previousTooltip.GetComponentInChildren<TooltipView>();

					if (currentTutorialItem.toolTipArrow == TooltipEntityMetadata.ArrowDirection.NONE) {
						toolTipView.InitTooltip(currentTutorialItem.toolTipPosition, message);

						toolTipView.SetPortrait(currentTutorialItem.potrait, true);
					} else {
						toolTipView.InitTooltip(currentTutorialItem.toolTipPosition, message, currentTutorialItem.toolTipArrow, currentTutorialItem.arrowPosition);
					}
				}

				// Placed under targetRoot with a zero local position and unit scale.
				previousTooltip.transform.parent = targetRoot;
				previousTooltip.transform.localPosition = new Vector3(0, 0, 0);
				previousTooltip.transform.localScale = new Vector3(1, 1, 1);

				float realTimePassed = 0.0f;
				float previousRealTime = Time.realtimeSinceStartup;

				// Accumulates realtimeSinceStartup deltas, so a duration of 3 lasts about 3 real
				// seconds even while timeScale is 0.
				while(realTimePassed < currentTutorialItem.duration) {

					realTimePassed += Time.realtimeSinceStartup - previousRealTime;
					previousRealTime = Time.realtimeSinceStartup;

					yield return 1;
				}

				
				

				// Polls keyboard and screen input every frame until IsOutConditionInputMet is set
				// true; items without an out-condition never wait here.
				while(!isOutConditionInputMet && currentTutorialItem.OutCondition != IngameTutorialCondition.NONE) {

					InputController.Instance.CheckKeyboardInput();
					InputController.Instance.CheckScreenInput();
					
					yield return 1;
				}

				// Time and input are restored after every shown item.
				Time.timeScale = 1;
				possibleInput = IngameTutorialCondition.ALL;

				isOutConditionInputMet = true;
			
			}
		}


		// The tooltip of the last shown item is removed only after the list ends.
		if (previousTooltip != null) {
			DestroyImmediate(previousTooltip.gameObject);
		}


		isTutorial = false;
		// Reports the end of the tutorial to TutorialManager; the tiles are then reset.
		TutorialManager.Instance.NewSkipPhase();
		possibleInput = IngameTutorialCondition.ALL;
		TileController.Instance.ResetAfterTutorial();
    }

    /// <summary>
    /// Repeats the steps of ProcessTutorialCoroutine over tutorialIHelltems; the two bodies are
    /// separate copies, so an edit to one does not reach the other.
    /// </summary>
    IEnumerator ProcessTutorialHellCoroutine()
    {
        isTutorial = true;

        yield return 1;

        Transform previousTooltip = null;

        for (int i = 0; i < tutorialIHelltems.Count; i++)
        {

            possibleInput = IngameTutorialCondition.NONE;
            isOutConditionInputMet = true;

            TutorialItem currentTutorialItem = tutorialIHelltems[i];
            currentItem = currentTutorialItem;
            // Uses the same stage rule: an item runs once showOnStage is no more than Stage + 1.
            if (currentTutorialItem.showOnStage <= ScoreController.Instance.ScoreModel.Stage + 1)
            {
                if (previousTooltip != null)
                {
                    DestroyImmediate(previousTooltip.gameObject);
                }

                if (currentTutorialItem.shouldDieCheck)
                {


                    while (PhaseController.Instance.endReason != EndReason.DIE_FALL)
                    {
                        yield return 1;
                    }
                }

                while (ScoreController.Instance.ScoreModel.Distance < currentTutorialItem.showOnMeters)
                {
                    yield return 1;
                }

                if (currentTutorialItem.shouldStopTime)
                {
                    Time.timeScale = 0;
                }
                else
                {
                    Time.timeScale = 1;
                }

                if (currentTutorialItem.shouldBlockInput)
                {
                    possibleInput = currentTutorialItem.OutCondition;

                    isOutConditionInputMet = false;
                }
                else
                {
                    possibleInput = IngameTutorialCondition.ALL;

                    isOutConditionInputMet = true;
                }


                ArrayList tmp = TextManager.Instance.GetValue<ArrayList>(currentTutorialItem.textKey);

                string message = string.Empty;

                if (tmp.Count > currentTutorialItem.index)
                {
                    message = (tmp[currentTutorialItem.index]) as string;
                }


                if (currentTutorialItem.toolTipArrow == TooltipEntityMetadata.ArrowDirection.NONE)
                {
                    previousTooltip = Instantiate(tooltipPrefab) as Transform;
                }
                else
                {
                    previousTooltip = Instantiate(arrowTooltipPrefab) as Transform;
                }

                if (previousTooltip != null)
                {
                    TooltipView toolTipView = previousTooltip.GetComponentInChildren<TooltipView>();

                    if (currentTutorialItem.toolTipArrow == TooltipEntityMetadata.ArrowDirection.NONE)
                    {
                        toolTipView.InitTooltip(currentTutorialItem.toolTipPosition, message);

                        toolTipView.SetPortrait(currentTutorialItem.potrait, true);
                    }
                    else
                    {
                        toolTipView.InitTooltip(currentTutorialItem.toolTipPosition, message, currentTutorialItem.toolTipArrow, currentTutorialItem.arrowPosition);
                    }
                }

                previousTooltip.transform.parent = targetRoot;
                previousTooltip.transform.localPosition = new Vector3(0, 0, 0);
                previousTooltip.transform.localScale = new Vector3(1, 1, 1);

                float realTimePassed = 0.0f;
                float previousRealTime = Time.realtimeSinceStartup;

                // Real time again, so the display still counts down while time is frozen.
                while (realTimePassed < currentTutorialItem.duration)
                {

                    realTimePassed += Time.realtimeSinceStartup - previousRealTime;
                    previousRealTime = Time.realtimeSinceStartup;

                    yield return 1;
                }




                // Holds blocking items until IsOutConditionInputMet becomes true.
                while (!isOutConditionInputMet && currentTutorialItem.OutCondition != IngameTutorialCondition.NONE)
                {

                    InputController.Instance.CheckKeyboardInput();
                    InputController.Instance.CheckScreenInput();

                    yield return 1;
                }

                Time.timeScale = 1;
                possibleInput = IngameTutorialCondition.ALL;

                isOutConditionInputMet = true;

            }
        }


        if (previousTooltip != null)
        {
            DestroyImmediate(previousTooltip.gameObject);
        }


        isTutorial = false;
        TutorialManager.Instance.NewSkipPhase();
        possibleInput = IngameTutorialCondition.ALL;
        TileController.Instance.ResetAfterTutorial();
    }

	/// <summary>
	/// Runs its body once. The normal tutorial starts in the IN_GAME_NORMAL phase, and the hell
	/// tutorial only in IN_GAME_HELL with hellModeActive. In every other case input opens
	/// immediately.
	/// </summary>
	private void Init() {
		if (isInited) {
			return;
		}

		isInited = true;

		if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL)
        {
            ProcessTutorial();
        }
        else if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_HELL && Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive)
        {
            ProcessTutorial();
        }
        else
        {
            SetNonTutorialCondition();
        }

	}

    /// <summary>
    /// Opens all input and marks the out-condition as met, so the controller acts as if no tutorial
    /// were running.
    /// </summary>
    public void SetNonTutorialCondition()
    {
        possibleInput = IngameTutorialCondition.ALL;
        isOutConditionInputMet = true;
    }

}
