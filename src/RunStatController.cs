/*
 * Provides only a scene singleton: Awake renames the GameObject to lookupName so Instance can find
 * it with GameObject.Find and cache the component, and OnDestroy clears the cache.
 */
using UnityEngine;

public class RunStatController : MonoBehaviour {
	private static RunStatController instance;
	
	// Singleton stuff
	
	protected static string lookupName = "RunStatController";
	public static RunStatController Instance {
		get {
			if( instance == null ) {
				GameObject go = GameObject.Find( RunStatController.lookupName );
				if( go == null ) {
					return null;
				}
				instance = go.GetComponent<RunStatController>();
				return instance;
			}
			return instance;
		}
	}
	
	void Awake() {
		gameObject.name = lookupName;
	}
	
	void OnDestroy () {
		instance = null;
	}
}
