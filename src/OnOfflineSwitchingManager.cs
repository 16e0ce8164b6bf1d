/*
 * Gives scene code a way to switch offline mode on or off. A lazily found singleton exposes a
 * handler that forwards the request to OfflineManager only when the requested mode differs from
 * the current one, setting the flag and then running its data file check with the same value.
 */
using UnityEngine;

public class OnOfflineSwitchingManager : MonoBehaviour {

	// singleton start
	static bool didFindBefore;	
	private static OnOfflineSwitchingManager instance;
	protected static string lookupName = "OnOfflineSwitchingManager";
	
	public static OnOfflineSwitchingManager Instance {
		get {
			// The lookup by GameObject name runs at most once; after a failed search didFindBefore
			// stays true, and later calls return null without searching again.
			if (instance == null && !didFindBefore) {
				GameObject found = GameObject.Find (lookupName);
				instance = found != null ? found.GetComponent<OnOfflineSwitchingManager>() : null;
				if (instance == null) {
					Debug.Log("Couldn't find GameObject: " + lookupName);
				}
				didFindBefore = true;
				return instance;
			} else {
				return instance;
			}
		}
	}
	// singleton end		
	
	public void OnOfflineSwitcher (bool isSwitchingOffline)
	{
		if (OfflineManager.Instance.IsOfflineMode != isSwitchingOffline)
		{
			if (isSwitchingOffline)
			{
				OfflineManager.Instance.IsOfflineMode = true;
				OfflineManager.Instance.DataFileChecker(true);
			}
			else
			{
				OfflineManager.Instance.IsOfflineMode = false;
				OfflineManager.Instance.DataFileChecker(false);
			}
		}
	}
}
