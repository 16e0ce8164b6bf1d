/*
 * Disables itself unless hell mode is on; otherwise it starts its plane transparent and each frame
 * feeds elapsed score time to the plane's lerp.
 */
using UnityEngine;
using Telreto.FxR;

public class HellBackgroundUpdater : MonoBehaviour {

	[SerializeField] private PlaneColorSetter planeColorSetter;


	void Awake () {
		if(!ModelManager.Instance.SettingStorage.hellModeActive)
			gameObject.SetActive(false);
	}
	
	void Start () {
		planeColorSetter.SetColor(new Color(0f,0f,0f,0f));
	}

	void Update () {
		planeColorSetter.SetlerpValue(ScoreController.Instance.TimePassed);
	}
}
