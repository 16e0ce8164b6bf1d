/*
 * Runs the end of hell mode as a coroutine state machine on a scene singleton found by object
 * name. ProcessHellModeEnd starts the sequence only from NONE, so later calls are ignored once it
 * runs. The coroutine then steps through STOP_TILE, ENTER_ENEMY and GAME_OVER, calling other
 * controllers in that order, with a one-second pause after the first step. Awake renames the
 * object so the Instance lookup finds it.
 */
using UnityEngine;
using System.Collections;

public class HellModeController : MonoBehaviour {

	private HellModeStartPhase startPhase;
	public HellModeStartPhase StartPhase
	{
		get { return startPhase; }
		set {  startPhase = value; }
	}

	private HellModePhase phase = HellModePhase.NONE;
	public HellModePhase Phase
	{
		get { return phase; }
		set { phase = value; }
	}

	public enum HellModeStartPhase
	{
		READY    = 0,
		GAUGE_UPDATE =1 ,
		COMPLETE =2 ,
	}

	public enum HellModePhase
	{
		NONE		= -1,
		STOP_TILE   = 0 ,
		ENTER_ENEMY    = 1,
		GAME_OVER   = 2 ,
	}

	private static HellModeController instance;
	public static HellModeController Instance
	{
		get
		{
			// The instance is looked up by name on first access and is null while no such object
			// exists, so callers must check for null.
			if(instance == null)
			{
				GameObject obj = GameObject.Find(lookupName);
				if(obj == null)
				{
					return null;
				}
				
				instance = obj.GetComponent<HellModeController>();
				return instance;
			}
			return instance;
		}
	}

	protected static string lookupName = "HellModeController";

	// Use this for initialization
	void Awake () {
		gameObject.name = lookupName;
	}
	void OnDestroy()
	{
		StopAllCoroutines();
		// Clearing the cached reference lets a later controller be found again.
		instance = null;
	}

	public void ProcessHellModeEnd()
	{

		if(phase == HellModePhase.NONE)
		{
			phase = HellModePhase.STOP_TILE;
			StartCoroutine("StartHellmodeEnd");
		}

	}

	private IEnumerator StartHellmodeEnd()
	{
		float waitTime = 0f;
		bool isEnd = false;
		while(!isEnd)
		{

			// Each pass runs one phase, sets the next one, then waits waitTime seconds before the
			// loop reads phase again.
			switch(phase)
			{
			case HellModePhase.STOP_TILE :
			{
				PhaseController.Instance.CurrentGamePhase = GamePhase.TIMEOVER;
				phase = HellModePhase.ENTER_ENEMY;
				SoundController.Instance.PlayEffect("System/System_20");
				VisualizationController.Instance.ShowWhite();
				waitTime = 1f;
				break;
			}
			case HellModePhase.ENTER_ENEMY :
			{
				phase = HellModePhase.GAME_OVER;
				SpeedController.Instance.HasTimeEnd = true;
				HeroController.Instance.ChangedDieHeroes();
				waitTime = 0f;
				break;
			}
			case HellModePhase.GAME_OVER :
			{
				PhaseController.Instance.SetGameOver();
				isEnd = true;
				waitTime = 0f;
				break;
			}
			}
			yield return new WaitForSeconds(waitTime);
		}

	}

	private void ProcessSlow(float duration)
	{
		StartCoroutine(ProcessSlowCoroutine(duration));
	}

	IEnumerator ProcessSlowCoroutine(float duration)
	{
		Debug.Log("ProcessSlowCoroutine");
		float realTimePassed = 0;
		float previousRealTime = Time.realtimeSinceStartup;

		while(realTimePassed < duration)
		{
			realTimePassed += Time.realtimeSinceStartup - previousRealTime;
			previousRealTime = Time.realtimeSinceStartup;
			// Time scale falls linearly from 1 to 0, measured in real time so the slowdown does
			// not stretch itself; halfway through a 2-second duration it is 0.5.
			Time.timeScale = Mathf.Lerp(1f,0f,realTimePassed / duration);
			Debug.Log("Time.timeScale : " + Time.timeScale);
			yield return 1f;
		}
	}
}
