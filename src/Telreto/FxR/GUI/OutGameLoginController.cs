/*
 * Runs the out-of-game login sequence as a state machine polled each frame. Update runs the
 * handler for _phase only while _phaseStatus is Wait, then flips it to Procceessing. Each success
 * callback calls SetPhase, which picks the next phase and re-arms Wait. Start enters at
 * ReqCheckVersionProc, which chains version check, login, weapon, character, slot, friend and
 * ranking requests and then End. A second chain starting at LoadingGateway covers update and
 * notice popups, resource download, terms acceptance and older login calls, and the guest button
 * switches to OfflineMode. Server data is shared through ApiManager's memory cache, and responses
 * close the loading popups the requests opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class OutGameLoginController : PopupController
    {
        /// <summary>
        /// Calls the base setup before reading view. The as cast yields null when the view is of
        /// another type, and the download coroutine reports progress through this reference.
        /// </summary>
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            _loginView = view as OutGameLoginView;
        }

        /// <summary>
        /// Only sets the entry phase. If _phaseStatus still holds its zero value Wait, the first
        /// Update sends the version check.
        /// </summary>
        void Start()
        {
            _phase = Phase.ReqCheckVersionProc;
        }

        /// <summary>
        /// The Wait check plus the immediate switch to Procceessing make each handler run once per
        /// SetPhase. A handler that leads to no SetPhase leaves the machine idle here until
        /// something else sets a phase.
        /// </summary>
        void Update()
        {
            if (_phaseStatus != PhaseStatus.Wait)
                return;

            _phaseStatus = PhaseStatus.Procceessing;
            switch (_phase)
            {
                case Phase.LoadingGateway:
                    CallGatewayApi();
                    break;
                case Phase.DisplayingUpdatePopup:
                    OpenUpdatePopup();
                    break;
                case Phase.DisplayingNoticePopup:
                    OpenNoticePopup();
                    break;
                case Phase.CheckingUpdateResource:
                    CheckUpdateResource();
                    break;
                case Phase.DownloadUpdateResource:
                    DownloadUpdateResource();
                    break;
                case Phase.CheckingTermVersion:
                    CheckTermVersion();
                    break;
                case Phase.LoadingTerms:
                    CallTermsApi();
                    break;
                case Phase.DisplayingTermsPopup:
                    OpenTermsPopup();
                    break;
                case Phase.CheckingKakaoLogin:
                    CheckKakaoLogin();
                    break;
                // Nothing is requested, so the machine sits with status Procceessing until a
                // public entry point such as OnGuestButtonPressed sets a new phase.
                case Phase.WaitingKakaoLoginButtonClick:
                    break;
                case Phase.LoadingKakaoLocalUser:
                    CallKakaoLocalUser();
                    break;
                case Phase.LoadingKakaoFriends:
                    CallkakaoFriends();
                    break;
                case Phase.LoadingUserInfo:
                    CallUserInfoApi();
                    break;
                case Phase.LoadingFriends:
                    CallFriendListApi();
                    break;
                case Phase.LoadingGlobalRanking:
                    CallGlobalRankingApi();
                    break;
                case Phase.LoadingConfigs:
                    CallConfigApi();
                    break;
                case Phase.End:
                    // ReplaceSceneToMain sets no phase, so this step runs a single time.
                    ReplaceSceneToMain();
                    break;
                case Phase.Guest:
                    ReplaceSceneForGuest();
                    break;
                case Phase.OfflineMode:   //캐시 데이터 사용만 가능
                    CallOfflineData();
                    break;

                //신규통신 추가.
                case Phase.ReqCheckVersionProc:
                    CallReqCheckVersionProc();
                    break;
                case Phase.ReqCreateUserProc:
                    CallReqCreateUserProc();
                    break;
                case Phase.ReqLoginProc:
                    CallReqLoginProc();
                    break;
                case Phase.ReqUserInfoProc:
                    CallReqUserInfoProc();
                    break;
                case Phase.ReqUseableItemInventoryProc:
                    CallReqUseableItemInventoryProc();
                    break;
                case Phase.ReqWeaponInventoryProc:
                    CallReqWeaponInventoryProc();
                    break;
                case Phase.ReqCharacterInventoryProc:
                    CallReqCharacterInventoryProc();
                    break;
                case Phase.ReqSlotProc:
                    CallReqSlotProc();
                    break;
                case Phase.ReqFriendInfoProc:
                    CallReqFriendInfoProc();
                    break;
                case Phase.ReqRankingInfoProc:
                    CallReqRankingInfoProc();
                    break;
            }
        }

        #region Gateway
        void CallGatewayApi()
        {
            PopupUtil.ShowLoadingPopupTextKey("Login.GatewayLoading");

            ApiManager.Instance.CallApi("gateway", null, OnGatewayApiResponse, OnApiFailed);
        }
        /// <summary>
        /// need_update is unboxed straight to bool, so the response must carry it as a boolean.
        /// Notices are kept in the field so that OnConfigResponse can later decide whether to show
        /// them.
        /// </summary>
        void OnGatewayApiResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            bool needUpdate = (bool)datas["need_update"];
            notices = datas["notices"] as ArrayList;

            if (needUpdate)
            {
                SetPhase(Phase.DisplayingUpdatePopup);
            }
            else
            {
                SetPhase(Phase.CheckingUpdateResource);
            }
        }
        #endregion

        #region Update Popup
        /// <summary>
        /// Shows the update message stored in the cache. Its button opens the cached url and quits
        /// the application, and no phase is set, so the login flow stops here.
        /// </summary>
        void OpenUpdatePopup()
        {
            //MemoryCache 로딩
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            Hashtable updatePopupInfo = cache["update_popup"] as Hashtable;

            PopupUtil.ShowAlertPopup(
                updatePopupInfo["title"] as string,
                updatePopupInfo["msg"] as string,
                () =>
                {
                    OpenURLUtil.OpenURL(updatePopupInfo["url"] as string);
                    Application.Quit();
                });
        }
        #endregion

        #region Notice Popup
        /// <summary>
        /// Shows one notice per pass at _noticeIdx, reading the list from the cache rather than the
        /// notices field. The OK action advances the index and re-enters this phase: with three
        /// notices it runs at indices 0, 1 and 2, and at index 3 it moves to End.
        /// </summary>
        void OpenNoticePopup()
        {
            //MemoryCache 로딩
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            ArrayList notices = cache["notices"] as ArrayList;

            if (null == notices || notices.Count <= _noticeIdx)
            {
                SetPhase(Phase.End);
                return;
            }

            Hashtable notice = notices[_noticeIdx] as Hashtable;
            System.Action okAction = () =>
            {
                _noticeIdx++;
                SetPhase(Phase.DisplayingNoticePopup);
            };

            // An entry that is not a table is skipped by running the OK action directly.
            if (null == notice)
            {
                okAction.Invoke();
                return;
            }

            if (notice["type"] as string == "popup")
            {

                PopupUtil.ShowAlertPopup(
                    notice["title"] as string,
                    notice["msg"] as string,
                    okAction);
            }
            else if (notice["type"] as string == "image")
            {
                // The first callback opens link only when it is a string and then advances. The
                // second callback advances without opening anything.
                PopupUtil.ShowImagePopup(notice["image_url"] as string, () =>
                {
                    if (notice["link"] is string)
                        OpenURLUtil.OpenURL(notice["link"] as string);
                    okAction.Invoke();
                }, okAction);
            }
        }
        #endregion

        #region Update Check & Download
        void CheckUpdateResource()
        {
            // The response only closes popups and moves on, because the download step reads the
            // version data from the cache itself.
            ApiManager.Instance.CallApi("res_version", null, OnCheckUpdateResourceApiResponcse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UpdateResourceInfoLoading");
        }
        void OnCheckUpdateResourceApiResponcse(Hashtable data)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            SetPhase(Phase.DownloadUpdateResource);
        }

        void DownloadUpdateResource()
        {
            StartCoroutine(DownloadUpdateResourceCoroutine());
        }

        IEnumerator DownloadUpdateResourceCoroutine()
        {
            // A section missing from res_version leaves its version at -1 and its path empty. ver
            // is cast through double because a boxed value must be unboxed as its exact type
            // before it is converted; for example, 7.0 becomes 7.
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            Hashtable resourceVersions = cache["res_version"] as Hashtable;
            Hashtable plainTextVersion = resourceVersions["text_plain"] as Hashtable;
            Hashtable dataTextVersion = resourceVersions["text_data"] as Hashtable;
            Hashtable textureDataVersion = resourceVersions["texture"] as Hashtable;
            Hashtable soundDataVersion = resourceVersions["sound"] as Hashtable;

            int plainVersion = -1;
            int dataVersion = -1;
            int textureVersion = -1;
            int soundVersion = -1;

            string plainPath = string.Empty;
            string dataPath = string.Empty;
            string texturePath = string.Empty;
            string soundPath = string.Empty;

            if (null != plainTextVersion)
            {
                plainVersion = (int)(double)plainTextVersion["ver"];
                plainPath = plainTextVersion["url"] as string;
            }
            if (null != dataTextVersion)
            {
                dataVersion = (int)(double)dataTextVersion["ver"];
                dataPath = dataTextVersion["url"] as string;
            }
            if (null != textureDataVersion)
            {
                textureVersion = (int)(double)textureDataVersion["ver"];
                texturePath = textureDataVersion["url"] as string;
            }
            if (null != soundDataVersion)
            {
                soundVersion = (int)(double)soundDataVersion["ver"];
                soundPath = soundDataVersion["url"] as string;
            }

            // Polls ResourceManager once per frame and copies its progress into the view. In
            // Unity, yielding a plain value waits a single frame.
            while (ResourceManager.Instance.IsDownloadingUpdate)
            {
                _loginView.SetProgressValue(ResourceManager.Instance.CurrentPhaseProgress);
                yield return 1;
            }

            // Once no download is running, the loading popup is closed and the bar is reset to 0
            // before the terms check.
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            _loginView.SetProgressValue(0);

            SetPhase(Phase.CheckingTermVersion);
        }
        #endregion

        #region Term Check & Display & 

        /// <summary>
        /// Compares the server terms version in the cache with the one saved on the device. Equal
        /// values, such as 3 and 3, skip straight to the login button wait; any difference loads
        /// and shows the terms.
        /// </summary>
        void CheckTermVersion()
        {
            var memCache = ApiManager.Instance.Cache;
            int cachedTermVer = (int)(double)memCache["terms_ver"];

            int curTermVer = FxRPlayerPrefs.GetInt("termsVer");
            if (cachedTermVer == curTermVer)
            {
                SetPhase(Phase.CheckingKakaoLogin);
            }
            else
            {
                SetPhase(Phase.LoadingTerms);
            }
        }
        void CallTermsApi()
        {
            ApiManager.Instance.CallApi("load_terms", null, OnTermApiResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.TermsLoading");
        }
        void OnTermApiResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.DisplayingTermsPopup);
        }

        /// <summary>
        /// The cancel button is disabled, so OK is the popup's only button and leads to
        /// OnTermApplied. The terms text is read from the cache under terms.
        /// </summary>
        void OpenTermsPopup()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            TextManager textManager = TextManager.Instance;
            var metaData = new PopupEntityMetaData()
            {
                Title = textManager["Login.TermsPopup.Title"],
                OkayButtonText = textManager["Login.TermsPopup.OkayButton"],
                Message = cache["terms"] as string,
                CancelButtonEnabled = false,
                OkayButtonEnabled = true,
                OkayAction = OnTermApplied,
                SoundType = SoundType.NORMAL_POPUP.ToString()
            };

            GUIController.Instance.OpenEntityPopup("Popup/ScrollPopupPanel", metaData);

        }


        /// <summary>
        /// Saves the accepted server version locally, so a later CheckTermVersion finds both values
        /// equal and skips the terms.
        /// </summary>
        void OnTermApplied()
        {
            var memCache = ApiManager.Instance.Cache;
            int serverTermVer = (int)(double)memCache["terms_ver"];
            FxRPlayerPrefs.SetInt("termsVer", serverTermVer, false);

            SetPhase(Phase.CheckingKakaoLogin);
        }
        #endregion

        #region Kakao Login
        /// <summary>
        /// Makes no check and moves directly to waiting for a button press.
        /// </summary>
        void CheckKakaoLogin()
        {
            SetPhase(Phase.WaitingKakaoLoginButtonClick);
        }

        /// <summary>
        /// Public entry point that abandons whatever phase is current and starts offline mode on
        /// the next Update.
        /// </summary>
        public void OnGuestButtonPressed()
        {
            SetPhase(Phase.OfflineMode);
        }
        #endregion

        #region Kakao User Info
        /// <summary>
        /// Only shows the loading popup. The phase advances when the matching response handler
        /// below is called.
        /// </summary>
        void CallKakaoLocalUser()
        {
            PopupUtil.ShowLoadingPopupTextKey("Login.KakaoLocalUserLoading");
        }
        void OnKakaoLocalUser(Hashtable hashtable)
        {
            // The order of these two calls does not matter, because the new phase is handled on a
            // later Update.
            SetPhase(Phase.LoadingKakaoFriends);
            GUIController.Instance.CloseEntityPopupExceptTooltip();
        }
        #endregion

        #region Kakao Friends Info
        void CallkakaoFriends()
        {
            PopupUtil.ShowLoadingPopupTextKey("Login.KakaoFriendsLoading");
        }

        void OnKakaoFriends(Hashtable result)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingUserInfo);
        }
        #endregion

        #region User Info
        /// <summary>
        /// Sends login, and its response moves on to LoadingFriends.
        /// </summary>
        void CallUserInfoApi()
        {
            ApiManager.Instance.CallApi("login", null,
                OnUserInfoResponse,
                OnApiFailed);

            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        void OnUserInfoResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingFriends);
        }

        /// <summary>
        /// Shared by the join and restore calls. It sends login directly instead of through
        /// SetPhase, so the status stays Procceessing until OnUserInfoResponse moves on to
        /// LoadingFriends.
        /// </summary>
        void OnUserJoinResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            CallUserInfoApi();
        }
        #endregion

        #region Friend List & Friend Global Ranking
        void CallFriendListApi()
        {
            List<string> friendsIdList = ModelManager.Instance.FriendsStorage.FriendIds;
            Hashtable postData = new Hashtable();

            // The stored friend id list is copied into an ArrayList for the post body.
            postData.Add("friend_ids", new ArrayList(friendsIdList) );
            ApiManager.Instance.CallApi("score_and_friends", postData,
                OnFriendListResponse,
                OnApiFailed);

            PopupUtil.ShowLoadingPopupTextKey("Login.FriendListLoading");
        }



        void CallConfigApi()
        {
            ApiManager.Instance.CallApi("config", null,
                 OnConfigResponse,
                 OnApiFailed);

            PopupUtil.ShowLoadingPopupTextKey("Login.ConfigLoading");
        }

        void CallJoinApi()
        {
            Hashtable post = new Hashtable();

            ApiManager.Instance.CallApi("join", post,
                OnUserJoinResponse,
                OnApiFailed);

            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        void CallRestoreApi()
        {
            Hashtable post = new Hashtable();

            ApiManager.Instance.CallApi("restore", post,
                OnUserJoinResponse,
                OnApiFailed);

            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        /// <summary>
        /// 글로벌 랭킹 요청
        /// </summary>
        void CallGlobalRankingApi()
        {
            Hashtable postData = new Hashtable();

            // Nickname and profile image are sent only when user data exists. Otherwise the
            // request goes out with an empty body.
            if (ModelManager.Instance.UserDataStorage != null)
            {
                postData.Add("nickname", ModelManager.Instance.UserDataStorage.Nickname);
                postData.Add("profile_image", ModelManager.Instance.UserDataStorage.ProfileImageUrl);
            }

            ApiManager.Instance.CallApi("global_ranking", postData,
                 OnGlobalRankingListResponse,
                OnApiFailed);

            PopupUtil.ShowLoadingPopupTextKey("Login.GlobalRankingLoading");
        }

        void OnGlobalRankingListResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            SetPhase(Phase.LoadingConfigs);
        }

        void OnFriendListResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            SetPhase(Phase.LoadingGlobalRanking);
        }
        /// <summary>
        /// Last step of the older chain. The notices kept from the gateway response decide whether
        /// notice popups come before End, and _noticeIdx restarts at 0 so they begin with the
        /// first.
        /// </summary>
        void OnConfigResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            if (null != notices && notices.Count > 0)
            {
                _noticeIdx = 0;
                SetPhase(Phase.DisplayingNoticePopup);
            }
            else
            {
                SetPhase(Phase.End);
            }
        }
        #endregion
        
        #region Scene
        /// <summary>
        /// Marks the stored user as a logged-in member when user data exists, then tells
        /// OfflineManager the session is online.
        /// </summary>
        void ReplaceSceneToMain()
        {
            CPIManager.Instance.ActionCompleted();

            if (ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.isGuest = false;
                ModelManager.Instance.UserDataStorage.IsLogined = true;
            }

            OfflineManager.Instance.ChangedOnline();
        }

        /// <summary>
        /// Fades out and loads the game scene, then flags the user as a guest when user data
        /// exists.
        /// </summary>
        void ReplaceSceneForGuest()
        {
            GUIController.Instance.ShowFadeOutImmediate();
            SceneLoadManager.Instance.LoadInGame();

            if (ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.isGuest = true;
            }
        }
        #endregion

        #region Offlinemode
        /// <summary>
        /// Turns on offline mode and checks the local data files. It continues only when SaveResult
        /// is below notFoundData; otherwise no SetPhase is called and the machine stays in
        /// OfflineMode.
        /// </summary>
        void CallOfflineData()
        {
            OfflineManager.Instance.IsOfflineMode = true;

            OfflineManager.Instance.DataFileChecker(true);
            if(OfflineManager.Instance.SaveResult < OfflineManager.SaveResultCode.notFoundData)
            {
                // With a network, the ranking is sent first, and that step reaches End whether it
                // succeeds or fails. Without a network, the ranking storage is notified and the
                // flow ends at once.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    SetPhase(Phase.ReqRankingInfoProc);
                }
                else
                {
                    ModelManager.Instance.GlobalRankingStorage.OnSaveSessionChanged();
                    SetPhase(Phase.End);
                }
            }
        }
        #endregion

        #region ApiError
        /// <summary>
        /// Shared failure handler. It closes the loading popup and passes the error on without
        /// setting a phase, so this class runs nothing further unless another call sets one.
        /// </summary>
        void OnApiFailed(int code, string msg, Hashtable param)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            ErrorHandleUtil.ApiErrorHandler(code, msg, param, null);
        }
        #endregion

        #region UpdateCheck
        void CallReqCheckVersionProc()
        {
            // Splits the client version into three integers; for example, "1.4.12" gives Height 1,
            // Middle 4 and Low 12. Fewer than three parts, or a part that is not numeric, throws
            // before the request is sent.
            string[] clientVer = ModelManager.Instance.SettingStorage.Version.Client.Split('.');
            Hashtable postData = new Hashtable();

            postData.Add("Height", System.Convert.ToInt32(clientVer[0]));
            postData.Add("Middle", System.Convert.ToInt32(clientVer[1]));
            postData.Add("Low", System.Convert.ToInt32(clientVer[2]));

            ApiManager.Instance.CallApi("ReqCheckVersionProcessor", postData, OnCallReqCheckVersionProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.GatewayLoading");
        }

        /// <summary>
        /// A successful check goes straight to login. Account creation is not part of this path.
        /// </summary>
        void OnCallReqCheckVersionProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            SetPhase(Phase.ReqLoginProc);
        }
        #endregion

        #region CreateAccount
        /// <summary>
        /// Registers an account with fixed literal field values and the current client version,
        /// then moves to login.
        /// </summary>
        void CallReqCreateUserProc()
        {
            Hashtable postData = new Hashtable();

            postData.Add("Type", 0);
            postData.Add("VendorID", "TestUser");
            postData.Add("NickName", "TestUser");
            postData.Add("Model", "TestUser_Model");
            postData.Add("PlatForm", "TestUser_Platform");
            postData.Add("ClientVersion", ModelManager.Instance.SettingStorage.Version.Client);
            

            ApiManager.Instance.CallApi("ReqCreateUserProcessor", postData, OnReqCreateUserProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        void OnReqCreateUserProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            SetPhase(Phase.ReqLoginProc);
        }
        #endregion

        #region Login
        /// <summary>
        /// Logs in with fixed vendor values and a null friend list, which Hashtable accepts as a
        /// value.
        /// </summary>
        void CallReqLoginProc()
        {
            Hashtable postData = new Hashtable();

            postData.Add("VendorType", 0);
            postData.Add("VendorID", "TestUser");
            postData.Add("NickName", "TestUser");
            postData.Add("FriendVendorList", null);
            postData.Add("ClientVersion", ModelManager.Instance.SettingStorage.Version.Client);

            ApiManager.Instance.CallApi("ReqLoginProcessor", postData, OnReqLoginProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        /// <summary>
        /// Success skips the user info and usable item steps and goes straight to the weapon
        /// inventory.
        /// </summary>
        void OnReqLoginProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqWeaponInventoryProc);
        }
        #endregion

        #region UserInfo
        /// <summary>
        /// UserDataStorage is dereferenced directly here and in the requests below, so it must be
        /// non-null by this point.
        /// </summary>
        void CallReqUserInfoProc()
        {
            Hashtable postData = new Hashtable();

            postData.Add("UID", ModelManager.Instance.UserDataStorage.UID);


            ApiManager.Instance.CallApi("ReqUserInfoProcessor", postData, OnReqUserInfoProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        void OnReqUserInfoProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqWeaponInventoryProc);
        }
        #endregion

        #region UseableItemInventory
        /// <summary>
        /// After this request, the flow also continues to the weapon inventory.
        /// </summary>
        void CallReqUseableItemInventoryProc()
        {
            Hashtable postData = new Hashtable();

            postData.Add("UID", ModelManager.Instance.UserDataStorage.UID);


            ApiManager.Instance.CallApi("ReqUseableItemInventoryProcessor", postData, OnReqUseableItemInventoryProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        void OnReqUseableItemInventoryProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqWeaponInventoryProc);
        }
        #endregion

        #region WeaponInventory
        void CallReqWeaponInventoryProc()
        {
            Hashtable postData = new Hashtable();

            postData.Add("UID", ModelManager.Instance.UserDataStorage.UID);

            // Here the loading popup is shown before the request is sent, unlike the neighbouring
            // steps.
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
            ApiManager.Instance.CallApi("ReqWeaponInventoryProcessor", postData, OnReqWeaponInventoryProcResponse, OnApiFailed);
            
        }

        void OnReqWeaponInventoryProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqCharacterInventoryProc);
        }
        #endregion

        #region CharacterInventory
        /// <summary>
        /// Character inventory is followed by slot data.
        /// </summary>
        void CallReqCharacterInventoryProc()
        {
            Hashtable postData = new Hashtable();

            postData.Add("UID", ModelManager.Instance.UserDataStorage.UID);


            ApiManager.Instance.CallApi("ReqCharacterInventoryProcessor", postData, OnReqCharacterInventoryProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        void OnReqCharacterInventoryProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqSlotProc);
        }
        #endregion

        #region Slot
        /// <summary>
        /// Slot data is followed by friend info.
        /// </summary>
        void CallReqSlotProc()
        {
            Hashtable postData = new Hashtable();

            postData.Add("UID", ModelManager.Instance.UserDataStorage.UID);


            ApiManager.Instance.CallApi("ReqSlotProcessor", postData, OnReqSlotProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        void OnReqSlotProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqFriendInfoProc);
        }
        #endregion

        #region Friend
        void CallReqFriendInfoProc()
        {
            Hashtable postData = new Hashtable();

            postData.Add("UID", ModelManager.Instance.UserDataStorage.UID);

            postData.Add("FriendType", (int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL);
            postData.Add("Min", 0);
            // Asks for all booked friends from index 0 to the total minus one. A total of 5 gives
            // Max 4, and a total of 0 gives Max -1.
            postData.Add("Max", ModelManager.Instance.UserDataStorage.FriendTotalCount[(int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL] - 1);

            ApiManager.Instance.CallApi("ReqFriendInfoProcessor", postData, OnReqFriendInfoProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        void OnReqFriendInfoProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            SetPhase(Phase.ReqRankingInfoProc);
        }
        #endregion

        #region RankingInfo
        void CallReqRankingInfoProc()
        {
            // Starts from the table returned by CHAPacketInfo.SendPacketInfo. Hashtable.Add throws
            // if that table already holds UID or Score.
            Hashtable postData = CHAPacketInfo.SendPacketInfo();

            postData.Add("UID", ModelManager.Instance.UserDataStorage.UID);
            postData.Add("Score", ModelManager.Instance.UserDataStorage.Score);


            // Failure is not routed to OnApiFailed. Instead, the local ranking storage is notified
            // and the flow still reaches End, the same as the offline path without a network.
            ApiManager.Instance.CallApi("ReqSetRankingProcessor", postData, OnReqRankingInfoProcResponse,
                (code, message, param) =>
                {
                    GUIController.Instance.CloseEntityPopupExceptTooltip();
                    ModelManager.Instance.GlobalRankingStorage.OnSaveSessionChanged();
                    SetPhase(Phase.End);
                });
            PopupUtil.ShowLoadingPopupTextKey("Login.ConfigLoading");
        }

        void OnReqRankingInfoProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.End);
        }
        #endregion

        /// <summary>
        /// Re-arms Update by storing the phase and setting Wait, so the matching handler runs on
        /// the next frame's Update rather than immediately.
        /// </summary>
        private void SetPhase(Phase phase)
        {
            _phase = phase;
            _phaseStatus = PhaseStatus.Wait;
        }

        /// <summary>
        /// Holds the notices from the gateway response. Only OnConfigResponse reads it, while the
        /// popups read the cached list.
        /// </summary>
        ArrayList notices;


        /// <summary>
        /// Members after OfflineMode are numbered on implicitly from 19, so ReqCheckVersionProc is
        /// 19 and ReqRankingInfoProc is 28. Because _phase is serialized as this number, inserting
        /// or reordering members changes which phase a saved value maps to.
        /// </summary>
        public enum Phase : int
        {
            LoadingGateway = 0,         // 서버로 Gateway 정보 요청중
            DisplayingUpdatePopup = 1,  // 업데이트 필요 팝업을 띄운 상태
            DisplayingNoticePopup = 2,  // 공지사항 팝업을 띄운 상태
            CheckingUpdateResource = 3, // 리소스 업데이트 필요한지 체크
            DownloadUpdateResource = 4, // 리소스 다운로드
            CheckingTermVersion = 5,    // 서버로부터 온 약관 버전이 다른지 체크
            LoadingTerms = 6,           // 약관 서버로부터 수신 중 상태
            DisplayingTermsPopup = 7,   // 약관을 띄운 상태
            CheckingKakaoLogin = 8,     // Kakao Login 필요한지 체크
            WaitingKakaoLoginButtonClick = 9,           ///카카오버튼 클릭대기중
            LoadingKakaoLocalUser = 10, // Kakao User 정보 요청 중
            LoadingKakaoFriends = 11,   // Kakao Friends 정보 요청 중
            LoadingUserInfo = 12,       //유저정보 요청 중
            LoadingFriends = 13,        //친구 정보 요청 중
            LoadingGlobalRanking = 14,  //글로벌 랭킹 요청 중
            LoadingConfigs = 15,        //서버 설정 요청 중
            End = 16,          //서버로부터 받은 정보를 모두 받은 상태
            Guest = 17,          //비회원 접속
            OfflineMode = 18,    //오프라인 접속

            //21.01.06 신규 통신 추가사항
            ReqCheckVersionProc,    //  클라이언트 접속시 최신버젼 여부 요청 및 확인 (PlatformType.STEAM or PlatformType.ANDROID)  
            ReqCreateUserProc,      //  계정 생성
            ReqLoginProc,           //  유저 로그인
            ReqUserInfoProc,        //  유저 정보 요청
            ReqUseableItemInventoryProc, //  다이아 재화 인벤요청(로컬인벤 존재하지 않음)
            ReqWeaponInventoryProc, //  무기인벤 요청(로컬인벤 존재함     캐시파일존재:최신화처리, 캐시파일비존재:신규요청)
            ReqCharacterInventoryProc,//  캐릭터인벤 요청(로컬인벤 존재하지 않음)
            ReqSlotProc,            //  슬롯정보 요청(로컬인벤 존재하지 않음)
            ReqFriendInfoProc,      //  친구 정보 요청(로컬인벤 존재하지 않음)
            ReqRankingInfoProc      //  글로벌 랭킹 요청
        }
        /// <summary>
        /// Wait means the handler for _phase has yet to run. Procceessing means it has run and the
        /// machine is waiting for a callback to call SetPhase.
        /// </summary>
        public enum PhaseStatus : int
        {
            Wait = 0,           // Procceessing 다음 상태가 Wait 상태.
            Procceessing = 1,   // Wainting -> Process로 넘어갈 때 요청을 수행하는 상태.
        }

        OutGameLoginView _loginView;
        
        [SerializeField] private Phase _phase;
        [SerializeField] private PhaseStatus _phaseStatus;
        /// <summary>
        /// Index of the next notice to show. OnConfigResponse resets it, and each notice's OK
        /// action advances it.
        /// </summary>
        [SerializeField] private int _noticeIdx;
    }
}
