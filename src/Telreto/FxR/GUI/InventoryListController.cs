/*
 * Supplies a lazily recycled scrolling list whose rows show actors, weapons or friends, and
 * reports which row the centering system has snapped to. MakeList rebuilds the backing entries
 * from inventory or friend storage and refreshes UiList, which then pulls rows through
 * GetListItemCount and GetListItem. While ShouldCheckSelected is on, Update compares the centered
 * index with the last one seen and raises the selection event for the current item kind. The
 * SetCenterForList and TeleportSetCenterForList overloads move the centering system to a given
 * model, and ScrollFinished relays the end of a centering scroll.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class InventoryListController : ListControllerBase2
    {
        /// <summary>
        /// Kind of entries in _itemModels. MakeList overwrites it, so the inspector value only
        /// decides whether the first MakeList call resets _centeredIdx.
        /// </summary>
        [SerializeField] private InventoryItemType inventoryTypeToUse;
        [SerializeField] private bool shouldCheckSelected;
        /// <summary>
        /// Last centered index reported to listeners; -1 means none, and each Centered property
        /// returns null outside 0 to Count-1.
        /// </summary>
        [SerializeField] private int _centeredIdx = -1;
        /// <summary>
        /// One entry per row in row order; MakeList sets exactly one model field in each entry.
        /// </summary>
        [SerializeField] private List<Model> _itemModels = new List<Model>();

        [SerializeField] private UIPanel thisPanel;

        public event System.Action<ActorModel> SelectedActorChanged;
        public event System.Action<WeaponModel> SelectedWeaponChanged;
        public event System.Action<FriendModel> SelectedFriendChanged;

        /// <summary>
        /// Centering System이 Scroll을 마쳤을 때
        /// </summary>
        public event System.Action ScrollFinished; 
        
        public InventoryItemType InventoryTypeToUse
        {
            get { return inventoryTypeToUse; }
        }

        public bool ShouldCheckSelected
        {
            get { return shouldCheckSelected; }
            set { shouldCheckSelected = value; }
        }

        /// <summary>
        /// Returns the actor of the centered entry, which is null when the list holds weapons or
        /// friends; the weapon and friend properties follow the same rule.
        /// </summary>
        public ActorModel CenteredActor
        {
            get
            {
                if (0 <= _centeredIdx && _centeredIdx < _itemModels.Count)
                {
                    return _itemModels[_centeredIdx].ActorModel;
                }

                return null;
            }
        }

        public WeaponModel CenteredWeapon
        {
            get
            {
                if (0 <= _centeredIdx && _centeredIdx < _itemModels.Count)
                {
                    return _itemModels[_centeredIdx].WeaponModel;
                }

                return null;
            }
        }
        
        public FriendModel CenteredFriend
        {
            get
            {
                if (0 <= _centeredIdx && _centeredIdx < _itemModels.Count)
                {
                    return _itemModels[_centeredIdx].FriendModel;
                }

                return null;
            }
        }

        private UIDraggablePanel drag;
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            // The list always starts on actors, whatever kind the inspector set, and is scrolled
            // so that row 0 sits in the center.
            MakeList(InventoryItemType.ACTOR);
            
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Center);

            // The draggable panel is looked up in this object's parents; its drag events are
            // hooked here next to the centering system's finish event and released in OnDestroy.
            drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);

            centerSystem.onFinished += OnScrollFinished;
            drag.onDragStarted += OnDragStarted;
            drag.onDragFinished += OnDragFinished;
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // Assigning null drops every onFinished handler at once, before the remaining handlers
            // are removed.
            centerSystem.onFinished = null;
            centerSystem.onFinished -= OnScrollFinished;
            drag.onDragStarted -= OnDragStarted;
            drag.onDragFinished -= OnDragFinished;
        }
        
        /// <summary>
        /// Rebuilds the entries for type. The list is cleared first, so an early return for missing
        /// storage leaves it empty and skips enabling the centering system and refreshing UiList.
        /// </summary>
        public void MakeList(InventoryItemType type, int start)
        {
            _itemModels.Clear();
            // Switching kind resets the remembered index so the next check reports the centered
            // row even at the same position. Example: centered at 3 on actors, MakeList(WEAPON)
            // sets -1, then the next Update sees 3 and raises SelectedWeaponChanged.
            if (type != inventoryTypeToUse)
            {
                _centeredIdx = -1;
            }
            InventoryStorage invStorage = ModelManager.Instance.InventoryStorage;
            inventoryTypeToUse = type;
            if (type == InventoryItemType.ACTOR)
            {
                if (invStorage == null)
                {
                    return;
                }

                foreach (var actor in invStorage.Actors)
                {
                    _itemModels.Add(new Model
                    {
                        ActorModel = actor,
                    });
                }
            }
            else if (type == InventoryItemType.WEAPON)
            {
                if (invStorage == null)
                {
                    return;
                }

                foreach (var weapon in invStorage.Weapons)
                {
                    _itemModels.Add(new Model
                    {
                        WeaponModel = weapon,
                    });
                }
            }
            else if (type == InventoryItemType.PARTY)
            {
                FriendsStorage friendStorage = ModelManager.Instance.FriendsStorage;
                if (friendStorage == null)
                {
                    return;
                }


                // Offline, the friend rows come from getNpcFriend instead of the stored friend
                // lists.
                if(OfflineManager.Instance.IsOfflineMode)
                {
                    var friendModelList = ModelManager.Instance.FriendsStorage.getNpcFriend(ModelManager.Instance.FriendsStorage.ReLoadNpc);//npc 새로불어오기
                    foreach (var friend in friendModelList)
                    {
                        _itemModels.Add(new Model
                        {
                            FriendModel = friend,
                        });
                    }
                }
                else
                {
                    // Online, recommended friends come first and the player's friends follow, so
                    // the friends' row indices are offset by the number of recommendations.
                    foreach (FriendModel friend in friendStorage.RecommendFriends)
                    {
                        _itemModels.Add(new Model
                        {
                            FriendModel = friend,
                        });
                    }

                    foreach (FriendModel friend in friendStorage.Friends)
                    {
                        _itemModels.Add(new Model
                        {
                            FriendModel = friend,
                        });
                    }
                }
            }

            // Runs after every rebuild that found its storage, so rows and centering match the new
            // entries.
            centerSystem.enabled = true;
            UiList.RefreshAll();
        }

        public void MakeList(InventoryItemType type)
        {
            MakeList(type, 0);
        }

        public void SetCenterForList(WeaponModel weaponModelToCenter)
        {
            SetCenterForList(weaponModelToCenter, -2);
        }

        /// <summary>
        /// Only the value -1 of InventoryKey is special: it centers the first weapon entry without
        /// reading weaponModelToCenter. Any other value, such as the -2 from the one-argument
        /// overload, matches entries by the model's InventoryKey. Returns the centered entry's
        /// InventoryKey, or null when nothing matched or there is no centering system.
        /// </summary>
        public string SetCenterForList(WeaponModel weaponModelToCenter, int InventoryKey)
        {
            if (centerSystem != null)
            {
                if (InventoryKey == -1)
                {
                    for (int i = 0; i < _itemModels.Count; i++)
                    {
                        if (_itemModels[i].WeaponModel != null)
                        {
                            centerSystem.SetCenter(i);
                            return _itemModels[i].WeaponModel.InventoryKey;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < _itemModels.Count; i++)
                    {
                        if (_itemModels[i].WeaponModel != null)
                        {
                            if (_itemModels[i].WeaponModel.InventoryKey == weaponModelToCenter.InventoryKey)
                            {
                                centerSystem.SetCenter(i);
                                return _itemModels[i].WeaponModel.InventoryKey;
                            }
                        }
                    }
                }
               
            }
            return null;
        }

        public void SetCenterForList(ActorModel weaponModelToCenter)
        {
            SetCenterForList(weaponModelToCenter, -2);
        }

        /// <summary>
        /// Same rules as the weapon overload, applied to actor entries.
        /// </summary>
        public string SetCenterForList(ActorModel actorModelToCenter, int InventoryKey)
        {
            if (centerSystem != null)
            {
                if (InventoryKey == -1)
                {
                    for (int i = 0; i < _itemModels.Count; i++)
                    {
                        if (_itemModels[i].ActorModel != null)
                        {
                            centerSystem.SetCenter(i);
                            return _itemModels[i].ActorModel.InventoryKey;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < _itemModels.Count; i++)
                    {
                        if (_itemModels[i].ActorModel != null)
                        {
                            if (_itemModels[i].ActorModel.InventoryKey == actorModelToCenter.InventoryKey)
                            {
                                centerSystem.SetCenter(i);
                                return _itemModels[i].ActorModel.InventoryKey;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Friends are matched by reference rather than by key, and nothing moves when none match.
        /// </summary>
        public void SetCenterForList(FriendModel friendModelToCenter)
        {
            if (centerSystem != null)
            {
                for (int i = 0; i < _itemModels.Count; i++)
                {
                    if (_itemModels[i].FriendModel != null)
                    {
                        if (_itemModels[i].FriendModel == friendModelToCenter)
                        {
                            centerSystem.SetCenter(i);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Jumps without scrolling. Actors and weapons are matched by reference. For a friend, each
        /// non-matching entry checked sends the list to index 0, so an absent friend leaves row 0
        /// centered.
        /// </summary>
        public void TeleportSetCenterForList(ModelBase model)
        {
            if (centerSystem != null)
            {
                for (int i = 0; i < _itemModels.Count; i++)
                {
                    if (model is FriendModel)
                    {
                        if (_itemModels[i].FriendModel != null)
                        {
                            if (_itemModels[i].FriendModel == (model as FriendModel))
                            {
                                centerSystem.TeleportSetCenter(i);
                                return;
                            }
                        }
                        centerSystem.TeleportSetCenter(0);
                    }
                    else if (model is ActorModel)
                    {
                        if (_itemModels[i].ActorModel != null)
                        {
                            if (_itemModels[i].ActorModel == (model as ActorModel))
                            {
                                centerSystem.TeleportSetCenter(i);
                                return;
                            }
                        }
                    }
                    else if (model is WeaponModel)
                    {
                        if (_itemModels[i].WeaponModel != null)
                        {
                            if (_itemModels[i].WeaponModel == (model as WeaponModel))
                            {
                                centerSystem.TeleportSetCenter(i);
                                return;
                            }
                        }
                    }
                }
            }
        }
        

        /// <summary>
        /// Polling runs only while shouldCheckSelected is on, so no selection events fire while it
        /// is off.
        /// </summary>
        public void Update()
        {
            if (shouldCheckSelected)
            {
                CheckCurrentSelectedItem();

                //개발 환경에서 테스트할 때, 선택된 아이템을 다른 전공에서 다시 보면 Panel 정렬이 깨지는 문제가 있어서 Fix
                if(thisPanel != null && !thisPanel.enabled)
                {
                    thisPanel.enabled = true;
                }
            }
        }

        private void CheckCurrentSelectedItem()
        {
            var newCenteredIdx = centerSystem.CenteredIdx;
            // Fires only when the centered index changed and lies inside the entries. The stored
            // index updates even with no listener attached, so a listener added later waits for
            // the next change.
            if (_centeredIdx != newCenteredIdx && (0 <= newCenteredIdx && newCenteredIdx < _itemModels.Count))
            {
                _centeredIdx = newCenteredIdx;
                // The event raised matches inventoryTypeToUse, and it is skipped when that entry's
                // model of this kind is null.
                if (inventoryTypeToUse == InventoryItemType.ACTOR)
                {
                    if (SelectedActorChanged != null)
                    {
                        var model = _itemModels[_centeredIdx].ActorModel;
                        if (model != null)
                        {
                            SelectedActorChanged(model);
                        }
                    }
                }
                else if (inventoryTypeToUse == InventoryItemType.WEAPON)
                {
                    if (SelectedWeaponChanged != null)
                    {
                        var model = _itemModels[_centeredIdx].WeaponModel;
                        if (model != null)
                        {
                            SelectedWeaponChanged(model);
                        }
                    }
                }
                else if (inventoryTypeToUse == InventoryItemType.PARTY)
                {
                    if (SelectedFriendChanged != null)
                    {
                        var model = _itemModels[_centeredIdx].FriendModel;
                        if (model != null)
                        {
                            SelectedFriendChanged(model);
                        }
                    }
                }
            }
        }
        
        public override int GetListItemCount()
        {
            return _itemModels.Count;
        }

        public override Transform GetListItem(int idx, Transform recycle)
        {
            // Reuses the row UiList recycles when one is supplied; otherwise a new row is created.
            var ret = recycle ?? MakeItemToAdd();

            // Friend rows need a PartyItemController and other rows an InventoryItemController; a
            // row without the expected component is returned unfilled.
            if (inventoryTypeToUse == InventoryItemType.PARTY)
            {
                var controller = ret.GetComponent<PartyItemController>();
                if (controller != null)
                {
                    controller.SetItemInfo(_itemModels[idx].FriendModel);
                    controller.Count = idx;
                }
            }
            else
            {
                var controller = ret.GetComponent<InventoryItemController>();
                if (controller != null)
                {
                    var itemModel = _itemModels[idx];
                    ModelBase itemToUse = null;
                    // Every kind other than ACTOR that reaches here is read as a weapon.
                    if (inventoryTypeToUse == InventoryItemType.ACTOR)
                    {
                        itemToUse = itemModel.ActorModel;
                    }
                    else
                    {
                        itemToUse = itemModel.WeaponModel;
                    }
                    controller.SetItemInfo(itemToUse);
                    // Count records the row's index in _itemModels.
                    controller.Count = idx;
                }
            }

            return ret;
        }

        /// <summary>
        /// Row entry holding one of three model kinds; being a struct, each entry is stored by
        /// value in _itemModels.
        /// </summary>
        public struct Model
        {
            public ActorModel ActorModel;
            public WeaponModel WeaponModel;
            public FriendModel FriendModel;
        }

        /// <summary>
        /// Forwards the centering system's finish to ScrollFinished listeners, if any.
        /// </summary>
        private void OnScrollFinished()
        {
            if (ScrollFinished != null)
            {
                ScrollFinished.Invoke();
            }
        }

        private void OnDragFinished()
        {
        }

        private void OnDragStarted()
        {
        }
    }
}
