/*
 * Manages screens as prefabs instantiated under two roots: one page at a time under Page, and a
 * stack of popups under Popup. A scene singleton is found by object name. A lazy Init, called from
 * the public methods, runs once to clear the roots, hide both bars and open optional defaults.
 * Closing deactivates an entity, notifies its controllers and queues it, and LateUpdate destroys
 * the queue. The popup lists also decide when the alarm storage stops or restarts and when the
 * actor weapon panel's TemporaryVisibility is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Pairs a resource path with the metadata handed to the opened entity; used for the
    /// inspector-set default page and popup.
    /// </summary>
    [Serializable]
    public class EntityData
    {
        public string Path;
        public EntityMetaData MetaData;
    }

    public class GUIController : MonoBehaviour
    {
        /// <summary>
        /// Only stored and exposed through IsFocusing here; the default is Login.
        /// </summary>
        public enum FocusTo : int
        {
            Login = 0,
            Gotcha = 1,
            Main = 2,
            Quest = 3,
            Invite = 4,
            Message = 5,
            Setting = 6,
            Help = 7,
            Result = 8,
        }
        //for Tutorial Text Cache
        public CacheTextFromListNames TutorialTextCache;

        // Singleton
        private static GUIController instance;
        /// <summary>
        /// Finds the object named by lookupName and caches its component. While no such object
        /// exists it returns null without caching, so later calls search again.
        /// </summary>
        public static GUIController Instance
        {
            get
            {
                if (instance == null)
                {
                    var lookup = GameObject.Find(lookupName);
                    if (lookup == null)
                    {
                        return null;
                    }
                    instance = lookup.GetComponent<GUIController>();
                    return instance;
                }
                return instance;
            }
        }

        protected static string lookupName = "GUIController";
        private void Awake()
        {
            // Renaming lets the name-based lookup in Instance find this object whatever it was
            // called in the scene.
            gameObject.name = lookupName;
        }

        private void OnDestroy()
        {
            // Clears the cached reference so Instance searches again instead of returning a
            // destroyed component.
            instance = null;
        }

        /// <summary>
        /// When true, Init destroys any children already under the Page root; RemovePopupAtInit
        /// does the same for Popup.
        /// </summary>
        public bool RemovePageComponentAtInit = true;
        public EntityData DefaultPage = new EntityData();

        public bool RemovePopupAtInit = true;
        public EntityData DefaultPopup = new EntityData();

        #region Delegates
        public event Action<string> EntityPageOpenedEvent;
        public event Action<string> EntityPopupOpenedEvent;
        public event Action<string> EntityClosedEvent;
        #endregion
        public Fade fade;

        public GameObject Page;
        public GameObject Popup;
        public ActorWeaponPanel ActorWeaponPanel;

        [SerializeField]
        private BottomBarController bottomBar;
        private bool isBottomBarInited;
        [SerializeField]
        private TopBarController topBar;
        private bool isTopBarInited;

        private GameObject shopPopup;
        private string currentPagePath = null;
        public string CurrentPagePath { get { return currentPagePath; } }

        private FocusTo isFocusing = FocusTo.Login;
        public FocusTo IsFocusing { get { return isFocusing; } set { isFocusing = value; } }

        public bool EnableDefaultPage = false;
        public bool EnableDefaultPopup = false;

        #region Fields
        /// <summary>
        /// Open popups in opening order; the last entry is the front-most. FrontPopupPanel throws
        /// when the list is empty.
        /// </summary>
        private readonly List<GameObject> _popupPanelList = new List<GameObject>();
        public int PopupAmount { get { return _popupPanelList.Count; } }
        public GameObject FrontPopupPanel { get { return _popupPanelList[_popupPanelList.Count - 1]; } }
        public List<GameObject> PopupList { get { return _popupPanelList; } }

        /// <summary>
        /// Popups opened with TooltipEntityMetadata; each also stays in _popupPanelList.
        /// </summary>
        private readonly List<GameObject> _tooltipPanelList = new List<GameObject>();
        /// <summary>
        /// Popups whose metadata has is_overlay_panel or tooltip_number;
        /// CloseEntityAllOverlayPanels closes them as a group.
        /// </summary>
        private List<GameObject> _overlayPanelList = new List<GameObject>();
        /// <summary>
        /// Entities closed this frame, kept inactive until LateUpdate destroys them.
        /// </summary>
        private readonly List<GameObject> _closedEntities = new List<GameObject>();
        private GameObject _curPage;
        private bool isInited = false;

        // Shared Object among entities - For efficiency
        private EntityMetaData defaultEntityMetaData = new EntityMetaData();
        #endregion

        /// <summary>
        /// The flag is set before the default page and popup open, so the Init calls nested in
        /// those open methods return at once instead of recursing.
        /// </summary>
        private void Init()
        {
            if (isInited)
                return;

            isInited = true;

            HideBottomBar();
            HideTopBar();

            if (RemovePageComponentAtInit)
            {
                DestroyAllChildren(Page);
            }

            if (RemovePopupAtInit)
            {
                DestroyAllChildren(Popup);
            }
            
            if (EnableDefaultPage)
            {
                OpenEntityPage(DefaultPage.Path, DefaultPage.MetaData);
            }

            if (EnableDefaultPopup)
            {
                OpenEntityPopup(DefaultPopup.Path, DefaultPopup.MetaData);
            }            
        }

        private void DestroyAllChildren(GameObject gameObject)
        {
            var transform = gameObject.transform;
            // Copies the children into a list first, because destroying them changes the
            // transform's children while they are being enumerated.
            foreach (Transform obj in transform.Cast<Transform>().ToList())
            {
                DestroyImmediate(obj.gameObject);
            }
        }
        /// <summary>
        /// Destruction is deferred to the end of the frame, after Update calls have run; until then
        /// closed entities are only inactive.
        /// </summary>
        void LateUpdate()
        {
            // Destroy the closed entities
            if (_closedEntities.Count > 0)
            {
                // Remove closed entities
                foreach (var entity in _closedEntities)
                {
                    DestroyImmediate(entity);
                }

                _closedEntities.Clear();
            }
        }

        #region OpenMethods
        /// <summary>
        /// Replaces the current page. Reopening the same path with no metadata does nothing;
        /// otherwise it fades in, hides both bars, queues the old page, hides the hero and loads
        /// the new page from the OutGame folder.
        /// </summary>
        public void OpenEntityPage(string path, EntityMetaData metaData = null)
        {
            Init();
            // Any non-null metadata forces a reload even for the path already shown.
            if(path == currentPagePath && metaData == null) {
                return;
            }
            this.ShowFadeIn();

            // the current scene is page, then close current page
            this.HideBottomBar();
            this.HideTopBar();

            if (_curPage != null)
            {
                this.CloseEntity(_curPage);
            }

            if ( ActorWeaponPanel != null ) {
                ActorWeaponPanel.HideHero();
            }
            
            // Then open a new page
            _curPage = OpenEntity(Page, path, metaData);
            // Recorded even when OpenEntity returned null for a bad path, so _curPage can be null
            // while the path is set.
            currentPagePath = path;

            if(EntityPageOpenedEvent != null)
                EntityPageOpenedEvent(path);

            // Any page other than the main panel stops the alarm; CloseEntityPopup restarts it
            // only while on the main panel.
            if(!String.Equals(currentPagePath, "Page/Main/MainPanel"))
                ModelManager.Instance.AlramStorage.AlramStop();
        }

        public GameObject OpenEntityPopup(string path, EntityMetaData metaData = null)
        {
            return OpenEntityPopup(path, metaData, false);
        }

        /// <summary>
        /// Stacks popups by depth: each new one sits 200 lower on z than the last opened. For
        /// example, the first popup is at z 0, the second at -200 and the third at -400; after an
        /// alarm popup at -300, the next one goes to -500. The path must name an existing resource,
        /// since the result is used without a null check.
        /// </summary>
        public GameObject OpenEntityPopup(string path, EntityMetaData metaData, bool isIngame)
        {
            Init();

             ModelManager.Instance.AlramStorage.AlramStop();

            var go = OpenEntity(Popup, path, metaData, isIngame);
            Vector3 popupPosition;
            if (_popupPanelList.Count > 0)
            {
                popupPosition = _popupPanelList.Last().transform.localPosition;
                popupPosition.z -= 200f;
            }
            else
            {
                popupPosition = new Vector3(0.0f, 0.0f, 0.0f);
            }
            go.transform.localPosition = popupPosition;
            _popupPanelList.Add(go);
            

            if(EntityPopupOpenedEvent != null)
                EntityPopupOpenedEvent(path);

            // Tooltips stay in both lists, so closing all popups closes them too.
            if(metaData is TooltipEntityMetadata)
                _tooltipPanelList.Add(go);

			// Overlay or tooltip-numbered popups leave the actor weapon panel as it is; any other
			// popup, including one with null metadata, calls TemporaryVisibility with false.
			if( metaData != null ) {
				if(metaData["is_overlay_panel"] != null || metaData["tooltip_number"] != null ) {
					_overlayPanelList.Add(go);
				} else {
					Instance.ActorWeaponPanel.TemporaryVisibility(go, false);
				}
			} else {
				Instance.ActorWeaponPanel.TemporaryVisibility(go, false);
			}

            return go;
        }

        /// <summary>
        /// Reuses one shop popup: the first call opens it with a localized title, and later calls
        /// only switch its tab. Unity's null comparison treats the field as null once the popup has
        /// been destroyed, so a new one opens then. metaData must not be null, since it is indexed
        /// directly.
        /// </summary>
        public GameObject OpenEntityShopPopup(EntityMetaData metaData)
        {
            if (shopPopup == null)
            {
                metaData["title"] = TextManager.Instance["Shop.StableLabels.Title"];
                shopPopup = OpenEntityPopup("Popup/ShopPopupPanel", metaData);
            }

            string pressed_button_type = null;
            // Falls back to "ruby2" when pressed_button_type is missing or not a string.
            if(metaData["pressed_button_type"] is string)
                pressed_button_type = metaData["pressed_button_type"] as string;
            else
                pressed_button_type = "ruby2";

            var shopPopupController = shopPopup.GetComponentInChildren<ShopPopupController>();
            if (shopPopupController != null)
            {
                shopPopupController.TabChange(pressed_button_type);
            }

            return shopPopup;
        }

        /// <summary>
        /// Places the popup at a fixed z of -300 instead of stacking it behind the last. Unlike
        /// OpenEntityPopup, it does not stop the alarm, call TemporaryVisibility or add to the
        /// overlay list.
        /// </summary>
        public GameObject OpenEntityAlramPopup(string path, EntityMetaData metaData)
        {
            Init();

            var go = OpenEntity(Popup, path, metaData, false);

            var popupPosition = go.transform.localPosition;
            popupPosition.z = -300.0f;
            go.transform.localPosition = popupPosition;
            _popupPanelList.Add(go);
            

            if(EntityPopupOpenedEvent != null)
                EntityPopupOpenedEvent(path);

            if(metaData is TooltipEntityMetadata)
                _tooltipPanelList.Add(go);

            return go;
        }
        #endregion

        private GameObject OpenEntity(GameObject parent, string path, EntityMetaData metaData)
        {
            return OpenEntity(parent, path, metaData, false);
        }
        /// <summary>
        /// Loads the prefab from "InGame/" or "OutGame/" plus the path and returns null if it is
        /// missing. Null metadata is replaced by one shared default instance, initialized on first
        /// use.
        /// </summary>
        private GameObject OpenEntity(GameObject parent, string path, EntityMetaData metaData, bool isIngame)
        {
            if (metaData == null)
                metaData = defaultEntityMetaData;
            if (!metaData.IsInitialized)
                metaData.Init();

            var resource = ResourceManager.Instance.LoadGUIResource((isIngame ? "InGame/" : "OutGame/") + path);
            GameObject obj = null;
            if (resource != null)
            {
                obj = resource.gameObject;
            }
            if (obj == null)
            {
                Debug.Log("Given entity path: " + path + " is wrong.");
                return null;
            }

            Object gameObj = Instantiate(obj);
            var go = gameObj as GameObject;
            if (go != null)
            {
                // Sub-panels are added before the controllers are initialized, so the controller
                // loop below also reaches the controllers inside them.
                var addSubPanels = go.GetComponentsInChildren<AddSubPanel>();
                foreach (var addSubPanel in addSubPanels)
                {
                    addSubPanel.AddSubPanels();
                }
                
                var controllerBases = go.GetComponentsInChildren<ControllerBase>();
                foreach (var controllerBase in controllerBases)
                {
                    controllerBase.Init(metaData);
                }
                
                // Reparenting keeps the world position, so local position and scale are then
                // copied from the prefab.
                go.transform.parent = parent.transform;
                go.transform.localPosition = obj.transform.localPosition;
                go.transform.localScale = obj.transform.localScale;
                // Strips the seven-character "(Clone)" suffix Unity appends, so EntityClosedEvent
                // reports the prefab's name.
                go.name = go.name.Substring(0, go.name.Length - 7);
            }
            else
            {
                Debug.Log("Can't open entity path: " + path);  
            }

            return go;
        }

        #region CloseMethods
        public void CloseEntityAllTooltips()
        {
            ClosePopups(_tooltipPanelList);
        }

        public void CloseEntityAllPopups()
        {
            ClosePopups(_popupPanelList);
        }

        public void CloseEntityAllOverlayPanels()
        {
            ClosePopups(_overlayPanelList);
        }

        /// <summary>
        /// Iterates a copy, because CloseEntityPopup removes entries from the popup and tooltip
        /// lists during the loop.
        /// </summary>
        void ClosePopups(List<GameObject> targetList) {
            Init();
            var lastList = new List<GameObject>(targetList);
            foreach (var popup in lastList)
            {
                CloseEntityPopup(popup);
            }
        }

        public void CloseEntityPopupExceptTooltip()
        {
            Init();

            // Closes the newest popup that is not a tooltip; with only tooltips open, none.
            if (_popupPanelList.All(n => _tooltipPanelList.Contains(n))) return;
            CloseEntityPopup(_popupPanelList.Last(n => _tooltipPanelList.Contains(n) == false));
        }

        public void CloseEntityTooltip()
        {
            Init();

            // With no tooltips open this does nothing; otherwise the most recently opened tooltip
            // closes.
            if (_tooltipPanelList.Count <= 0) return;
            CloseEntityTooltip(_tooltipPanelList.Last());
        }

        public void CloseEntityTooltip(GameObject target)
        {
            CloseEntityPopup(target);
        }

        /// <summary>
        /// Queues the target, then removes it from the popup and tooltip lists. When no popups
        /// remain and the main panel is the current page, the alarm restarts.
        /// </summary>
        public void CloseEntityPopup(GameObject target)
        {
            Init();

            CloseEntity(target.gameObject);
            _popupPanelList.RemoveAll(n => n.Equals(target));
            _tooltipPanelList.RemoveAll(n => n.Equals(target));

            if (_popupPanelList.Count == 0 && String.Equals(currentPagePath, "Page/Main/MainPanel"))
                ModelManager.Instance.AlramStorage.AlramStart();
        }

        /// <summary>
        /// Null targets are ignored. Listeners get the name first, then the controllers prepare for
        /// destruction, and the object is deactivated and queued for LateUpdate to destroy.
        /// </summary>
        private void CloseEntity(GameObject target)
        {
            if (target != null)
            {
                if (EntityClosedEvent != null)
                {
                    EntityClosedEvent(target.name);
                }

                var targetView = target.GetComponentsInChildren<ControllerBase>();
                foreach (var view in targetView)
                {
                    view.PrepareToDestory();
                }

                target.SetActive(false);
                _closedEntities.Add(target);

                Instance.ActorWeaponPanel.TemporaryVisibility(target, true);
            }
        }
        #endregion

        public int ActivePopupCount()
        {
            return _popupPanelList.Count;
        }

        public void ShowFadeInImmediate()
        {
            Init();

            // The immediate variants pass -1 in the slot where the animated ones pass 0.5: the
            // third slot for fade-in and the first for fade-out.
            fade.ShowBlack(-1.0f, 0.0f, -1.0f, 0.0f);
        }

        public void ShowFadeIn()
        {
            Init();

            fade.ShowBlack(-1.0f, 0.0f, 0.5f, 0.0f);
        }

        public void ShowFadeOutImmediate()
        {
            Init();

            fade.ShowBlack(-1.0f, 0.0f, -1.0f, 1.0f);
        }

        public void ShowFadeOut()
        {
            Init();

            fade.ShowBlack(0.5f, 0.0f, -1.0f, 1.0f);
        }

        public void ShowBottomBar()
        {
            Init();

            bottomBar.gameObject.SetActive(true);
            // The bar is activated on every call, but its Init runs only on the first.
            if(isBottomBarInited == false)
            {
				isBottomBarInited = true;
                bottomBar.Init(null);
            }
        }
        public void HideBottomBar()
        {
            Init();

            // The light is turned off before the bar is deactivated.
            bottomBar.TurnOffLight();
            bottomBar.gameObject.SetActive(false);
        }

        public void ShowTopBar()
        {
            Init();

            topBar.gameObject.SetActive(true);

            if(isTopBarInited == false)
            {
                isTopBarInited = true;
                topBar.Init(null);
                // On the first show, the bottom bar's view gets the current page path, which is
                // still null if no page has opened.
                bottomBar.GetComponent<BottomBarView>().OnEntityNameChanged(currentPagePath);
            }
        }

        public void HideTopBar()
        {
            Init();

            topBar.gameObject.SetActive(false);
        }
    }
}
