/*
 * Switches between the intro, in-game and out-game scenes named in the inspector, and opens an
 * out-game panel chosen by how the player arrived. Each load runs in a coroutine that unloads
 * unused assets, loads the scene either synchronously or asynchronously, then may set isWorkedOnce
 * and reset Time.timeScale to 1. Leaving the in-game scene loads the out-game scene asynchronously
 * and then reports the score. When the report completes, the score object is destroyed and the
 * award, stat or no-result panel is opened. Each panel request waits one frame and then looks up
 * GUIController.Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using Telreto.FxR;
using Telreto.FxR.GUI;

public class SceneLoadManager : MonoBehaviour
{
    static protected string lookupName = "SceneLoadManager";

    private static bool didFindBefore = false;

    private static SceneLoadManager instance;

    public static SceneLoadManager Instance
    {
        get
        {
            if (instance == null && didFindBefore == false)
            {
                GameObject found = GameObject.Find(lookupName);
                // didFindBefore becomes true even when the lookup fails. After the first call,
                // Instance never searches again and keeps returning what it found, including null.
                instance = found != null ? found.GetComponent<SceneLoadManager>() : null;
                if (instance == null)
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }
                didFindBefore = true;
                return instance;
            }
            else
            {
                return instance;
            }
        }
    }

    void Awake()
    {
        // Instance searches by this name, so the rename lets it find this object.
        gameObject.name = lookupName;
    }

    [SerializeField]
    private string introName;

    [SerializeField]
    private string inGameName;

    [SerializeField]
    private string outGameName;

    /// <summary>
    /// Panel names passed to GUIController.OpenEntityPage, one for each way of reaching the
    /// out-game scene.
    /// </summary>
    [SerializeField]
    private string outGamePanelToLoadFromIntro;

    [SerializeField]
    private string outGamePanelToLoadFromInGameWithStat;

    [SerializeField]
    private string outGamePanelToLoadFromInGameNoResult;

    [SerializeField]
    private string outGamePanelToLoadFromInGameWithAward;

    public bool IsInGameLoaded
    {
        get
        {
            if (Application.loadedLevelName == inGameName)
            {
                return true;
            }
            return false;
        }
    }

    public bool IsOutGameLoaded
    {
        get
        {
            if (Application.loadedLevelName == outGameName)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Set by a completed load and never cleared on this object.
    /// </summary>
    private bool isWorkedOnce;

    public bool IsWorkedOnceBefore
    {
        get
        {
            return isWorkedOnce;
        }
    }

    /// <summary>
    /// True only when LoadInGame reloaded the in-game scene while already in it.
    /// </summary>
    private bool fromInGame = false;

    public bool FromInGame
    {
        get
        {
            return fromInGame;
        }
    }

    public void LoadOutGame()
    {
        if (IsOutGameLoaded == true)
        {
            return;
        }

        if (IsInGameLoaded == true)
        {
            // If the out-game scene was never loaded first, leaving a game quits the application
            // instead of loading it.
            if (ModelManager.Instance.SettingStorage.IsOutSceneLoadedFirst == false)
            {
                Application.Quit();
            }
            else
            {
                // Re-enables the first UI root's Camera child before leaving. If that child is
                // missing, FindChild returns null and this line throws.
                if (UIRoot.list.Count != 0)
                {
                    UIRoot.list[0].transform.FindChild("Camera").gameObject.SetActive(true);
                }

                // Asynchronous load; ReportScore runs only once the out-game scene is done
                // loading.
                LoadScene(outGameName, true, () =>
                {
                    ReportScore();
                });
            }
        }
        else
        {
			Debug.Log("outGameName : "+outGameName);
            // From any other scene, such as the intro, the load is synchronous and the intro panel
            // is requested right after.
            LoadScene(outGameName);
            OpenGUIController(outGamePanelToLoadFromIntro);
        }
    }

    public void OutGamePanelToLoadFromIntro()
    {
        OpenGUIController(outGamePanelToLoadFromIntro);
    }

    public void LoadIntroScene()
    {
        LoadScene(introName);
    }

    /// <summary>
    /// Guests skip the score report: they get the intro panel and their trial gameplay is removed.
    /// Other users report, and the flow continues in OnReportScoreComplete. If the user storage or
    /// ReportController is missing, nothing happens.
    /// </summary>
    private void ReportScore()
    {
        if (ModelManager.Instance.UserDataStorage != null && ReportController.Instance != null)
        {
            if (ModelManager.Instance.UserDataStorage.isGuest == true)
            {
                OpenGUIController(outGamePanelToLoadFromIntro);
                ModelManager.Instance.GamePlayStorage.RemoveTrialGameplay();
            }
            else
            {
                ReportController.Instance.ReportScore(OnReportScoreComplete);
            }
        }
    }

    /// <summary>
    /// Same checks and branches as ReportScore, run one frame later.
    /// </summary>
    private IEnumerator ReportScoreCoroutine()
    {
        yield return 1;

        if (ModelManager.Instance.UserDataStorage != null && ReportController.Instance != null)
        {
            if (ModelManager.Instance.UserDataStorage.isGuest == true)
            {
                OpenGUIController(outGamePanelToLoadFromIntro);
                ModelManager.Instance.GamePlayStorage.RemoveTrialGameplay();
            }
            else
            {
                ReportController.Instance.ReportScore(OnReportScoreComplete);
            }
        }
    }

    private void OnReportScoreComplete()
    {
        // The score object is destroyed and cleared first. The panel choice then checks for an
        // award, then a game result, and otherwise opens the no-result panel.
        DestroyImmediate(ModelManager.Instance.GamePlayStorage.ScoreModel.gameObject);
        ModelManager.Instance.GamePlayStorage.ScoreModel = null;

        if (ModelManager.Instance.GamePlayStorage != null)
        {
            if (ModelManager.Instance.GamePlayStorage.TutorialAward != null)
            {
                OpenGUIController(outGamePanelToLoadFromInGameWithAward);
            }
            else if (ModelManager.Instance.GamePlayStorage.CurrentGameResult != null)
            {
                OpenGUIController(outGamePanelToLoadFromInGameWithStat);
            }
            else
            {
                OpenGUIController(outGamePanelToLoadFromInGameNoResult);
            }
        }
    }

    public void OpenGUIController(string targetPanelName)
    {
        StartCoroutine(OpenGUIControllerCoroutine(targetPanelName));
    }

    private IEnumerator OpenGUIControllerCoroutine(string targetPanelName)
    {
        // Waits one frame before looking up GUIController.Instance. If none exists, the panel
        // request is dropped.
        yield return 1;

        if (GUIController.Instance != null)
        {
            PopupEntityMetaData metadata = new PopupEntityMetaData();
            // Every panel opened through this path carries the GAME_OVER sound type.
            metadata.SoundType = SoundType.GAME_OVER.ToString();
            GUIController.Instance.OpenEntityPage(targetPanelName, metadata);
        }
    }

    public void LoadInGame()
    {
        // The loading overlay is shown before the scene load starts.
        PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");

        // Reloading in-game from in-game is synchronous and sets fromInGame; from any other scene
        // the load is asynchronous.
        if (IsInGameLoaded == true)
        {
            fromInGame = true;
            LoadScene(inGameName, false, null);
        }
        else
        {
            fromInGame = false;
            LoadScene(inGameName, true, null);
        }

        PerformanceManager.Instance.CheckPriority();
    }

    public void LoadScene(string sceneName, bool isAsync, Action loadedAction)
    {
        StartCoroutine(LoadSceneCoroutine(sceneName, isAsync, loadedAction));
    }

    public void LoadScene(string sceneName)
    {
        LoadScene(sceneName, false, null);
    }

    private IEnumerator LoadSceneCoroutine(string sceneName, bool isAsync, Action loadedAction)
    {
        // Unused assets are unloaded once before the load and again after it.
        ResourceManager.Instance.UnloadResources();

        if (isAsync == true)
        {
            AsyncOperation async = Application.LoadLevelAsync(sceneName);
            yield return async;

            // In the async branch, the second unload, isWorkedOnce and the time-scale reset all
            // happen only when a loadedAction is given. LoadInGame passes null, so its async load
            // does none of them.
            if (async.isDone == true)
            {
                if (loadedAction != null)
                {
                    ResourceManager.Instance.UnloadResources();

                    isWorkedOnce = true;

                    Time.timeScale = 1f;

                    loadedAction();
                }
            }
        }
        else
        {
            // The synchronous branch never invokes loadedAction, even if one was passed.
            Application.LoadLevel(sceneName);
            ResourceManager.Instance.UnloadResources();

            isWorkedOnce = true;

            // Resets the time scale, so the new scene runs at normal speed even if the previous
            // one was paused or slowed.
            Time.timeScale = 1f;
        }
    }
}
