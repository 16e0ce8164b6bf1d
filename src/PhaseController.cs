/*
 * Holds the current game phase and drives the changes between phases. Pause sets the time scale to
 * 0; unpause shows a restart countdown and resumes after three seconds of real time. Stage
 * teleports fade out, unload, load the next or best stage and fade in on timed steps. Game over
 * may offer a revival window before the final teardown, which reports scores and loads the
 * out-game scene. WaitForRealTime measures realtimeSinceStartup, so the waits that run while the
 * time scale is 0 still advance. Init runs on first access and reads revival and berserk usage;
 * pausing is only enabled a frame after that.
 */
using UnityEngine;
using System.Collections;

using Telreto.FxR;

public class PhaseController : MonoBehaviour
{
	#region Common

	static private PhaseController instance;

	[SerializeField]
	private GamePhase gamePhase;

	/// <summary>
	/// Backing field for endReason; assigning the field directly skips the copy to the game-play
	/// storage.
	/// </summary>
	public EndReason _endReason;

	bool isGameOverItemShown;
	bool isTimeOverItemShown;

	/// <summary>
	/// Set only by PlayGameAgain when the player continues after a time over.
	/// </summary>
	bool isInFinalBerserk;

	ObjectActor portalObject;

	/// <summary>
	/// Stays false until UnlockPause runs, a frame after Init, so PauseGame is ignored before then.
	/// </summary>
	public bool canPauseGame = false;
	bool isUnpausing = false;

	/// <summary>
	/// When true, WaitForRealTime waits one extra frame before it starts counting.
	/// </summary>
	bool isPauseAnimationCoroution = false;

	bool isInited;

	private void Awake ()
	{
		gameObject.name = lookupName;
	}

	private void OnDestroy ()
	{
		instance = null;
	}

	protected static string lookupName = "PhaseController";

	public static PhaseController Instance {
		get {
			if (instance == null) {
				GameObject obj = GameObject.Find (lookupName);
				if (obj == null) {
					return null;
				} else {
					instance = obj.GetComponent<PhaseController> ();
					return instance;
				}
			} else {
				return instance;
			}
		}
	}

	public GamePhase CurrentGamePhase {
		get {
			Init ();
			return gamePhase;
		}

		set {
			Init ();
			gamePhase = value;
		}
	}

	public EndReason endReason {

		get {
			return _endReason;
		}

		// Mirrors the value into the game-play storage when one exists, and always keeps the local
		// copy.
		set {
			if (ModelManager.Instance != null &&
			    ModelManager.Instance.GamePlayStorage != null) {
				ModelManager.Instance.GamePlayStorage.endReason = value;
			}
			_endReason = value;
		}
	}

	public bool IsInFinalBerserk {
		get {
			Init ();
			return isInFinalBerserk;
		}
	}

	public bool IsPauseAnimationCoroution {
		get {
			return isPauseAnimationCoroution;
		}

		set {
			isPauseAnimationCoroution = value;
		}
	}

	public void PauseGame ()
	{
		Init ();

		if (canPauseGame == false)
			return;

		// 플레이 상태에서만
		if (gamePhase != GamePhase.PLAY)
			return;

		// Time is frozen, so any WaitForSeconds in running coroutines stops until the scale is
		// restored.
		Time.timeScale = 0;
		gamePhase = GamePhase.STOP;

		VisualizationController.Instance.ShowPauseMenu (true);
	}

	public void UnpauseGame ()
	{
		Init ();

		// 호출이 여러번 일어나서는 안된다.
		if (gamePhase != GamePhase.STOP || isUnpausing)
			return;

		// Guards against a second countdown while one is still running.
		isUnpausing = true;
		VisualizationController.Instance.ShowPauseMenu (false);
		VisualizationController.Instance.ShowRestart ();

		// Time stays frozen during the countdown; only UnpauseGameCoroutine restores it.
		Time.timeScale = 0;
		// The string form is needed: StopCoroutine with a name only stops coroutines that were
		// started by that name.
		StopCoroutine ("UnpauseGameCoroutine");
		StartCoroutine ("UnpauseGameCoroutine");
	}

	IEnumerator UnpauseGameCoroutine ()
	{
		// Real-time wait, because scaled waits would never finish while the time scale is 0.
		yield return StartCoroutine (WaitForRealTime (3f));

		// 다시 시작
		isUnpausing = false;
		gamePhase = GamePhase.PLAY;
		Time.timeScale = 1;
	}

	public void PlayGameAgain (bool forGameOver)
	{
		Init ();

		// 이미 GameOver나 TimeOver가 난 상태에서만!
		if (gamePhase == GamePhase.GAMEOVER || gamePhase == GamePhase.TIMEOVER) {
			VisualizationController.Instance.HideGameOverItem ();
			VisualizationController.Instance.HideRevivalMoneyPopup ();
			VisualizationController.Instance.HideRevivalFailPayPopup ();

			if (forGameOver) {

				gamePhase = GamePhase.PLAY;
				// Cancels a pending game-over coroutine, which would otherwise go on to
				// FinalizeIngame and leave the game.
				StopAllCoroutines ();

			} else {

				gamePhase = GamePhase.PLAY;
				// Continuing after a time over passes -3 to AddTime and marks the final berserk
				// state.
				ScoreController.Instance.AddTime (-3f);
				isInFinalBerserk = true;
				StopAllCoroutines ();
			}

			Time.timeScale = 1;

			HeroController.Instance.MoveHeroes ();
		}
	}

	public bool IsNonPlayingStatusAvail {
		get {
			Init ();		
			// True only in PLAY or STOP; teleport and quit requests made in any other phase are
			// ignored.
			return (gamePhase == GamePhase.PLAY || gamePhase == GamePhase.STOP);
		}
	}

	private void Init ()
	{
		if (isInited)
			return;

		isInited = true;

		// A nonzero usage count from an earlier continue marks the matching offer as already
		// shown.
		if (ScoreController.Instance.ScoreModel.BerserkUse != 0)
			isTimeOverItemShown = true;

		if (ScoreController.Instance.ScoreModel.RevivalUse != 0)
			isGameOverItemShown = true;

		StartCoroutine (UnlockPause ());
	}

	IEnumerator UnlockPause ()
	{
		// Yielding a value waits one frame.
		yield return 1;
		canPauseGame = true;
	}

	public void SetTeleport ()
	{
		Init ();

		if (!IsNonPlayingStatusAvail)
			return;

		// Restores normal time in case the game was paused, since the teleport coroutine waits in
		// scaled time.
		Time.timeScale = 1;
		Teleport ();

	}

	private void Teleport ()
	{
		StartCoroutine (TeleportCoroutine ());
	}

	IEnumerator TeleportCoroutine ()
	{
		HeroController.Instance.HeroEffect.StopBerserkNow ();

		VisualizationController.Instance.ShowStageUpInfoGUI ();

		SoundController.Instance.PlayEffect ("Action/Action_11");

		ScoreController.Instance.ReportForStage ();

		TileController.Instance.SetOnlyDecoNoHeightChange (true, false, 0, true);
		TileController.Instance.SetOnlyDecoNoHeightChange (false, false, 0, true);

		// While in TELEPORT, IsNonPlayingStatusAvail is false, so further teleport or quit
		// requests are rejected until PLAY is set again.
		gamePhase = GamePhase.TELEPORT;

		StageController.Instance.ProcessFadeOut ();
		
		// The unload runs 1.5 s after the fade-out starts and the load 2.5 s after that, four
		// seconds of scaled time in all.
		yield return new WaitForSeconds (1.5f);

		StageController.Instance.UnloadStageData ();
		ResourceManager.Instance.UnloadResources ();

		yield return new WaitForSeconds (2.5f);

		ScoreController.Instance.IncrementStage ();
		ModelManager.Instance.GamePlayStorage.FindNextStage ();
		StageController.Instance.LoadStageData ();

		StageController.Instance.ProcessFadeIn ();

		// Play resumes as the fade-in starts; mission info and teleport buttons appear one second
		// later.
		gamePhase = GamePhase.PLAY;

		yield return new WaitForSeconds (1f);

		VisualizationController.Instance.ShowMissionInfoGUI ();
		VisualizationController.Instance.SetNormalTeleportButtonVisibility ();
		VisualizationController.Instance.SetBestTeleportButtonVisibility ();
	}

	public void SetTeleportBestStage ()
	{
		Init ();

		if (!IsNonPlayingStatusAvail)
			return;

		Time.timeScale = 1;
		TeleportBestStage ();

	}

	private void TeleportBestStage ()
	{
		StartCoroutine (TeleportBestStageCoroutine ());
	}

	IEnumerator TeleportBestStageCoroutine ()
	{
		HeroController.Instance.HeroEffect.StopBerserkNow ();

		// Same sequence as TeleportCoroutine, except for the best-stage flag on the info GUI and
		// JumpBestStage in place of IncrementStage.
		VisualizationController.Instance.ShowStageUpInfoGUI (true);

		SoundController.Instance.PlayEffect ("Action/Action_11");

		ScoreController.Instance.ReportForStage ();

		TileController.Instance.SetOnlyDecoNoHeightChange (true, false, 0, true);
		TileController.Instance.SetOnlyDecoNoHeightChange (false, false, 0, true);

		gamePhase = GamePhase.TELEPORT;

		StageController.Instance.ProcessFadeOut ();

		yield return new WaitForSeconds (1.5f);

		StageController.Instance.UnloadStageData ();
		ResourceManager.Instance.UnloadResources ();
		
		yield return new WaitForSeconds (2.5f);

		ScoreController.Instance.JumpBestStage ();
		ModelManager.Instance.GamePlayStorage.FindNextStage ();
		StageController.Instance.LoadStageData ();
		
		StageController.Instance.ProcessFadeIn ();

		gamePhase = GamePhase.PLAY;

		yield return new WaitForSeconds (1f);

		VisualizationController.Instance.ShowMissionInfoGUI ();
		VisualizationController.Instance.SetNormalTeleportButtonVisibility ();
		VisualizationController.Instance.SetBestTeleportButtonVisibility ();
	}

	public void SetGameOver ()
	{
		Init ();

		Time.timeScale = 1;
		// Five seconds is the length of the revival offer shown by the game-over coroutines.
		GameOverAfter (5f);
	}

	private void GameOverAfter (float time)
	{
		// The tutorial path only shows the game-over item and never finalizes the game.
		if (TutorialController.Instance.IsTutorial) {
			StartCoroutine (GameOverTutorialAfterCoroutine (time));
		} else {
			StartCoroutine (GameOverAfterCoroutine (time));
		}
	}

	IEnumerator GameOverTutorialAfterCoroutine (float time)
	{
		gamePhase = GamePhase.GAMEOVER;
		VisualizationController.Instance.ShowGameOverItem (time, true);
		SoundController.Instance.PlayEffect ("System/System_13");

		yield return true;
	}

	IEnumerator GameOverAfterCoroutine (float time)
	{
		gamePhase = GamePhase.GAMEOVER;

		// The offer appears only while revivals remain: with RevivalMax 1, a RevivalUse of 0 shows
		// it and a RevivalUse of 1 goes straight to FinalizeIngame.
		if (ScoreController.Instance.ScoreModel.RevivalUse < ScoreController.Instance.ScoreModel.RevivalMax) {
			
			VisualizationController.Instance.ShowGameOverItem (time, true);
			SoundController.Instance.PlayEffect ("System/System_13");

			// Time freezes while the offer is shown; PlayGameAgain stops this coroutine if the
			// player continues.
			Time.timeScale = 0f;
			yield return StartCoroutine (WaitForRealTime (time));

			VisualizationController.Instance.HideGameOverItem ();		
			yield return StartCoroutine (WaitForRealTime (0.5f));

			Time.timeScale = 1f;
		}

		FinalizeIngame (1f);
	}

	public void SetQuitGame ()
	{
		// IsNonPlayingStatusAvail also runs Init.
		if (!IsNonPlayingStatusAvail)
			return;

		Time.timeScale = 1;

		gamePhase = GamePhase.FINAL;

		FinalizeIngame (1f);
	}

	public void FinalizeIngame (float endAfter)
	{
		StartCoroutine (FinalizeIngameCoroutine (endAfter));
	}

	public IEnumerator FinalizeIngameCoroutine (float endAfter)
	{		
		// FINAL takes the game out of PLAY/STOP, so later teleport, quit and pause requests are
		// ignored.
		gamePhase = GamePhase.FINAL;

		SoundController.Instance.PlayEffect ("System/System_18");

		// Scaled waits, so every caller sets the time scale to 1 before this starts.
		yield return new WaitForSeconds (endAfter);

		VisualizationController.Instance.ShowFadeOut ();

		yield return new WaitForSeconds (1f);

		// Scores are copied to the model manager before the report and the scene change.
		ScoreController.Instance.CopyScoreToModelManager ();
		ScoreController.Instance.ReportForInGame ();

		SceneLoadManager.Instance.LoadOutGame ();
	}


	IEnumerator WaitForRealTime (float duration)
	{
		if (isPauseAnimationCoroution) {
			yield return 1;
		}

		float realTimePassed = 0;
		float previousRealTime = Time.realtimeSinceStartup;

		while (realTimePassed < duration) {
			// Sums real deltas each frame: a duration of 3 at 60 fps takes about 180 frames,
			// whatever the time scale is.
			realTimePassed += (Time.realtimeSinceStartup - previousRealTime);
			previousRealTime = Time.realtimeSinceStartup;
			yield return 1f;
		}
	}

	public void PauseOrUnPauseGame ()
	{
		// Toggles: STOP goes to the unpause countdown, and any other phase tries to pause.
		if (gamePhase == GamePhase.STOP) {
			UnpauseGame ();
		} else {
			PauseGame ();
		}
	}

	void OnApplicationPause (bool pause)
	{
		// Sending the app to the background pauses play, except behind a fade or during the
		// tutorial; canPauseGame still applies.
		if ((gamePhase == GamePhase.PLAY) && pause) {

			if (VisualizationController.Instance.IsFadeHidingScreen) {
				return;
			}

			if (TutorialController.Instance.IsTutorial == true) {
				return;
			}

			PauseGame ();
		}
	}

	#endregion

}
