/*
 * Supplies a speed that rises with the distance in ScoreController's score model. The speed is
 * doubled while dash or berserk mode is on and drops to zero once HasTimeEnd is set. Update
 * recomputes the base speed every frame. The Process methods set the mode flags, and coroutines
 * clear them after the given seconds unless an infinite berserk has begun.
 */
using UnityEngine;
using System.Collections;

public class SpeedController : MonoBehaviour {

	//! Variables

	// Instance
	private static SpeedController instance;
	protected static string lookupName = "SpeedController";


	// Serialized Fields
	[SerializeField]
	private float initialSpeed = 15.0f;
	[SerializeField]
	private float finalSpeed = 25.0f;
	[SerializeField]
	private float finalSpeedPosition = 250.0f;


	// Non-Serialized Fields
	[SerializeField]
	private float speed;

	// Berserker
	private bool isDashMode;
	private bool isBerserkerMode;
	/// <summary>
	/// Once this is set, timed berserk coroutines no longer clear berserk mode;
	/// ProcessStopBerserkNow still does.
	/// </summary>
	private bool shouldNeverStopBerserk;

	private bool hasTimeEnd = false;

	private bool isInited = false;





	//! Singleton
	public static SpeedController Instance {
		get {
			if (instance == null) {
				GameObject targetObject = GameObject.Find(lookupName);

				if (targetObject == null) return null;
				
				instance = targetObject.GetComponent<SpeedController>();
				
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


	//! Accesser
	public float ResultSpeed {
		get {
			// Time end takes precedence, and dash and berserk do not stack: with either one or
			// both active, a speed of 20 yields 40.
			if (hasTimeEnd) {
				return 0;
			}

			if (isDashMode == false && isBerserkerMode == false) {
				return speed;
			}

			if (isDashMode) {
				return 2.0f * speed;
			}

			if (isBerserkerMode) {
				return 2.0f * speed;
			}

			return speed;
		}
	}

	/// <summary>
	/// Ignores both modes and time end.
	/// </summary>
	public float ResultSpeedIndependant {
		get { return speed; }
	}

	public bool HasTimeEnd {
		get { return hasTimeEnd; }
		set { hasTimeEnd = value; }
	}


	//! Unity Methods
	void Start () {
		Init();
		SetSpeed();
	}

	void Update () {
		SetSpeed();
	}
	
	
	//! Methods
	public void Init() {
		// Guarded so that speed is seeded from initialSpeed only once.
		if (isInited) {
			return;
		}
		isInited = true;

		speed = initialSpeed;
	}

	// Process Berserk Methods
	public void ProcessInfiniteBerserk() {
		shouldNeverStopBerserk = true;
		isBerserkerMode = true;
	}

	public void ProcessBerserk(float time) {
		// Every call starts its own timer, and the earliest one to expire clears the flag:
		// ProcessBerserk(5) followed three seconds later by ProcessBerserk(5) ends at 5 s, not 8
		// s. ProcessDash behaves the same way.
		isBerserkerMode = true;

		StartCoroutine(ProcessStopBerseker(time));
	}

	IEnumerator ProcessStopBerseker(float time) {
		yield return new WaitForSeconds(time);

		if (!shouldNeverStopBerserk) {
			isBerserkerMode = false;
		}
	}

	public void ProcessStopBerserkNow() {
		isBerserkerMode = false;
	}
	
	
	// Process Dash Methods
	public void ProcessDash(float time) {
		isDashMode = true;

		StartCoroutine(ProcessStopDash(time));
	}

	IEnumerator ProcessStopDash(float time) {
		yield return new WaitForSeconds(time);
		
		isDashMode = false;
	}
	
	
	// Speed 
	private void SetSpeed() {
		Init();
		// Interpolates on distance clamped to finalSpeedPosition. With the defaults, 100 m gives
		// 15 + 10 × 0.4 = 19, and anything beyond 250 m gives 25.
		speed = Mathf.Lerp(initialSpeed, finalSpeed, Mathf.Clamp(ScoreController.Instance.ScoreModel.Distance, 0, finalSpeedPosition) / finalSpeedPosition);
	}

}
