/*
 * When the pause time is over and the out-game scene is loaded, clears the API cache, closes every
 * popup and sends focus back to the login page.
 */
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using UnityEngine;

public class PauseTimeChecker : MonoBehaviour
{
    public void OnPauseTimeOver()
    {
		if (SceneLoadManager.Instance.IsOutGameLoaded)
        {
			ApiManager.Instance.Cache.Clear();
			GUIController.Instance.CloseEntityAllPopups();
			GUIController.Instance.OpenEntityPage("Page/Login/LoginPanel", null);
			GUIController.Instance.IsFocusing = GUIController.FocusTo.Login;
        }
    }
}
