/*
 * Handles the Escape key, which Unity also raises for the Android back button, once per frame and
 * routes it by scene state. In the in-game scene it forwards to the pause handler. In the out-game
 * scene it triggers the front popup's BackButton when popups are open, or the screen's own
 * BackButton when none are. With no popups and no usable BackButton, a confirmation popup offers
 * to quit, and its OK path runs through Exit and ExitCoroutine.
 */
using System.Collections;
using Telreto.FxR.GUI;
using UnityEngine;

/// <summary>
/// Android 뒤로가기 button
/// </summary>
public class BackbuttonManager : MonoBehaviour
{
    /// <summary>
    /// Set once the quit sequence starts and never cleared, so repeated OK presses start only one
    /// coroutine.
    /// </summary>
    private bool isExiting;

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
         

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SceneLoadManager.Instance.IsInGameLoaded)
            {
                InputController.Instance.OnPuaseButtonPressed();
            }
            else if (SceneLoadManager.Instance.IsOutGameLoaded)
            {
                if (GUIController.Instance.PopupAmount == 0)
                {
                    // FindObjectOfType returns one active BackButton from the whole scene; if
                    // several exist, nothing here controls which one is picked.
                    var backButton = FindObjectOfType(typeof(BackButton)) as MonoBehaviour;

                    // backbutton 있으면 무조건 해당 기능 수행한다
                    bool backButtonAction = false;
                    if (backButton != null)
                    {
                        var backMessage = backButton.GetComponent<UIButtonMessage>();
                        if (backMessage != null && backMessage.enabled)
                        {
                            // Calls the button's configured handler by name and passes the
                            // button's GameObject as argument; with DontRequireReceiver, a missing
                            // method raises no error.
                            backMessage.target.SendMessage(backMessage.functionName, backMessage.gameObject,
                                SendMessageOptions.DontRequireReceiver);
                            backButtonAction = true;
                        }
                    }

                    if (!backButtonAction)
                    {
                        //alertPopup
                        PopupUtil.ShowAlertPopupOKCancel("Common.ExitPopup",
                            () => { Exit(); });
                    }
                }
                else
                {
                    // With popups open, only the front panel's BackButton is used; if it has none,
                    // the key does nothing and no exit popup appears.
                    var go = GUIController.Instance.FrontPopupPanel;
                    var backButton = go.GetComponentInChildren<BackButton>();
                    if (backButton != null)
                    {
                        var backMessage = backButton.GetComponent<UIButtonMessage>();
                        if (backMessage != null && backMessage.enabled)
                        {
                            backMessage.target.SendMessage(backMessage.functionName, backMessage.gameObject,
                                SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }

        }
    }

    private void Exit()
    {
        if (isExiting)
            return;

        // The scene can change between showing the popup and pressing OK, so the out-game check is
        // made again here.
        if (!SceneLoadManager.Instance.IsOutGameLoaded)
            return;

        isExiting = true;
        StartCoroutine(ExitCoroutine());
        
    }

    IEnumerator ExitCoroutine()
    {
        // A culling mask of zero makes the main camera render no layers during the one-second wait
        // before quitting.
        Camera.mainCamera.cullingMask = 0;
        yield return new WaitForSeconds(1.0f);

        Application.Quit();
    }

}
