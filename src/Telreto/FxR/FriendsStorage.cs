/*
 * Keeps three sets of friend models (main friends, invited friends, recommended friends) as
 * GameObjects under friendParent, each set held in a list and in a dictionary keyed by user id.
 * Init registers OnApiFriendsDataChanged with the API cache for "FriendList", "JoinRaceInfo" and
 * "ApSendCoolTime", and OnDestroy unregisters it. When "FriendList" and "FriendType" change
 * together, RefreshStorage destroys and rebuilds only the list for that type. It then reapplies
 * race-join and cheer cooldowns from saved offline data and the cache, and raises
 * FriendsStorageChanged. Update counts down the AP-sent timers about once a second outside the
 * in-game scene. In offline mode a random, rank-weighted subset of friends is kept in
 * EnabledNpc.json and reused within the same six-hour block of a day.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telreto.FileSystem;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR
{

    /// <summary> 친구 데이터의 래퍼 저장소 </summary>
    public class FriendsStorage: StorageBase
    {
        /// <summary>
        /// The integer "FriendType" from the cache is compared against these values.
        /// BOOKED_FRIEND_ALL and NPC_FRIEND both fill the main friends list, and INVITED_FRIEND and
        /// RECOMMEND_FRIEND fill their own lists. VENDOR_FRIEND and IN_GAME_FRIEND have no branch
        /// in RefreshStorage or ClearFriendModels, so lists of those types create no models and
        /// clear nothing.
        /// </summary>
        public enum FriendsType
        {
            VENDOR_FRIEND = 1,
            IN_GAME_FRIEND = 2,
            NPC_FRIEND = 3,
            RECOMMEND_FRIEND = 4,
            INVITED_FRIEND = 5,
            BOOKED_FRIEND_ALL = 6
        }

        [SerializeField]
        private GameObject friendParent;
        //참여 가능 횟수 쿨타임
        public long JoinRaceCoolTime_S = 7200; //2시간
        public long JoinRaceCoolTime_A = 3600; //1시간
        public long JoinRaceCoolTime_B = 1800; //30분
        /// <summary>
        /// Holds wall-clock seconds gathered across Update calls; it is spent and reset to 0 once
        /// it passes 1.0.
        /// </summary>
        private double _accTimer = 0.0;

        /// <summary> 친구 데이터 변경 Action </summary>
        public event System.Action FriendsStorageChanged;

        //-----------------------------------------------------------------
        /// <summary> 친구 목록 </summary>
        private List<FriendModel> _friendModels = new List<FriendModel>();
        /// <summary>
        /// Mirrors _friendModels by FriendApi.UserId for lookups and Contains. Dictionary.Add
        /// throws on a repeated key, so each friend list from the API must hold distinct user ids.
        /// </summary>
        private Dictionary<string, FriendModel> _friendsIndexTable = new Dictionary<string, FriendModel>();
        /// <summary>
        /// Returns the live list itself, so any change a caller makes to it is not reflected in
        /// _friendsIndexTable.
        /// </summary>
        public List<FriendModel> Friends
        {
            get { return _friendModels; }
        }

        //-----------------------------------------------------------------
        /// <summary> 초대 친구 목록 </summary>
        private List<FriendModel> _inviteFriendModels = new List<FriendModel>();
        private Dictionary<string, FriendModel> _inviteFriendsIndexTable = new Dictionary<string, FriendModel>();
        public List<FriendModel> InviteFriends
        {
            get { return _inviteFriendModels; }
        }

        //-----------------------------------------------------------------
        /// <summary> 추천 친구 목록 </summary>
        private List<FriendModel> _recommendFriendModels = new List<FriendModel>();
        private Dictionary<string, FriendModel> _recommendFriendsIndexTable = new Dictionary<string, FriendModel>();
        public List<FriendModel> RecommendFriends
        {
            get { return _recommendFriendModels; }
        }

        //-----------------------------------------------------------------
        public FriendModel this[string userId]
        {
            get
            {
                if (_friendsIndexTable.ContainsKey(userId) == true)
                {
                    return _friendsIndexTable[userId];
                }
                else if (_inviteFriendsIndexTable.ContainsKey(userId) == true)
                {
                    return _inviteFriendsIndexTable[userId];
                }
                else if (_recommendFriendsIndexTable.ContainsKey(userId) == true)
                {
                    return _recommendFriendsIndexTable[userId];
                }
                return null;
            }
        }

        //-----------------------------------------------------------------
        public int this[FriendModel friendModel]
        {
            get
            {
                return GetIndexByFriendId(friendModel.UserId);
            }
        }

        //-----------------------------------------------------------------
        public int GetFriendsScore(int i)
        {
            // Indexes the list directly, so an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException; the two methods below behave the same way.
            return _friendModels[i].Score;
        }

        //-----------------------------------------------------------------
        public int GetInviteFriendsScore(int i)
        {
            return _inviteFriendModels[i].Score;
        }

        //-----------------------------------------------------------------
        public int GetRecommendFriendsScore(int i)
        {
            return _recommendFriendModels[i].Score;
        }

        //-----------------------------------------------------------------
        /// <summary> 친구 ID 목록 </summary>
        public List<string> FriendIds
        {
            get
            {
                // Builds a new list on every get, in list order, so callers may keep or change it
                // without affecting the storage.
                return _friendModels.Select(delegate (FriendModel friend)
                {
                    return friend.UserId;
                })
                .ToList();
            }
        }

        //-----------------------------------------------------------------
        /// <summary> 초대 친구 ID 목록 </summary>
        public List<string> InviteFriendIds
        {
            get
            {
                return _inviteFriendModels.Select(delegate (FriendModel inviteFriend)
                {
                    return inviteFriend.UserId;
                })
               .ToList();
            }
        }

        //-----------------------------------------------------------------
        /// <summary> 추천 친구 ID 목록 </summary>
        public List<string> RecommendFriendIds
        {
            get
            {
                return _recommendFriendModels.Select(delegate (FriendModel recommendFriend)
                {
                    return recommendFriend.UserId;
                })
              .ToList();
            }
        }
        //-----------------------------------------------------------------
        /*
         * 보낼 수 있는 선물박스
         */
        public int AvailableFriend
        {
            // Counts friends whose ApSendable is true. Offline, only the NPC subset from
            // getNpcFriend(false) is counted, and that call may read or create EnabledNpc.json.
            get
            {
                int sendableFriend = 0;
                if (OfflineManager.Instance.IsOfflineMode)
                {
                    List<FriendModel> _npcFriends = getNpcFriend(false);
                    foreach (FriendModel friend in _npcFriends)
                    {
                        if (friend.ApSendable)
                        {
                            sendableFriend++;
                        }
                    }
                }
                else
                {
                    foreach (FriendModel friend in _friendModels)
                    {
                        if (friend.ApSendable)
                        {
                            sendableFriend++;
                        }
                    }
                }

                return sendableFriend;
            }
        }

        //-----------------------------------------------------------------
        /// <summary> 횟수 증가하는 저장소인가 </summary>
        private bool countable = false;
        public bool Countable
        {
            get { return countable; }
            set { countable = value; }
        }


        //-----------------------------------------------------------------
        /// <summary> 초대 횟수 </summary>
        private int _invitedCount = 0;
        public int InvitedCount
        {
            get { return _invitedCount; }
        }

        //-----------------------------------------------------------------
        public override void Init()
        {
            MemoryKeyValueCache cachedData = ApiManager.Instance.Cache;

            // One callback serves all three keys; OnApiFriendsDataChanged decides from the changed
            // table whether the lists are rebuilt.
            cachedData.Register(OnApiFriendsDataChanged, "FriendList", "JoinRaceInfo", "ApSendCoolTime");
        }

        //-----------------------------------------------------------------
        public void OnDestroy()
        {
            ApiManager apiManger = ApiManager.Instance;
            // The manager or its cache may already be gone during teardown, so both are checked
            // before unregistering.
            if (apiManger != null && apiManger.Cache != null)
            {
                apiManger.Cache.Unregister(OnApiFriendsDataChanged);
            }
        }

        //-----------------------------------------------------------------
        void Update()
        {
            // While the in-game scene is loaded the timers are frozen. Because _lastUpdatedTime is
            // not advanced during that time, the first tick afterwards adds the whole paused span
            // at once.
            if (SceneLoadManager.Instance.IsInGameLoaded)
            {
                return;
            }

            UpdateFriendsAPSentTimer();
        }

        //-----------------------------------------------------------------
        private double _lastUpdatedTime = -1.0;
        /// <summary>
        /// Accumulates real elapsed time and, once more than a second has gathered, raises
        /// FriendTimerChanged and subtracts the gathered amount from each valid friend that cannot
        /// yet send. For example, calls 0.4 s apart reach 1.2 on the third call, so 1.2 is
        /// subtracted and the accumulator returns to 0.
        /// </summary>
        private void UpdateFriendsAPSentTimer()
        {
            // 최초 구동시엔 갱신 하지 않음
            if (_lastUpdatedTime < 0.0)
            {
                // On the first call the reference time is set to now, so the first delta is 0 and
                // nothing is subtracted.
                _lastUpdatedTime = TimeUtil.UnixTimeNow();
            }

            // Despite its name, this holds only the seconds since the previous call, measured in
            // Unix time.
            double realtimeSinceStartup = TimeUtil.UnixTimeNow() - _lastUpdatedTime;
            _lastUpdatedTime = TimeUtil.UnixTimeNow();

            _accTimer += realtimeSinceStartup;

            if (_accTimer > 1.0)
            {
                if (FriendTimerChanged != null)
                {
                    FriendTimerChanged();
                }
                foreach (FriendModel friend in _friendModels)
                {
                    if (friend.IsValid && !friend.ApSendable)
                    {
                        friend.ApSentTimer -= _accTimer;
                        // NotifyChanged is sent only on the call where the subtraction makes the
                        // friend sendable, not on every tick.
                        if (friend.ApSendable)
                        {
                            friend.NotifyChanged();
                        }
                    }
                }
                _accTimer = 0.0;
            }
        }

        //-----------------------------------------------------------------
        private void OnApiFriendsDataChanged(Hashtable previous, Hashtable changed)
        {
            // The lists are rebuilt only when both keys arrive in the same change. Changes to only
            // "JoinRaceInfo" or "ApSendCoolTime" still reapply cooldowns and raise
            // FriendsStorageChanged.
            bool isApiChanged = changed.ContainsKey("FriendList") && changed.ContainsKey("FriendType");
            this.RefreshStorage(isApiChanged);
        }

        //-----------------------------------------------------------------
        private void RefreshStorage(bool isApiFriendsChanged)
        {
            MemoryKeyValueCache cachedData = ApiManager.Instance.Cache;

            if (isApiFriendsChanged == true)
            {
                // JSON numbers come back as double, so the value is unboxed as double before it is
                // narrowed to int.
                int friendListType = (int)((double)cachedData["FriendType"]);
                ArrayList list = cachedData["FriendList"] as ArrayList;

                if (list != null)
                {
                    // Only the list matching this type is destroyed; the other two keep their
                    // models.
                    this.ClearFriendModels(friendListType);

                    foreach (object obj in list)
                    {
                        Hashtable hash = obj as Hashtable;
                        FriendApi friendApi = new FriendApi(hash);
                        FriendModel model = null;

                        // Each branch creates a named GameObject under friendParent, adds the
                        // FriendModel to the type's list and table, and then reads the same model
                        // back from the table.
                        if (friendListType == (int)FriendsType.BOOKED_FRIEND_ALL || friendListType == (int)FriendsType.NPC_FRIEND)
                        {
                            friendApi.SetFriend(friendApi.UserId);

                            model = new GameObject("App FriendModel (" + friendApi.UserId + ")").AddComponent<FriendModel>();
                            model.transform.parent = friendParent.transform;

                            _friendModels.Add(model);
                            _friendsIndexTable.Add(friendApi.UserId, model);

                            model = _friendsIndexTable[friendApi.UserId];
                        }
                        else if (friendListType == (int)FriendsType.INVITED_FRIEND)
                        {
                            friendApi.SetFriend(friendApi.UserId);

                            model = new GameObject("App FriendModel (" + friendApi.UserId + ")").AddComponent<FriendModel>();
                            model.transform.parent = friendParent.transform;

                            _inviteFriendModels.Add(model);
                            _inviteFriendsIndexTable.Add(friendApi.UserId, model);

                            model = _inviteFriendsIndexTable[friendApi.UserId];
                        }
                        else if (friendListType == (int)FriendsType.RECOMMEND_FRIEND)
                        {
                            friendApi.SetFriend(friendApi.UserId);

                            model = new GameObject("App FriendModel (" + friendApi.UserId + ")").AddComponent<FriendModel>();
                            model.transform.parent = friendParent.transform;

                            _recommendFriendModels.Add(model);
                            _recommendFriendsIndexTable.Add(friendApi.UserId, model);

                            model = _recommendFriendsIndexTable[friendApi.UserId];
                        }

                        // An entry of an unhandled type has no model, so its slot is skipped.
                        if (model != null && hash.ContainsKey("Character") && hash.ContainsKey("Weapon"))
                        {
                            model.Slot = this.GenerateSlotModel(model, hash);
                        }

                        if (model != null)
                        {
                            model.FriendApi = friendApi;
                        }
                    }

                    // The saved offline entries map a friend id to the Unix time of the last race
                    // join. The remaining cooldown is the rank cooldown minus the time elapsed.
                    // For example, rank A (3600) joined 1000 s ago gives 2600, while 4000 s ago
                    // gives 0. An elapsed time exactly equal to the cooldown also gives 0.
                    Hashtable joinRaceInfo = OfflineManager.Instance.LoadJoinRaceInfo();
                    if (joinRaceInfo != null)
                    {
                        double unixNow = TimeUtil.UnixTimeNow();
                        foreach (DictionaryEntry ele in joinRaceInfo)
                        {
                            string friendUID = ele.Key as string;
                            double coolTime = (double)ele.Value;

                            // Only the main friends list is searched here; invited and recommended
                            // models keep their API timers.
                            foreach (FriendModel _friend in _friendModels)
                            {
                                if ( _friend.FriendApi == null)
                                {
                                    continue;
                                }

                                if (_friend.FriendApi.UserId.Equals(friendUID))
                                {
                                    long joinRaceCoolTime = 0;
                                    if (_friend.ActorRank.Equals("S"))
                                    {
                                        joinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_S;
                                    }
                                    else if (_friend.ActorRank.Equals("A"))
                                    {
                                        joinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_A;
                                    }
                                    else if (_friend.ActorRank.Equals("B"))
                                    {
                                        joinRaceCoolTime = ModelManager.Instance.FriendsStorage.JoinRaceCoolTime_B;
                                    }
                                    _friend.FriendApi.ApSentTimer = ((unixNow - coolTime) > joinRaceCoolTime) ? 0 : joinRaceCoolTime - (unixNow - coolTime);
                                }
                            }
                        }
                    }
                    OfflineManager.Instance.OverOutJoinRaceInfo();
                }
            }

            //JoinRaceInfo
            Hashtable joinRaceInfo2 = cachedData["JoinRaceInfo"] as Hashtable;
            if (joinRaceInfo2 != null)
            {
                // Rebuilds the id in the same form as FriendApi.UserId, "T" + type + "_" + uid.
                // For example, FriendType 3 and FriendUID 42 give "T3_42". Unlike the saved
                // offline entries, "JoinRaceCoolTime" here is copied as the remaining time, not
                // derived from a timestamp.
                string friendUID = "T" + joinRaceInfo2["FriendType"].ToString() + "_" + joinRaceInfo2["FriendUID"].ToString();
                foreach (FriendModel _friend in _friendModels)
                {
                    if (_friend.FriendApi == null)
                    {
                        continue;
                    }

                    if (_friend.FriendApi.UserId.Equals(friendUID))
                    {
                        _friend.FriendApi.ApSentTimer = double.Parse(joinRaceInfo2["JoinRaceCoolTime"].ToString());
                    }
                }
            }

            //응원 버튼 쿨타임 체크
            ArrayList cheerInfo = cachedData["ApSendCoolTime"] as ArrayList;
            if (cheerInfo != null)
            {
                foreach (Hashtable ht in cheerInfo)
                {
                    string friendUID = "T" + ht["FriendType"].ToString() + "_" + ht["FriendUID"].ToString();
                    foreach (FriendModel _friend in _friendModels)
                    {
                        if (_friend.FriendApi == null)
                        {
                            continue;
                        }

                        if (_friend.FriendApi.UserId.Equals(friendUID))
                        {
                            _friend.FriendApi.ApGiftTimer = double.Parse(ht["CoolTime"].ToString());
                        }
                    }
                }
            }

            // Raised on every cache callback, whether or not any list was rebuilt.
            if (FriendsStorageChanged != null)
            {
                FriendsStorageChanged();
            }
        }

        //-----------------------------------------------------------------
        private void ClearFriendModels(int friendListType)
        {
            // DestroyImmediate on the GameObject also removes the SlotModel, ActorModel and
            // WeaponModel parented beneath it by GenerateSlotModel.
            if (friendListType == (int)FriendsType.BOOKED_FRIEND_ALL || friendListType == (int)FriendsType.NPC_FRIEND)
            {
                foreach (FriendModel friend in _friendModels)
                {
                    // Destroys the FriendModel GameObject with its children; the list and
                    // table are cleared after the loop so the iteration is not changed while it
                    // runs.
                    DestroyImmediate(friend.gameObject);
                }

                _friendModels.Clear();
                _friendsIndexTable.Clear();
            }
            else if (friendListType == (int)FriendsType.INVITED_FRIEND)
            {
                foreach (FriendModel inviteFriend in _inviteFriendModels)
                {
                    DestroyImmediate(inviteFriend.gameObject);
                }

                _inviteFriendModels.Clear();
                _inviteFriendsIndexTable.Clear();
            }
            else if (friendListType == (int)FriendsType.RECOMMEND_FRIEND)
            {
                foreach (FriendModel recommendFriend in _recommendFriendModels)
                {
                    DestroyImmediate(recommendFriend.gameObject);
                }

                _recommendFriendModels.Clear();
                _recommendFriendsIndexTable.Clear();
            }
        }

        //-----------------------------------------------------------------
        private SlotModel GenerateSlotModel(FriendModel friendModel, Hashtable leader)
        {
            GameObject go = new GameObject("ActorModel");
            ActorModel actorModel = go.AddComponent<ActorModel>();
            if (actorModel != null)
                actorModel.Init(leader["Character"] as Hashtable);

            go = new GameObject("WeaponModel");
            WeaponModel weaponModel = go.AddComponent<WeaponModel>();
            if (weaponModel != null)
            {
                Hashtable weaponHashTable = leader["Weapon"] as Hashtable;
                // When "Weapon" is not a Hashtable, the new WeaponModel is discarded and the
                // weapon is taken from an empty hero slot template loaded by ResourceManager.
                if (weaponHashTable == null)
                {
                    DestroyImmediate(weaponModel.gameObject);
                    SlotModel tempSlotModel = ResourceManager.Instance.LoadEmptySlotHeroModel();
                    weaponModel = tempSlotModel.WeaponModel;
                    // The weapon is detached before the template is destroyed, so it survives
                    // DestroyImmediate of the template's GameObject.
                    weaponModel.transform.parent = null;
                    DestroyImmediate(tempSlotModel.gameObject);
                }
                else
                {
                    weaponModel.Init(weaponHashTable);
                }
            }

            go = new GameObject("SlotModel");
            go.transform.parent = friendModel.transform;
            SlotModel slotModel = go.AddComponent<SlotModel>();
            slotModel.ActorModel = actorModel;
            slotModel.ActorModel.transform.parent = slotModel.transform;
            slotModel.WeaponModel = weaponModel;
            slotModel.WeaponModel.transform.parent = slotModel.transform;

            return slotModel;
        }

        //-----------------------------------------------------------------
        public FriendModel GetSlotWithIndex(int index, List<FriendModel> m)
        {
            // Returns null for a null list or an index at or past Count. A negative index still
            // reaches the list indexer and throws.
            if (m != null)
            {
                if (index < m.Count)
                {
                    return m[index];
                }
                return null;
            }
            return null;
        }

        //-----------------------------------------------------------------
        public event System.Action FriendTimerChanged;
        /// <summary>
        /// Lets callers notify subscribers after changing models directly, without waiting for a
        /// cache callback.
        /// </summary>
        public void ForceInvoke()
        {
            if (FriendsStorageChanged != null)
            {
                FriendsStorageChanged();
            }
        }

        //-----------------------------------------------------------------
        public event System.Action FriendsSort;
        /// <summary>
        /// Only raises FriendsSort; any ordering is done by subscribers, and the lists here are not
        /// reordered.
        /// </summary>
        public void ForceSort()
        {
            if (FriendsSort != null)
            {
                FriendsSort();
            }
        }
        //-----------------------------------------------------------------
        public int GetIndexByFriendId(string id)
        {
            // Compares FriendModel.UserId in the same order as the string indexer and returns the
            // position in the first list that matches.
            for (int i = 0; i < _friendModels.Count; i++)
            {
                if (id == _friendModels[i].UserId)
                {
                    return i;
                }
            }
            for (int i = 0; i < _inviteFriendModels.Count; i++)
            {
                if (id == _inviteFriendModels[i].UserId)
                {
                    return i;
                }
            }
            for (int i = 0; i < _recommendFriendModels.Count; i++)
            {
                if (id == _recommendFriendModels[i].UserId)
                {
                    return i;
                }
            }

            return -1;
        }

        //-----------------------------------------------------------------
        public bool Contains(string id)
        {
            // Checks only the main friends table; invited and recommended ids return false.
            return _friendsIndexTable.ContainsKey(id);
        }

        //-----------------------------------------------------------------
        public void ResetScores()
        {
            foreach (FriendModel friend in _friendModels)
            {
                // Writes into each friend's FriendApi, and subscribers are then told through
                // ForceInvoke.
                friend.FriendApi.Score = 0;
            }
            ForceInvoke();
        }

        /// <summary>
        /// Removes one model by user id from the list chosen by friendListType, drops it from that
        /// table, and raises FriendsStorageChanged. Any other type only raises the event.
        /// </summary>
        public void DeleteFriendModel(int friendListType, FriendModel friendModel)
        {
            // 친구 모델 삭제
            if (friendListType == (int)FriendsType.BOOKED_FRIEND_ALL || friendListType == (int)FriendsType.NPC_FRIEND)	// 친구 목록
            {
                foreach (FriendModel friend in _friendModels)
                {
                    if (friendModel.UserId.Equals(friend.UserId))
                    {
                        DestroyImmediate(friend);

                        _friendModels.Remove(friend);
                        // The break right after Remove keeps the foreach from advancing over a
                        // list it has just changed, which would throw InvalidOperationException.
                        break;
                    }
                }
                // 삭제검색내용 삭제
                _friendsIndexTable.Remove(friendModel.UserId);
            }
            else if (friendListType == (int)FriendsType.INVITED_FRIEND)	// 친구 초대 목록
            {
                foreach (FriendModel inviteFriend in _inviteFriendModels)
                {
                    if (friendModel.UserId.Equals(inviteFriend.UserId))
                    {
                        DestroyImmediate(inviteFriend);

                        _inviteFriendModels.Remove(inviteFriend);
                        break;
                    }
                }
                _inviteFriendsIndexTable.Remove(friendModel.UserId);
            }
            else if (friendListType == (int)FriendsType.RECOMMEND_FRIEND)   // 추천 친구 목록
            {
                foreach (FriendModel recommendFriend in _recommendFriendModels)
                {
                    if (friendModel.UserId.Equals(recommendFriend.UserId))
                    {
                        DestroyImmediate(recommendFriend);

                        _recommendFriendModels.Remove(recommendFriend);
                        break;
                    }
                }
                _recommendFriendsIndexTable.Remove(friendModel.UserId);
            }
            ForceInvoke();
        }

        #region Npc 처리부
        /// <summary>
        /// Caches the decoded EnabledNpc.json content for the life of this component; setNpcFriend
        /// replaces it whenever it picks a new set.
        /// </summary>
        private Hashtable EnabledNpcLoad = null;
        /// <summary>
        /// Maps an hour to a quarter of the day: 0–5 gives 0, 6–11 gives 1, 12–17 gives 2, and
        /// anything else gives 3. For example, hour 13 gives 2.
        /// </summary>
        private int getTimecheck(int Hour)
        {
            if (Hour >= 0 && Hour < 6)
            {
                return 0;
            }
            if (Hour >= 6 && Hour < 12)
            {
                return 1;
            }
            if (Hour >= 12 && Hour < 18)
            {
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// With reLoad false, any saved list is returned regardless of its date. With reLoad true,
        /// the saved list is reused only on the same calendar day and in the same six-hour block;
        /// otherwise a new set is picked and saved. For example, a list saved at 14:00 is reused at
        /// 17:59 but replaced at 18:00. With no saved data, a new set is always picked.
        /// </summary>
        public ArrayList setNpcFriend(bool reLoad)
        {
            if (EnabledNpcLoad == null)
            {
                if (FileManager.Instance.FileCheck(FileManager.Folder_Type.Data, "EnabledNpc.json"))
                {
                    string filebuf;
                    OfflineManager.Instance.LoadOfflineData("EnabledNpc.json", out filebuf);
                    EnabledNpcLoad = MiniJSON.jsonDecode(filebuf) as Hashtable;
                }
            }

            if (EnabledNpcLoad != null)
            {
                if (!reLoad)
                {
                    return EnabledNpcLoad["IdList"] as ArrayList;
                }
                else
                {
                    DateTime NowTime = System.DateTime.Now;
                    // Saved fields are JSON numbers, so each is unboxed as double and then
                    // narrowed. The data saved below stores doubles too, so both the in-memory and
                    // file forms match this cast.
                    if ((int)(double)EnabledNpcLoad["Year"] == NowTime.Year && (int)(double)EnabledNpcLoad["Month"] == NowTime.Month && (int)(double)EnabledNpcLoad["Day"] == NowTime.Day)
                    {
                        int timeA = getTimecheck((int)(double)EnabledNpcLoad["Hour"]);
                        int timeB = getTimecheck(NowTime.Hour);
                        if (timeA == timeB)
                        {
                            return EnabledNpcLoad["IdList"] as ArrayList;
                        }
                    }
                }
            }
            ArrayList npcFirendList = new ArrayList();
            string[] _NPCRank = { "S", "A", "B", "C" };
            Dictionary<string, List<string>> tempRankArray = new Dictionary<string, List<string>>();
            for (int i = 0; i < _NPCRank.Length; i++)
            {
                tempRankArray.Add(_NPCRank[i], new List<string>());
            }

            // Buckets main-list friend ids by ActorRank; friends of any rank other than S, A, B or
            // C are never chosen.
            for (int i = 0; i < Friends.Count; i++)
            {
                for (int j = 0; j < _NPCRank.Length; j++)
                {
                    if (Friends[i].ActorRank.Equals(_NPCRank[j]))
                    {
                        tempRankArray[_NPCRank[j]].Add(Friends[i].UserId);
                        continue;
                    }
                }
            }
            int allRankCount = 0;
            Dictionary<string, int> _NNCRankCount = new Dictionary<string, int>();
            // Only S, A and B draw a count, each from its own roll of 0–99. S gets 1 (70%) or 2; A
            // gets 1 (50%), 2 (25%) or 3; B gets 1 (10%), 2 (20%), 3 (30%) or 4. C takes the rest
            // of 10, at least 1 since the most the others can take is 9. For example, S1, A2 and
            // B3 leave C with 4.
            for (int i = 0; i < _NPCRank.Length - 1; i++)
            {
                int tempInt = UnityEngine.Random.Range(0, 100);
                int count = 0;
                if (_NPCRank[i].Equals("S"))
                {
                    if (tempInt < 70)
                    {
                        count = 1;
                    }
                    else
                    {
                        count = 2;
                    }
                    _NNCRankCount.Add("S", count);
                }
                if (_NPCRank[i].Equals("A"))
                {
                    if (tempInt < 50)
                    {
                        count = 1;
                    }
                    else if (tempInt < 75)
                    {
                        count = 2;
                    }
                    else
                    {
                        count = 3;
                    }
                    _NNCRankCount.Add("A", count);
                }
                if (_NPCRank[i].Equals("B"))
                {
                    if (tempInt < 10)
                    {
                        count = 1;
                    }
                    else if (tempInt < 30)
                    {
                        count = 2;
                    }
                    else if (tempInt < 60)
                    {
                        count = 3;
                    }
                    else
                    {
                        count = 4;
                    }
                    _NNCRankCount.Add("B", count);
                }
                allRankCount += count;
            }
            _NNCRankCount.Add("C", 10 - allRankCount);

            for (int i = 0; i < _NPCRank.Length; i++)
            {
                // The loop stops at the drawn count or when the rank's bucket is empty, so the
                // result can hold fewer than ten ids.
                for (int j = 0; j < _NNCRankCount[_NPCRank[i]] && tempRankArray[_NPCRank[i]].Count > 0; j++)
                {
                    // Random.Range with ints excludes the maximum. Picking removes the id, so no
                    // id is chosen twice, and a rank with too few friends stops when it runs out.
                    int value = UnityEngine.Random.Range(0, tempRankArray[_NPCRank[i]].Count);
                    npcFirendList.Add(tempRankArray[_NPCRank[i]][value]);
                    tempRankArray[_NPCRank[i]].RemoveAt(value);
                }
            }

            // The pick is stamped with the current local time and written to disk and to the
            // cache, so later calls in the same block return the same ids.
            DateTime now = System.DateTime.Now;
            Hashtable data = new Hashtable()
                {
                    {"Year",  (double)now.Year },
                    {"Month", (double)now.Month },
                    {"Day", (double)now.Day },
                    {"Hour", (double)now.Hour },
                    {"IdList", npcFirendList }
                };
            OfflineManager.Instance.SaveOfflieData("EnabledNpc.json", data);
            EnabledNpcLoad = data;

            return npcFirendList;
        }

        /// <summary>
        /// Maps the chosen ids back to the current Friends list, in Friends order. Ids that no
        /// longer belong to any friend are dropped.
        /// </summary>
        public List<FriendModel> getNpcFriend(bool reLoad)
        {
            List<FriendModel> npcFriends = new List<FriendModel>();
            ArrayList npcIdList = setNpcFriend(reLoad);
            for (int i = 0; i < Friends.Count; i++)
            {
                for (int k = 0; k < npcIdList.Count; k++)
                {
                    if (Friends[i].UserId.Equals(npcIdList[k] as string))
                    {
                        npcFriends.Add(Friends[i]);
                    }
                }

            }
            return npcFriends;
        }

        public bool ReLoadNpc = false;

        #endregion
    }
}
