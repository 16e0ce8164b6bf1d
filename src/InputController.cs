/*
 * Turns keyboard, touch and UI button input into hero commands, gated by what the tutorial allows.
 * Instance finds the controller through a game object that Awake renames to the type name, caching
 * the component. A self-restarting coroutine checks twice a second for held touches on the right
 * half to repeat attacks, while Update handles key presses and new touches during play. Revival
 * popup handlers either resume play after a game over or finalize the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Holoville.HOTween;
using Telreto.FxR.GUI;

public class InputController : MonoBehaviour
{
	
	/// <summary>
	/// Awake renames the object to this, so Instance can find it with GameObject.Find.
	/// </summary>
	protected static string lookupName = typeof(InputController).ToString();

	public static InputController Instance
	{
		get
		{
			// Returns null, without caching, when no object with the name exists yet.
			if(instance==null)
			{
				GameObject gameObject=GameObject.Find(InputController.lookupName);
				if(gameObject==null)
				{
					return null;
				}
				instance=gameObject.GetComponent<InputController>();
				return instance;
			}
			return instance;
		}
	}


	
	private static InputController instance;
	
	[SerializeField]
	private HeroController heroController;
	
	// Use this for initialization
	private void Awake () 
	{
		this.gameObject.name=InputController.lookupName;
		StartCoroutine(AttackInput());
	}
	
	private void OnDestroy()
	{
		// Clearing lets Instance find a replacement later instead of holding a destroyed
		// reference.
		instance=null;
	}
	
	void Update () 
	{
		if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
		{
			CheckKeyboardInput();	
			CheckScreenInput();
		}
	}

	private IEnumerator AttackInput()
	{
		// The half-second interval limits held-touch attacks to about two per second for each
		// touch.
		yield return new WaitForSeconds(0.5f);
		if (PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Stationary)
				{
					if (touch.position.x >= Screen.width / 2)
					{
						CallAttack();
					}
				}
			}
		}

		// Starting a fresh copy repeats the check indefinitely; the current one then ends.
		StartCoroutine(AttackInput());
	}

	public void CheckKeyboardInput()
	{
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			CallJump();
		}
		if(Input.GetKeyDown(KeyCode.Space))
		{
			CallAttack();
		}
	}
	
	public void CheckScreenInput()
	{
		// Only touches in their first frame count, so one tap gives one command.
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				if (touch.position.y < Screen.height / 2)//If Touch is from buttom half
				{
					if (touch.position.x < Screen.width / 2) //If Touch is from left half
					{
						CallJump();
					}
					else//If Touch is from right half
					{
						CallAttack();
					}
				}
			}
		}
	}

	public void OnPuaseButtonPressed()
	{
		// Pausing is blocked throughout the tutorial.
		if (TutorialController.Instance.IsTutorial == false)
		{
			PhaseController.Instance.PauseOrUnPauseGame();
		}
	}

	public void OnBerserkButtonPressed()
	{
		CallBerserk();
	}

	public void OnTeleportButtonPressed()
	{
		CallTeleport();
	}

	public void OnTeleportBestStageButtonPressed()
	{
		CallTeleportJumpStage();
	}

	public void OnRestartButtonPressed()
	{
	}

	public void OnMainButtonPressed()
	{
		if (PhaseController.Instance.CurrentGamePhase == GamePhase.STOP)
		{
			PhaseController.Instance.endReason = EndReason.USER_END;
			PhaseController.Instance.SetQuitGame();
		}
	}

	private void CallTeleport()
	{
		// Teleports are refused during the tutorial even if all input is allowed.
		if (TutorialController.Instance.IsTutorial == true)
		{
			return;
		}

		if (TutorialController.Instance.PossibleInput == IngameTutorialCondition.ALL)
		{
			heroController.TeleportInput();
		}
	}

	private void CallTeleportJumpStage()
	{
		if (TutorialController.Instance.IsTutorial == true)
		{
			return;
		}

		if (TutorialController.Instance.PossibleInput == IngameTutorialCondition.ALL)
		{
			heroController.TeleportJumpStageInput();
		}
	}

	private void CallAttack()
	{
		// Runs when the tutorial allows all input or attack only, and then marks the tutorial's
		// input condition as met.
		if (TutorialController.Instance.PossibleInput == IngameTutorialCondition.ALL ||
			TutorialController.Instance.PossibleInput == IngameTutorialCondition.ATTACK)
		{
			TutorialController.Instance.IsOutConditionInputMet = true;
			VisualizationController.Instance.SetColorOfAttackButton();
			heroController.AttackInput();
		}
	}

	private void CallJump()
	{
		// Same gating as CallAttack, with jump as the single allowed input.
		if (TutorialController.Instance.PossibleInput == IngameTutorialCondition.ALL ||
			TutorialController.Instance.PossibleInput == IngameTutorialCondition.JUMP)
		{
			TutorialController.Instance.IsOutConditionInputMet = true;
			VisualizationController.Instance.SetColorOfJumpButton();
			heroController.JumpInput();
		}
	}

	private void CallBerserk()
	{
		// Berserk checks the play phase itself, since button presses do not pass through Update.
		if (PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY && TutorialController.Instance.PossibleInput == IngameTutorialCondition.ALL)
		{
			TutorialController.Instance.IsOutConditionInputMet = true;
			VisualizationController.Instance.SetBerserkButtonTransparent();
			heroController.BerserkInput();
		}
	}

	private void CallSkipTutorial()
	{
	}

	public bool CallItemUse()
	{
		// Returns true, after marking the condition met, only in the game-over phase while the
		// tutorial expects item input.
		if (PhaseController.Instance.CurrentGamePhase == GamePhase.GAMEOVER &&
			TutorialController.Instance.PossibleInput == IngameTutorialCondition.ITEM)
		{
			TutorialController.Instance.IsOutConditionInputMet = true;
			return true;
		}

		return false;
	}

	public void OnRevivalFailPayPopupButtonOkPressed()
	{
		switch (PhaseController.Instance.CurrentGamePhase)
		{
			case GamePhase.TIMEOVER:
			case GamePhase.GAMEOVER:
				{
					switch (PhaseController.Instance.CurrentGamePhase)
					{
						case GamePhase.FINAL:
							break;
						default:
							// TIMEOVER and GAMEOVER both restore the normal time scale, stop the
							// phase controller's coroutines and finalize the game.
							Time.timeScale = 1;
							PhaseController.Instance.StopAllCoroutines();
							PhaseController.Instance.FinalizeIngame(0);
							break;
					}
				}
				break;
		}
	}

	public void OnRevivalPopupButtonOkPressed()
	{
		switch (PhaseController.Instance.CurrentGamePhase)
		{
			case GamePhase.TIMEOVER:
			case GamePhase.GAMEOVER:
				{
					switch (PhaseController.Instance.CurrentGamePhase)
					{
						case GamePhase.FINAL:
							break;
						case GamePhase.GAMEOVER:
							{
								// Only GAMEOVER revives here; a press during TIMEOVER changes
								// nothing.
								Time.timeScale = 1;
								ScoreController.Instance.UseResurrection();
								PhaseController.Instance.PlayGameAgain(true);
								HeroController.Instance.HeroEffect.ProcessResurrection(true, false);
								// Adds the negative of the current play time, e.g. 42 seconds adds
								// -42.
								ScoreController.Instance.AddTime(-ScoreController.Instance.PlayTime);
								HeroController.Instance.HeroEffect.ProcessBerserk();
								HellModeController.Instance.Phase = HellModeController.HellModePhase.NONE;
								break;
							}
						default:
							break;
					}
				}
				break;
		}
	}

	public void OnRevivalPopupButtonNoPressed()
	{
		// Unlike the OK handlers, this finalizes whatever the current phase is.
		Time.timeScale = 1;
		PhaseController.Instance.StopAllCoroutines();
		PhaseController.Instance.FinalizeIngame(0);
	}
}
