/*
 * Shows tutorial speech-bubble tooltips in timed chains and tracks which tutorial sections the
 * player has finished. StartTooltips hands each list of TutorialInfo to PlaySequence, which
 * creates a popup, records it in popupMatch, and uses coroutines to close it after its duration
 * and show the next entry; ResumeTooltips and ExitTutorial continue the first list, kept in
 * savedChain, from the index held in mainRoutine. While a chain runs, BlockButton can point UI
 * button messages at a blocking handler, and EndScene stops every coroutine, closes all tooltips
 * and restores the saved button names. setPhaseType, NewNextPhase and NewSkipPhase keep the active
 * section in currenPhaseType and its step in currentPhase, and mark the matching flag in the user
 * record as soon as a section starts. Tutorial rewards are shown by ChoosePopup and destroyed when
 * their popup is confirmed.
 */
using UnityEngine;
using Telreto;
using Telreto.FxR;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;

/// <summary>
/// 튜토리얼 말풍선 매니저
/// </summary>
public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Lazy lookup of the scene object named by lookupName. The search runs only once: after the
    /// first try, a missing manager stays null and later calls do not search again. GameObject.Find
    /// returns null when nothing matches, and that case is logged below.
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            // The second flag matters because Unity objects compare equal to null once destroyed:
            // if the manager is destroyed after being found, instance reads as null but
            // didFindBefore stays true, so the getter returns that null without searching again.
            if (instance == null && !didFindBefore)
            {
                var found = GameObject.Find(lookupName);
                instance = found != null ? found.GetComponent<TutorialManager>() : null;

                if (instance == null)
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }

                didFindBefore = true;

                return instance;
            }

            return instance;
        }
    }
    /// <summary>
    /// Static, like instance, so it outlives any one manager object; it is only ever set to true in
    /// this class and never cleared.
    /// </summary>
    private static bool didFindBefore;

    [System.NonSerialized]
    public PhaseType currenPhaseType = PhaseType.NONE;
    [SerializeField]
    public bool tutorialDebugMode = false;

    [SerializeField] 
    public bool IN_GAME_NORMAL = false;

    [SerializeField]
    public bool RESULT = false;
    
    [SerializeField] 
    public bool SHOP = false;

    [SerializeField] 
    public bool INVEN = false;

    [SerializeField] 
    public bool GUIDEBOOK = false;

    [SerializeField] 
    public bool NORMAL_READY = false;

    [SerializeField] 
    public bool HELLMODE_READY = false;

    [SerializeField] 
    public bool IN_GAME_HELL = false;

    [SerializeField] 
    public bool MAIN_1 = false;

    [SerializeField] 
    public bool MAIN_2 = false;

    [SerializeField] 
    public bool MAIN_Gotcha = false;
    
    [SerializeField] 
    public bool MAIN_Buildup = false;

    [SerializeField] 
    public bool MAIN_Quest = false;

    [SerializeField] 
    public bool REINFORCE = false;

    /// <summary>
    /// Original functionName of each UI button captured by BlockButton, keyed by the button
    /// component, so ReturnButtons can put each name back.
    /// </summary>
    private Dictionary<UIButtonMessage, string> messageFromComponent = new Dictionary<UIButtonMessage, string>();
    /// <summary>
    /// Popup created for each TutorialInfo, keyed by the TutorialInfo reference. Entries are added
    /// in PlaySequence and never removed in this class, so an entry that has been shown once keeps
    /// its first popup reference, which may already be closed.
    /// </summary>
    private Dictionary<TutorialInfo, GameObject> popupMatch = new Dictionary<TutorialInfo, GameObject>();

    [SerializeField]
    private TutorialPhase phase = TutorialPhase.NONE;
    private TutorialPhase StartPhase = TutorialPhase.NONE;
    public TutorialPhase tutorialCall_phase = TutorialPhase.NONE;  

    /// <summary>
    /// Reading this property writes NONE into the serialized phase field and returns it, so every
    /// caller gets NONE and any value set in the inspector is replaced on the first read.
    /// ResetPhase has the same effect without returning anything.
    /// </summary>
    public TutorialPhase Phase
    {
        get
        {
            phase = TutorialPhase.NONE;
            return phase;
        }
    }
    [System.NonSerialized]
    public int currentPhase = 0;
    [System.NonSerialized]
    public TutorialNewPhase PhaseState = TutorialNewPhase.NONE;

    /// <summary>
    /// Set by StartTooltips when buttons are blocked; while it is true, ResumeTooltipsAt never
    /// takes the early-finish path past the last tooltip.
    /// </summary>
    private bool ButtonCheck = false;
    /// <summary>
    /// Set once skipSequence has already closed the final tooltip and sent its message, so a
    /// pending CloseCurrentAfterCoroutine does not repeat that work. StartTooltips clears it.
    /// </summary>
    private bool TimeSkippableCheck = false;

    public bool tutorialBlock = false;

    /// <summary>
    /// Only the first chain given to StartTooltips is kept; resume and exit use it together with
    /// mainRoutine as the position.
    /// </summary>
    private List<TutorialInfo> savedChain = new List<TutorialInfo>();

    [SerializeField] 
    private bool isShowTutorial = false;
    public bool IsShowTutorial
    {
        get{return isShowTutorial;}
    }

    #region UI Root things
    protected static string lookupName = "TutorialManager";
    private static string rootName = "UI Root (2D)";
    /// <summary>
    /// UI root searched by BlockButton for buttons; BlockButton runs GetRoot again while it is
    /// null.
    /// </summary>
    private UIRoot root;

    private static TutorialManager instance;

    /// <summary>
    /// Index of the last tooltip started by PlaySequence in any chain, side chains included, so
    /// when several chains run it holds whichever started most recently, not necessarily an index
    /// into savedChain.
    /// </summary>
    private int mainRoutine;
    public int MainRoutine { get { return mainRoutine; } }

    [SerializeField]
    private string popupPath;
    #endregion
    #region Lyfecycle methods

    /// <summary>
    /// Each value except NONE has its own completion flag in the user record, read by
    /// checkPhaseType; SHOP uses the Gotcha flag.
    /// </summary>
    public enum PhaseType
    {
        NONE,
        IN_GAME_NORMAL, 
        RESULT, 
        SHOP,
        INVEN,
        GUIDEBOOK,
        NORMAL_READY,
        HELLMODE_READY,
        IN_GAME_HELL,
        MAIN_1,
        MAIN_2,
        MAIN_Gotcha,
        MAIN_Buildup,
        MAIN_Quest,
        REINFORCE
    }
    /// <summary>
    /// Each per-section step enum counts from 0, so the integer value of PHASE_END equals the
    /// number of steps; NewNextPhase ends the section when currentPhase reaches it. For example
    /// ResultPhase.PHASE_END is 3, so RESULT ends on the third NewNextPhase call.
    /// </summary>
    public enum IngameNormalPhase
    {
        PHASE_1,
        PHASE_END
    }
    public enum ResultPhase
    {
        PHASE_1, 
        PHASE_2,
        PHASE_3,
        PHASE_END
    }
    public enum ShopPhase
    {
        PHASE_1,
        PHASE_2,
        PHASE_3,
        PHASE_END
    }
    public enum InvenPhase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum GuideBookPhase
    {
        PHASE_1, 
        PHASE_2,
        PHASE_END
    }
    public enum TutorialNewPhase
    {
        NONE = -1,
        READY,
        ACTIVE
    }
    public enum NormalReadyPhase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum HellReadyPhase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum IngameHellPhase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum Main1Phase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum Main2Phase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum Main_Gotcha_Phase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum Main_Buildup_Phase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum Main_Quest_Phase
    {
        PHASE_1, 
        PHASE_END
    }
    public enum ReinforcePhase
    {
        PHASE_1,
        PHASE_2,
        PHASE_END
    }
    /// <summary>
    /// NONE is -1, so IN_GAME is 0 and later values follow declaration order, not their names:
    /// PARTY_4 is declared first and is 7, while PARTY_3 is 8.
    /// </summary>
    public enum TutorialPhase
    {
        NONE = -1,

        IN_GAME, RESULT, GOTCHA_1, GOTCHA_2, GOTCHA_3,
        PARTY_1, PARTY_2, PARTY_4, PARTY_3, GUIDEBOOK, GUIDEBOOK1, GUIDEBOOK2, READY, HELLMODE_READY, HELLMODE, NOTUTORIAL
    }
    /// <summary>
    /// Renames the object to lookupName so the GameObject.Find in Instance matches it, then caches
    /// the UI root.
    /// </summary>
    private void Awake()
    {
        name = lookupName;
        GetRoot();
    }

    /// <summary>
    /// Leaves root unchanged when no object named rootName exists; BlockButton calls this again
    /// while root is still null.
    /// </summary>
    private void GetRoot()
    {
        var rootGameObject = GameObject.Find(rootName);

        if (rootGameObject != null)
        {
            root = rootGameObject.GetComponent<UIRoot>();
        }
        #endregion
    }
    #region Tutorial method
    public void ResetPhase()
    {
        phase = TutorialManager.TutorialPhase.NONE;
    }

    /// <summary>
    /// 튜토리얼 메시지 Sequence를 시작
    /// </summary>
    /// <remarks>
    /// 이 메서드는 둘이상의 Sequence를 생성할 수 있다.<br/>
    /// 여러개를 생성하고 싶으면 생성하고 싶은만큼 추가로 구성하면 된다.<br/>
    /// ex) StartTooltips(List<TutorialInfo>,List<TutorialInfo>, ...)
    /// </remarks>
    public void StartTooltips(List<TutorialInfo>[] chains, string[] blockButtons = null)
    {
        // chains must contain at least one list, since index 0 is read before the loop. Only that
        // first list is saved, so only it can be continued by ResumeTooltips or ExitTutorial; the
        // other lists play without being resumable.
        savedChain = chains[0];

        // Each non-empty chain starts at index 0 in the same frame and then advances on its own
        // coroutines, so several tooltips can be open at once.
        for (int i = 0; i < chains.Length;++i)
        {
            if (chains[i].Count > 0)
            {
                PlaySequence(chains[i]);
            }
        }

        if (blockButtons != null)
        {
            ButtonCheck = true;
            // Blocking is deferred to BlockButtonsCoroutine; a StopAllCoroutines before that
            // coroutine runs, for example from EndScene, cancels it, so the buttons keep their
            // messages while ButtonCheck stays true.
            StartCoroutine(BlockButtonsCoroutine(blockButtons));
        }
        else
        {
            ButtonCheck = false;
        }
        // Cleared so the final tooltip of this run closes on its own timer; a true value left over
        // from an earlier skip would keep CloseCurrentAfterCoroutine from closing it.
        TimeSkippableCheck = false;
    }

    /// <summary>
    /// 중단된 시퀀스를 재개하는 경우에 사용한다.<br/>
    /// </summary>
    public void ResumeTooltips()
    {
        // Continues with the entry after the last one started. Example: savedChain has 4 entries
        // and a stop entry paused it at index 1, so mainRoutine is 1 and playback resumes at index
        // 2.
        ResumeTooltipsAt(mainRoutine + 1, savedChain, true);
    }
    /// <summary>
    /// Same as ResumeTooltips but with an explicit index into savedChain, always stopping running
    /// coroutines first.
    /// </summary>
    private void ResumeTooltipsAt(int i)
    {
        ResumeTooltipsAt(i, savedChain, true);
    }
    private void ResumeTooltipsAt(int i, List<TutorialInfo> tooltips, bool stopCoroutine)
    {        
        // True once i is at or past the end of the list. The chain is finished early only when i
        // is exactly its length, the last entry is TimeSkippable and no buttons are blocked.
        // Example: 3 entries and mainRoutine 2 give i = 3, so the last popup is closed and its
        // message sent now rather than after its duration. A larger i does nothing.
        if (i+1 > tooltips.Count)
        {
            if(!ButtonCheck && i > 0 && i == tooltips.Count && tooltips[i-1].TimeSkippable)
            {
                // Stops the last entry's close timer so it cannot fire after skipSequence has
                // closed the popup and sent the message; coroutines of any other chain stop too.
                StopAllCoroutines();
                TimeSkippableCheck = true;
                skipSequence(tooltips, i, null);
            }
            return;
        }

        // Because popupMatch is never emptied, any entry that has already been shown makes this
        // return, so a chain is not replayed from an index it has already reached.
        if (i < tooltips.Count && popupMatch.ContainsKey(tooltips[i]))
        {
            return;
        }

        // Stopping first keeps the old timers from closing popups or advancing the chain while it
        // restarts at i.
        if (stopCoroutine)
        {
            StopAllCoroutines();
        }

        // Closes the popup of every entry in the list that was ever shown, including ones that
        // have already closed, before the chain restarts.
        foreach (var info in tooltips)
        {
            if (popupMatch.ContainsKey(info))
            {
                GUIController.Instance.CloseEntityTooltip(popupMatch[info]);
            }
        }            

        PlaySequence(tooltips, i, null);
    }

    /// <summary>
    /// Text is taken from the localized ArrayList under textKey at the entry's index. A missing
    /// list or an index past its end gives an empty string, and an element that is not a string
    /// gives null. Example: a list of 3 strings with index 3 shows empty text.
    /// </summary>
    private GameObject MakeTooltipForSequence(List<TutorialInfo> chain, int current)
    {
        string content = string.Empty;        
        ArrayList list = Telreto.FxR.TextManager.Instance.GetValue<ArrayList>(chain[current].textKey);

        if (list != null && list.Count > chain[current].index)
        {
            content = Telreto.FxR.TextManager.Instance.GetValue<ArrayList>(chain[current].textKey)[chain[current].index] as string;
        }
        return MakeTutorialTooltip(current, chain[current], content);
    }

    /// <summary>
    /// 튜토리얼 메세지들을 불러오기 위해 Controller를 통해 메세지 팝업을 생성
    /// </summary>
    private GameObject MakeTutorialTooltip(int current,TutorialInfo info, string text)
    {
        // Passes the entry's position in its chain along with the entry and its text; the returned
        // object is what popupMatch stores and what the timers later close.
        return PopupUtil.ShowTooltip(current, info, text);
    }

    /// <summary>
    /// Pending advances, close timers and a pending button block all stop, every tooltip closes,
    /// and buttons get their saved names back. The saved name map is not cleared, so a later
    /// ReturnButtons call writes the same names again.
    /// </summary>
    public void EndScene()
    {
        StopAllCoroutines();

        if (GUIController.Instance != null)
        {
            GUIController.Instance.CloseEntityAllTooltips();
        }
        ReturnButtons();
    }
    /// <summary>
    /// Starts a chain at index 0 with no side chains.
    /// </summary>
    private void PlaySequence(List<TutorialInfo> chain)
    {
        PlaySequence(chain, null);
    }
    private void PlaySequence(List<TutorialInfo> chain, Dictionary<int, ForkTooltips> forks)
    {
        PlaySequence(chain, 0, forks);
    }
    /// <summary>
    /// A side chain that plays alongside a main chain: PlaySequence starts its tooltips when the
    /// main chain reaches the index it is stored under, and nextFork gives the side chain side
    /// chains of its own.
    /// </summary>
    private class ForkTooltips
    {
        public List<TutorialInfo> tooltips;
        public ArrayList contents;
        public Dictionary<int, ForkTooltips> nextFork;

        public ForkTooltips(List<TutorialInfo> info, ArrayList list)
        {
            tooltips = info;
            contents = list;
            nextFork = null;
        }
        public ForkTooltips(List<TutorialInfo> info, ArrayList list, Dictionary<int, ForkTooltips> next)
        {
            tooltips = info;
            contents = list;
            nextFork = next;
        }
    }

    /// <summary>
    /// 던전에서 출력되는 튜토리얼 메세지즈들을 관리하기 위한 메서드
    /// <remarks>
    /// void <b>PlaySequence</b> (List&lt;<see cref="TutorialInfo"/>&gt; chain)<br/>
    /// List&lt;<see cref="TutorialInfo"/>&gt;를 튜플로 던지면 된다.<br/>
    /// index를 따로 던지지 않으면 0으로 던져진다.<br/>
    /// </remarks>
    /// </summary>
    private void PlaySequence(List<TutorialInfo> chain, int current, Dictionary<int, ForkTooltips> forks)
    {
        if(chain == null)
        {
            return;
        }
        // An index at or past the end shows nothing and leaves mainRoutine unchanged.
        if (chain.Count > current)
        {
            GameObject popup = MakeTooltipForSequence(chain, current);
            // Only the first popup made for a given TutorialInfo is recorded; if the same entry is
            // shown again, the new popup is not stored, and the timers below close the old
            // recorded one instead.
            if (popupMatch.ContainsKey(chain[current]))
            { }
            else
            {
                popupMatch.Add(chain[current], popup);
            }
            // A side chain registered at this index starts from its own index 0 now and then
            // advances on its own timers.
            if(forks != null && forks.ContainsKey(current))
            {
                PlaySequence(forks[current].tooltips, forks[current].nextFork);
            }
            // For an entry that is not the last, a stop entry stays on screen with no timer until
            // a resume continues the chain; any other entry is followed by the next one after its
            // duration.
            if (current + 1 != chain.Count)
            {
                if (chain[current].stop)
                {

                }
                else
                {
                    StartCoroutine(PlayNextSequenceAfterCurrentCoroutine(chain, current, forks));
                }
            }
            else
            {
                // For the last entry, a negative duration leaves it open with no close timer, so
                // only EndScene or a time skip closes it; zero or more closes it after the wait
                // and then sends its message.
                if (chain[current].duration >= 0)
                {
                    StartCoroutine(CloseCurrentAfterCoroutine(chain[current]));
                }
            }
            // Example: a chain of three entries with durations 2, 2 and 3 seconds shows index 0 at
            // once, index 1 about 2 s later and index 2 about 4 s later, then closes about 7 s
            // after the start; mainRoutine reads 0, 1, then 2.
            mainRoutine = current;
        }
    }


    /// <summary>
    /// Finishes a chain early only when current equals its length; any other index is ignored. It
    /// does the closing work of CloseCurrentAfterCoroutine without the wait: it closes the last
    /// entry's popup, or every tooltip if that entry has none recorded, then calls functionName on
    /// messageTarget. current must be at least 1, because entry current - 1 is read.
    /// </summary>
    private void skipSequence(List<TutorialInfo> chain, int current, Dictionary<int, ForkTooltips> forks)
    {
        if (chain == null)
        {
            return;
        }
        if (chain.Count == current)
        {
            if (popupMatch.ContainsKey(chain[current - 1]))
            {
                GUIController.Instance.CloseEntityTooltip(popupMatch[chain[current - 1]]);
            }
            else
            {
                GUIController.Instance.CloseEntityAllTooltips();
            }
            if(chain[current-1].messageTarget != null)
            {
                if(!chain[current-1].functionName.Equals(string.Empty))
                {
                    // DontRequireReceiver lets a target without such a method pass without an
                    // error being logged.
                    chain[current-1].messageTarget.SendMessage(chain[current - 1].functionName, SendMessageOptions.DontRequireReceiver);    
                }
            }
        }
    }
    #endregion
    #region IEnumerator
    private IEnumerator PlayNextSequenceAfterCurrentCoroutine(List<TutorialInfo> chain, int current, Dictionary<int, ForkTooltips> forks)
    {
        // WaitForSeconds runs on scaled time, so setting Time.timeScale to 0 also holds the
        // tutorial on this entry.
        yield return new WaitForSeconds(chain[current].duration);
        if (popupMatch.ContainsKey(chain[current]))
        {
            // The stored popup can be null or a destroyed object, which Unity's equality treats as
            // null; such a popup is not passed to CloseEntityTooltip.
            if(popupMatch[chain[current]] != null)
            {
                GUIController.Instance.CloseEntityTooltip(popupMatch[chain[current]]);
            }
        }
        // Moves on even when the popup was missing; PlaySequence shows nothing once current passes
        // the end.
        current++;
        PlaySequence(chain, current, forks);
    }
    private IEnumerator CloseCurrentAfterCoroutine(TutorialInfo target)
    {
        yield return new WaitForSeconds(target.duration);
        // Skipped when skipSequence has already closed this popup and sent the message, so the
        // target does not receive the call twice.
        if (!TimeSkippableCheck)
        {
            if (popupMatch.ContainsKey(target))
            {
                GUIController.Instance.CloseEntityTooltip(popupMatch[target]);
            }
            else
            {
                // With no recorded popup for this entry, all tooltips are closed, including those
                // of other chains.
                GUIController.Instance.CloseEntityAllTooltips();
            }
            if (target.messageTarget != null)
            {
                if (!target.functionName.Equals(string.Empty))
                {
                    target.messageTarget.SendMessage(target.functionName, SendMessageOptions.DontRequireReceiver);    
                }
            }
        }
    }

    private IEnumerator BlockButtonsCoroutine(string[] functionName)
    {
        // Yielding a plain value makes Unity resume on the next frame rather than after a second,
        // so buttons are blocked one frame after StartTooltips; "TutorialBlock" is the handler
        // name the blocked buttons are pointed at.
        yield return 1f;
        BlockButton(functionName, "TutorialBlock");
    }
    #endregion
    #region Method
    /// <summary>
    /// UI 버튼 클릭을 block한다.
    /// </summary>
    /// <param name="functionName">허용할 버튼의 function name.</param>
    /// <param name="blockFunctionInControllerBase">버튼msg로 클릭시 발동할 ControllerBase의 함수.</param>
    private void BlockButton(string[] functionName, string blockFunctionInControllerBase)
    {
        if (root == null)
        {
            GetRoot();
        }

        // GetComponentsInChildren without its includeInactive argument skips inactive objects, so
        // buttons that are inactive at this moment keep their message and are not in the saved
        // map.
        UIButtonMessage[] buttons = root.GetComponentsInChildren<UIButtonMessage>();

        // The saved mapping is rebuilt each time. Any earlier block is undone first, so the saved
        // names are the ones the buttons had before blocking.
        ReturnButtons();
        messageFromComponent.Clear();

        foreach (var button in buttons)
        {
            messageFromComponent.Add(button, button.functionName);

            // A button keeps its message if its name is in the allowed list or is one of the three
            // names that are always left working; every other button now sends the blocking
            // handler name instead. Example: with allowed names {"OnStart"}, a button whose
            // message is "OnBack" now sends "TutorialBlock".
            if (!StringUtil.Contains(functionName, button.functionName)
                && button.functionName != "OnScreenPressed"
                && button.functionName != "OnItemSelected"
                && button.functionName != "OnRewardOkayPressed")
            {
                button.functionName = blockFunctionInControllerBase;
            }
        }
    }

    /// <summary>
    /// Writes each saved name back; destroyed buttons compare equal to null in Unity and are
    /// skipped. The map itself is kept, which is why BlockButton clears it after restoring.
    /// </summary>
    private void ReturnButtons()
    {
        foreach (var button in messageFromComponent.Keys)
        {
            if (button != null)
            {
                button.functionName = messageFromComponent[button];
            }
        }
    }

    public void PhaseTestMode()
    {
    }

    /// <summary>
    /// Returns true when the section's flag in the user record is still 0, meaning it has not been
    /// started; SHOP reads the Gotcha flag, and NONE falls through to false. Nothing is written.
    /// </summary>
    public bool checkPhaseType(PhaseType _type)
    {

        PhaseTestMode();
        switch (_type)
        {
            case PhaseType.IN_GAME_NORMAL:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameNormal == 0)
                {
                    return true;
                }
                break;
            case PhaseType.IN_GAME_HELL:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameHell == 0)
                {
                    return true;
                }
                break;
            case PhaseType.RESULT:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Result == 0)
                {
                    return true;
                }
                break;
            case PhaseType.SHOP:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha == 0)
                {
                    return true;
                }
                break;
            case PhaseType.INVEN:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Inventory == 0)
                {
                    return true;
                }
                break;
            case PhaseType.GUIDEBOOK:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_GuideBook == 0)
                {
                    return true;
                }
                break;
            case PhaseType.NORMAL_READY:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_NormalReady == 0)
                {
                    return true;
                }
                break;
            case PhaseType.HELLMODE_READY:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_HellReady == 0)
                {
                    return true;
                }
                break;
            case PhaseType.MAIN_1:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main1 == 0)
                {
                    return true;
                }
                break;
            case PhaseType.MAIN_2:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main2 == 0)
                {
                    return true;
                }
                break;
            case PhaseType.MAIN_Gotcha:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Gotcha == 0)
                {
                    return true;
                }
                break;
            case PhaseType.MAIN_Buildup:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Buildup == 0)
                {
                    return true;
                }
                break;
            case PhaseType.MAIN_Quest:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Quest == 0)
                {
                    return true;
                }
                break;
            case PhaseType.REINFORCE:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Reinforce == 0)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Sets the section's flag from 0 to 1 and returns true only on that change; a flag that is
    /// already non-zero, or NONE, returns false and writes nothing. currenPhaseType is not touched.
    /// </summary>
    public bool setClearPhaseType(PhaseType _type)
    {
        switch (_type)
        {
            case PhaseType.IN_GAME_NORMAL:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameNormal == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameNormal = 1;
                    return true;
                }
                break;
            case PhaseType.IN_GAME_HELL:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameHell == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameHell = 1;
                    return true;
                }
                break;
            case PhaseType.RESULT:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Result == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Result = 1;
                    return true;
                }
                break;
            case PhaseType.SHOP:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha = 1;
                    return true;
                }
                break;
            case PhaseType.INVEN:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Inventory == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Inventory = 1;
                    return true;
                }
                break;
            case PhaseType.GUIDEBOOK:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_GuideBook == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_GuideBook = 1;
                    return true;
                }
                break;
            case PhaseType.NORMAL_READY:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_NormalReady == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_NormalReady = 1;
                    return true;
                }
                break;
            case PhaseType.HELLMODE_READY:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_HellReady == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_HellReady = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_1:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main1 == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main1 = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_2:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main2 == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main2 = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_Gotcha:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Gotcha == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Gotcha = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_Buildup:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Buildup == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Buildup = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_Quest:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Quest == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Quest = 1;
                    return true;
                }
                break;
            case PhaseType.REINFORCE:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Reinforce == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Reinforce = 1;
                    return true;
                }
                break;
        }



        return false;
    }
    /// <summary>
    /// Starts a section only when none is active. The section's flag is set to 1 as soon as it
    /// starts, so quitting or skipping afterwards still leaves it marked done. If the flag was
    /// already set, or _type is NONE, currenPhaseType goes back to NONE and false is returned, with
    /// currentPhase still reset to 0. Example: REINFORCE with Tutorial_Reinforce at 0 returns true
    /// and stays active; a second call while it is active returns false at the first check.
    /// </summary>
    public bool setPhaseType(PhaseType _type)
    {

        if (currenPhaseType != PhaseType.NONE)
        {
            return false;
        }
        PhaseTestMode();
        currentPhase = 0;
        currenPhaseType = _type;
        switch (_type)
        {
            case PhaseType.IN_GAME_NORMAL:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameNormal == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameNormal = 1;
                    return true;
                }
                break;
            case PhaseType.IN_GAME_HELL:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameHell == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_IngameHell = 1;
                    return true;
                }
                break;
            case PhaseType.RESULT:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Result == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Result = 1;
                    return true;
                }
                break;
            case PhaseType.SHOP:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Gotcha = 1;
                    return true;
                }
                break;
            case PhaseType.INVEN:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Inventory == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Inventory = 1;
                    return true;
                }
                break;
            case PhaseType.GUIDEBOOK:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_GuideBook == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_GuideBook = 1;
                    return true;
                }
                break;
            case PhaseType.NORMAL_READY:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_NormalReady == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_NormalReady = 1;
                    return true;
                }
                break;
            case PhaseType.HELLMODE_READY:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_HellReady == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_HellReady = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_1:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main1 == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main1 = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_2:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main2 == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main2 = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_Gotcha:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Gotcha == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Gotcha = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_Buildup:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Buildup == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Buildup = 1;
                    return true;
                }
                break;
            case PhaseType.MAIN_Quest:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Quest == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Main_Quest = 1;
                    return true;
                }
                break;
            case PhaseType.REINFORCE:
                if (ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Reinforce == 0)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.Tutorial_Reinforce = 1;
                    return true;
                }
                break;
        }


        currenPhaseType = PhaseType.NONE;
        return false;
    }
    /// <summary>
    /// Advances one step in the active section and ends it once currentPhase reaches that section's
    /// PHASE_END. Example: SHOP has three steps, so the third call moves currentPhase from 2 to 3
    /// and clears currenPhaseType. REINFORCE has no case here, so it stays active until PhaseEnd or
    /// NewSkipPhase. With no active section the call does nothing.
    /// </summary>
    public void NewNextPhase()
    {
        if (currenPhaseType != PhaseType.NONE)
        {
            currentPhase += 1;
            switch (currenPhaseType)
            {
                case PhaseType.IN_GAME_NORMAL:
                    if (currentPhase == (int)IngameNormalPhase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.IN_GAME_HELL:
                    if (currentPhase == (int)IngameHellPhase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.RESULT:
                    if (currentPhase == (int)ResultPhase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.SHOP:
                    if (currentPhase == (int)ShopPhase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.INVEN:
                    if (currentPhase == (int)InvenPhase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.GUIDEBOOK:
                    if (currentPhase == (int)GuideBookPhase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.NORMAL_READY:
                    if (currentPhase == (int)NormalReadyPhase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.HELLMODE_READY:
                    if (currentPhase == (int)HellReadyPhase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.MAIN_1:
                    if (currentPhase == (int)Main1Phase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.MAIN_2:
                    if (currentPhase == (int)Main2Phase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.MAIN_Gotcha:
                    if (currentPhase == (int)Main_Gotcha_Phase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.MAIN_Buildup:
                    if (currentPhase == (int)Main_Buildup_Phase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
                case PhaseType.MAIN_Quest:
                    if (currentPhase == (int)Main_Quest_Phase.PHASE_END)
                    {
                        currenPhaseType = PhaseType.NONE;
                    }
                    break;
            }
        }


    }
    /// <summary>
    /// Ends the active section at once, whatever its step, and through EndScene closes tooltips and
    /// restores buttons; the section's record flag is left as it is. For SHOP the gotcha storage is
    /// also told its list changed.
    /// </summary>
    public void NewSkipPhase()
    {
        if (currenPhaseType == PhaseType.SHOP)
        {
            currenPhaseType = PhaseType.NONE;
            currentPhase = 0;
            EndScene();
            if (ModelManager.Instance.GotchaStorage != null)
            {
                ModelManager.Instance.GotchaStorage.CallListChanged();
            }
        }
        else
        {
            currenPhaseType = PhaseType.NONE;
            currentPhase = 0;
            EndScene();
        }
    }
    /// <summary>
    /// Clears only the active section; currentPhase keeps its value until setPhaseType resets it,
    /// and tooltips and buttons are left as they are.
    /// </summary>
    public void PhaseEnd()
    {
        currenPhaseType = PhaseType.NONE;
    }
    public void NextPhase()
    {
    }

    public void SkipTutorial()
    {
    }

    public void ExitTutorial(GameObject sender)
    {
        // Halts the advance and close timers while the confirm popup is open; blocked buttons stay
        // redirected, because stopping coroutines does not restore them.
        StopAllCoroutines();

        // On OK the section is skipped, and because NewSkipPhase restores the button names through
        // EndScene before the sender is triggered again, that click now reaches the sender's own
        // handler. On cancel the current entry's full wait restarts before the chain advances;
        // when the current entry is the last in savedChain nothing restarts, so its stopped close
        // timer does not run again.
        PopupUtil.ShowAlertPopupOKCancel("Tutorial.Quit",
            delegate { TutorialManager.Instance.NewSkipPhase(); sender.GetComponent<UIButtonMessage>().Trig(UIButtonMessage.Trigger.OnClick); },
            delegate { if (mainRoutine + 1 < savedChain.Count) { StartCoroutine(PlayNextSequenceAfterCurrentCoroutine(savedChain, mainRoutine, null)); } });
    }

    private void SkipTutorialToServer()
    {
    }

    private void SavePhaseToServer()
    {
        // The reward popup appears only while GamePlayStorage holds a tutorial reward; ChoosePopup
        // picks its form from the reward type.
        if (ModelManager.Instance.GamePlayStorage.TutorialAward != null )
        {
            ChoosePopup ( ModelManager.Instance.GamePlayStorage.TutorialAward.Type );
        }
    }

    private void ChoosePopup(Telreto.FxR.WorldAwardModel.AwardType type)
    {
        switch (type)
        {
            case Telreto.FxR.WorldAwardModel.AwardType.Weapon:
            case Telreto.FxR.WorldAwardModel.AwardType.Character:
            case Telreto.FxR.WorldAwardModel.AwardType.Berserk:
            case Telreto.FxR.WorldAwardModel.AwardType.Revival:
                // Item-type rewards open the popup at popupPath with the reward model itself;
                // confirming it runs DestroyWorldModel.
                var gotchaPupupMetaData = new GotchaPopupEntityMetaData()
                {
                    Popup = Telreto.FxR.GUI.GotchaPopupType.INFO.ToString(),
                    World = Telreto.FxR.ModelManager.Instance.GamePlayStorage.TutorialAward,
                    SoundType = Telreto.FxR.SoundType.GOOD_POPUP.ToString(),
                    OkayAction = DestroyWorldModel
                };

                GUIController.Instance.OpenEntityPopup(popupPath, gotchaPupupMetaData);

                break;
            case Telreto.FxR.WorldAwardModel.AwardType.Money:
            case Telreto.FxR.WorldAwardModel.AwardType.Cash:
            case Telreto.FxR.WorldAwardModel.AwardType.Gotcha_ticket:
                // Currency-type rewards show an alert built from the localized name of the reward
                // type and its amount, with an icon picked from the lower-case type name. Any
                // other type shows nothing, and the reward stays in storage.
                PopupUtil.ShowAlertPopupTextKey("GameResult.TutorialReward",
                    new string[]
                    {
                        Telreto.FxR.TextManager.Instance["Message.ItemType."+Telreto.FxR.ModelManager.Instance.GamePlayStorage.TutorialAward.Type.ToString()],
                        Telreto.FxR.ModelManager.Instance.GamePlayStorage.TutorialAward.Amount.ToString()
                    },
                    Telreto.FxR.EnumToText.MatchSpriteName(type.ToString().ToLower()),
                    DestroyWorldModel);
                break;
        }
    }

    private void DestroyWorldModel()
    {
        // Destroys the reward's GameObject and clears the reference, so a later SavePhaseToServer
        // shows no popup; Unity's Destroy completes at the end of the frame, but the reference is
        // cleared at once.
        if (ModelManager.Instance.GamePlayStorage.TutorialAward != null)
        {
            Destroy( ModelManager.Instance.GamePlayStorage.TutorialAward.gameObject );
            ModelManager.Instance.GamePlayStorage.TutorialAward = null;
        }
    }
    #endregion
    
    /// <summary>
    /// One tooltip of a chain, set up in the inspector. popupMatch compares entries by reference,
    /// so two entries with equal fields are still separate tooltips.
    /// </summary>
    [System.Serializable]
    public class TutorialInfo
    {
        /// <summary>
        /// localizing된 string이 모여있는 array를 가리키는 key입니다.
        /// </summary>
        [SerializeField]
        public string textKey;
        /// <summary>
        /// localizing된 string array key를 이용해 원하는 text를 가져오기 위한 index 값입니다.
        /// </summary>
        [SerializeField]
        public int index;
        [SerializeField]
        public TooltipEntityMetadata.ArrowDirection direction;
        [SerializeField]
        public Vector2 position;
        [SerializeField]
        public Vector2 arrowPosition;
        /// <summary>
        /// message의 지속 시간입니다. 0 이상일 경우 지속시간 동안 메세지를 출력합니다.
        /// 0 이하일 경우 다음 메세지를 출력합니다. 다음 메세지가 없을시에 메세지 팝업창은 닫힙니다.<br/>ㄴ Ex: 2초 = 2f<br/>
        /// </summary>
        [SerializeField]
        public float duration;

        #region optional

        [SerializeField]
        public string potrait = "Hero_047"; // 시작시에 유닛을 결정
        /// <summary>
        /// playsequence가 여러개 호출됐을 시에, stop이 true일 경우 다음 playsequence를 호출하지 않습니다.
        /// </summary>
        [SerializeField]
        public bool stop;
        [SerializeField]
        public bool skippable;
        ///<summary>
        ///tutorial의 duration이 끝나지 않았어도 메세지를 넘어가게 하는 변수입니다.
        ///</summary>
        [SerializeField]
        public bool TimeSkippable;
        ///<summary>
        ///duration이 끝나고 다음 tooltip이 없을때 호출되는 메서드를 받을 GameObject
        ///</summary>
        [SerializeField]
        public GameObject messageTarget;
        ///<summary>
        ///duration이 끝나고 다음 tooltip이 없을때 호출되는 메서드
        ///</summary>
        [SerializeField]
        public string functionName;

        #endregion
    }
}
