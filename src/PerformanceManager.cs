/*
 * Measures the frame rate and turns it into a priority threshold. Update averages per-frame rates
 * over one-second windows into fps. CheckPriority starts a delayed sample that maps fps to
 * allowedPriority and a target frame rate. CheckAvail then lets callers ask whether work of a
 * given priority may run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PerformanceManager : MonoBehaviour {
    // singleton start
	private static PerformanceManager instance;
	protected static string lookupName = "PerfomanceManager";
	
	public static PerformanceManager Instance {
		get {			
			if (instance == null)
			{
				GameObject go = GameObject.Find (lookupName);
				if (go == null)
				{
                    return null;					
				}
                instance = go.GetComponent<PerformanceManager>();
				return instance;
			}
			else
				return instance;
		}
	}
	// singleton end		

    void Awake() {
		// Renaming the object to lookupName lets the Instance getter find it with GameObject.Find.
		gameObject.name = lookupName;

		Application.targetFrameRate = 60;
    }

    void OnDestroy() {
        instance = null;
        StopAllCoroutines();
    }

    void Start(){
        timeleft = updateInterval;    
    }
	
	float accum   = 0;
    int   frames  = 0;
    float timeleft; // Left time for current interval
    float updateInterval = 1;
    [SerializeField] float fps = 100;



	[SerializeField]
	int allowedPriority;

	void Update(){
		timeleft -= Time.deltaTime;
        // Each frame adds an instantaneous rate. At 60 frames per second deltaTime is about
        // 0.0167, so each frame adds about 60, and the one-second average comes out near 60.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;
		
        if( timeleft <= 0.0 ) {
		
			fps = (accum/frames);
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }	

	}

	bool isChecked;

	public void CheckPriority(){
		StartCoroutine(CheckPriorityCoroutine());
	}

	/// <summary>
	/// Waits five seconds, then keeps waiting while the hero is berserk. It waits one more second,
	/// so the fps it reads comes from a window outside that state.
	/// </summary>
	IEnumerator CheckPriorityCoroutine(){
		yield return new WaitForSeconds(5f);
		
		if(HeroController.Instance != null){
			if(HeroController.Instance.HeroEffect != null){				
				while(HeroController.Instance.HeroEffect.IsBerserk){
					yield return 1;
				}
			}
		}
		else{
			StopAllCoroutines();
		}

			yield return new WaitForSeconds(1f);

			// Below 45 fps only priority 11 and above may run, and the target drops to 30. From 50
			// to 55 fps priority 1 is the floor. At 55 and above everything passes.
			if(fps < 45f){
				allowedPriority = 11;
				Application.targetFrameRate = 30;
			}
			else if(45f <= fps && fps < 50f){
				allowedPriority = 6;
				Application.targetFrameRate = 60;
			}
			else if(50f <= fps && fps < 55f){
				allowedPriority = 1;
				Application.targetFrameRate = 60;
			}
			else{
				allowedPriority = 0;
			}			

		Debug.Log(name+" => Current Priority: "+allowedPriority);
	}

	/// <summary>
	/// A priority of -1 always passes. Otherwise work runs only at or above the threshold: with
	/// allowedPriority 6, priority 5 is refused and 6 is allowed.
	/// </summary>
	public bool CheckAvail(int priority){
		if(priority == -1)
			return true;
		
		if(priority >= allowedPriority)
			return true;

		return false;
	}
}
