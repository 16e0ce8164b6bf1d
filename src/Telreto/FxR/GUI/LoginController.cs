/*
 * Runs the login screen as a state machine that does one step per frame, from the login or guest
 * buttons through server requests to opening the main game page. Each step calls a server API
 * through ApiManager or shows a popup, and its callback chooses the next phase with SetPhase. The
 * login button starts a server chain: version check, login, weapon, character, slot, friend and
 * ranking requests, then billing init and End. The guest button enters OfflineMode, which sends
 * the ranking request directly and then moves to billing init and End. An API failure goes to a
 * shared handler whose retry callback repeats the same phase.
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

	/// <summary>
	/// A screen controller whose progress is held in two fields, _phase and _phaseStatus. Init
	/// hides the login button, Start picks the first phase, and Update runs the handler for the
	/// current phase.
	/// </summary>
	public class LoginController : ControllerBase
	{
		/// <summary>
		/// The steps the controller can be in; Update maps each value to one handler method.
		/// Declaration order is not run order: each handler names its successor through SetPhase,
		/// and the Req...Proc values form their own chain, apart from the earlier Loading... chain.
		/// </summary>
		public enum Phase
		{
			LoadingGateway,						// 게이트웨이 정보 요청
			DisplayingUpdatePopup,				// 팝업 표시
			DisplayingNoticePopup,				// 공지 팝업 표시
			CheckingUpdateResource,             // 업데이트 리소스 체크
			DownloadUpdateResource,             // 업데이트 리소스 다운로드
			CheckingTermVersion,				// 사용자 약관 정보 요구
			LoadingTerms,						// 사용자 약관 요청
			DisplayingTermsPopup,				// 사용자 약관 표시
			CheckingKakaoLogin,					// 카카오 로그인 필요여부 체크
			WaitingKakaoLoginButtonClick,		// 카카오 로그인 버튼 이벤트
			LoadingKakaoLocalUser,				// 카카오 사용자 정보 획득
			LoadingKakaoFriends,				// 카카오 프렌드 정보 획득
			LoadingUserInfo,					// 사용자 정보 획득
            LoadingFriends,					    // 프렌드 링크 정보 획득
            LoadingGlobalRanking,               // 글로벌 랭킹 정보 획득	
            LoadingConfigs,                     // 서버 config 정보 획득	
			End,								// 완료
            UnionBillingInit,                   // 유니온 임시 추가
            Guest,                              // 게스트

            OfflineMode,                           //오프라인모드
                        
            ReqCheckVersionProc,                //프로세서 버전체크 
            ReqCreateUserProc,                  //프로세서 유저생성      
            ReqLoginProc,                       //프로세서 로그인
            ReqUserInfoProc,                    //프로세서 유저 정보
            ReqUseableItemInventoryProc,        //프로세서 아이템 인벤토리 정보
            ReqWeaponInventoryProc,             //프로세서 무기 정보
            ReqCharacterInventoryProc,          //프로세서 캐릭터 정보
            ReqSlotProc,                        //프로세서 슬롯 정보
            ReqFriendInfoProc,                  //프로세서 프랜드 정보
            ReqRankingInfoProc,                 //프로로세 랭킹 정보
            
        }
		
		
		/// <summary>
		/// Wait means the handler for _phase has not run yet and will run on the next Update.
		/// Procceessing means it has already run and the controller is waiting for a callback or a
		/// button press.
		/// </summary>
		public enum PhaseStatus 
		{
			Wait,
			Procceessing
		}
			

		/// <summary>
		/// The current step, serialized so it shows in the Unity inspector. Only SetPhase and Start
		/// assign it.
		/// </summary>
		[SerializeField] private Phase _phase;
		/// <summary>
		/// Starts as Wait, the enum's first value, unless the inspector sets it otherwise, so the
		/// first Update runs the phase chosen in Start.
		/// </summary>
		[SerializeField] private PhaseStatus _phaseStatus;
		/// <summary>
		/// Position in the notice list that OpenNoticePopup shows next. OnConfigResponse resets it
		/// to 0, and each dismissed notice raises it by one.
		/// </summary>
		[SerializeField] private int _noticeIdx;
		
		private LoginView _loginView;
		/// <summary>
		/// Set from the gateway response. It is only checked in OnConfigResponse to decide whether
		/// to show notices; OpenNoticePopup reads its own list from the API cache.
		/// </summary>
		private ArrayList notices;
		/// <summary>
		/// Blocks repeated guest button presses until StartCoroutionGameMain clears it after its
		/// delay.
		/// </summary>
		private bool isGameStartButtonPushed;

		
		/// <summary>
		/// Casts the base view to LoginView and hides the login button, so the button stays hidden
		/// until the WaitingKakaoLoginButtonClick handler shows it.
		/// </summary>
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			
			_loginView = view as LoginView;
			_loginView.SetLoginButtonVisibility(false);
		}

		
		/// <summary>
		/// Begins at the button-wait phase, so the first Update shows the login button and the flow
		/// then waits for a press.
		/// </summary>
		void Start()
		{
			_phase = Phase.WaitingKakaoLoginButtonClick;
		}
		
		
		/// <summary>
		/// Called by Unity once per frame. A handler runs only when the status is Wait, so each
		/// phase runs once per SetPhase call, or once more after OnApiFailed's retry callback.
		/// </summary>
		void Update()
		{
			if(_phaseStatus == PhaseStatus.Wait)
			{
				// Set before the handler runs so that later frames skip the dispatch while a
				// request is pending. A handler that calls SetPhase synchronously sets it back to
				// Wait, and its next phase runs on the following frame.
				_phaseStatus = PhaseStatus.Procceessing;
				switch(_phase)
				{
				case Phase.LoadingGateway :
					CallGatewayApi();
					break;
					
				case Phase.DisplayingUpdatePopup :
					OpenUpdatePopup();
					break;
					
				case Phase.DisplayingNoticePopup :
					OpenNoticePopup();
					break;
                    
                case Phase.CheckingUpdateResource :
					
					CheckUpdateResource();
					
					break;
					
				 case Phase.DownloadUpdateResource :
					DownloadUpdateResource();
					break;
					
				case Phase.CheckingTermVersion :
					CheckTermVersion();
					break;
					
				case Phase.LoadingTerms :
					CallTermsApi();
					break;
					
				case Phase.DisplayingTermsPopup :
					OpenTermsPopup();
					break;
					
				case Phase.CheckingKakaoLogin :
					CheckKakaoLogin();
					break;
					
				case Phase.WaitingKakaoLoginButtonClick :
					EnableKakaoLoginButton();
					break;
					
				case Phase.LoadingKakaoLocalUser :
					CallKakaoLocalUser();
					break;
					
				case Phase.LoadingKakaoFriends :
					CallkakaoFriends();
					break;
					
				case Phase.LoadingUserInfo :
					CallUserInfoApi();
					break;

                case Phase.LoadingFriends:
                    CallFriendListApi();
                    break;

                case Phase.LoadingGlobalRanking:
                    CallGlobalRankingApi();
                    break;
                    
                case Phase.LoadingConfigs :
                    CallConfigApi();
                    break;
					
				case Phase.End :
					ReplaceSceneToMain();
					break;

                case Phase.UnionBillingInit:
                    CallInitUnionBilling();
                    break;

                case Phase.Guest:
                    ReplaceSceneForGuest();
                    break;


                    //오프라인
                case Phase.OfflineMode:
                    CallOfflineData();
                    break;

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
		}
		
		
		#region Gateway
		
		/// <summary>
		/// Asks the gateway API for update and notice data behind a loading popup.
		/// OnGatewayApiResponse takes over on success, and OnApiFailed on failure.
		/// </summary>
		private void CallGatewayApi()
		{
			PopupUtil.ShowLoadingPopupTextKey("Login.GatewayLoading");
			ApiManager.Instance.CallApi("gateway", null, OnGatewayApiResponse, OnApiFailed);
		}
		
		/// <summary>
		/// Takes the boolean need_update field, which must be present because unboxing null throws,
		/// and keeps the notices list. It then goes either to the forced-update popup or to the
		/// resource check.
		/// </summary>
		private void OnGatewayApiResponse(Hashtable datas)
		{
			// Close Loading Popup
			GUIController.Instance.CloseEntityPopupExceptTooltip();
            bool update = (bool)datas["need_update"];
            notices = datas["notices"] as ArrayList;

            if (update)
            {
                SetPhase(Phase.DisplayingUpdatePopup);
            }
            else
            {
                SetPhase(Phase.CheckingUpdateResource);  
            }
		}
		
		#endregion
		
		#region UpdatePopup
				
		/// <summary>
		/// Shows the update_popup title and message from the API cache. Its only action opens the
		/// given URL and quits the application, and no SetPhase is called, so the login flow never
		/// continues past this popup.
		/// </summary>
		private void OpenUpdatePopup()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			Hashtable popupData = cache["update_popup"] as Hashtable;
			
			PopupUtil.ShowAlertPopup(
				popupData["title"] as string, 
				popupData["msg"] as string, 
				delegate() 
				{
					OpenURLUtil.OpenURL(popupData["url"] as string);
					Application.Quit();
				}
			);
		}
		
		#endregion
		
		#region NoticePopup
		
		/// <summary>
		/// Shows one notice per pass, and each dismissal moves the index on and goes back to this
		/// same phase. When the cached list is null or used up, it moves to End.
		/// </summary>
		private void OpenNoticePopup()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			ArrayList notices = cache["notices"] as ArrayList;
			
			// With two notices, indexes 0 and 1 are shown. At index 2, Count 2 is less than or
			// equal to 2, so the phase becomes End.
			if(notices == null || notices.Count <= _noticeIdx)
			{
				SetPhase(Phase.End);
				return;
			}
	
			Hashtable notice = notices[_noticeIdx] as Hashtable;
			
			// Shared dismissal step: moves to the next notice and sets the status back to Wait so
			// that Update runs this method again.
			System.Action nextAction = delegate ()
			{
				_noticeIdx++;
				SetPhase(Phase.DisplayingNoticePopup);
			};
			
			// An entry that is not a Hashtable is skipped at once without showing anything.
			if(notice == null)
			{
				nextAction();
			}
			else if(notice["type"] as string == "popup")
			{
				PopupUtil.ShowAlertPopup(
					notice["title"] as string, 
					notice["msg"] as string, 
					nextAction
				);
			}
			else if (notice["type"] as string == "image")
			{
				// The first callback opens the link when it is a string and then moves on. The
				// second callback only moves on.
				PopupUtil.ShowImagePopup(
					notice["image_url"] as string,
					delegate()
					{
						if(notice["link"] is string)
						{
							OpenURLUtil.OpenURL(notice["link"] as string);
						}
						
						nextAction();
					}, nextAction);
			}
		}
		
		#endregion
		
		#region ForceUpdate
		
		/// <summary>
		/// Requests the res_version data. The response handler reads nothing from its argument; the
		/// download coroutine reads the version data from the API cache.
		/// </summary>
		private void CheckUpdateResource()
		{
			ApiManager.Instance.CallApi("res_version", null, OnCheckUpdateResourceApiResponcse, OnApiFailed);
			PopupUtil.ShowLoadingPopupTextKey("Login.UpdateResourceInfoLoading");
		}
		
		/// <summary>
		/// Closes the loading popup and goes to the download step, which reads res_version from the
		/// cache.
		/// </summary>
		private void OnCheckUpdateResourceApiResponcse(Hashtable data)
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			SetPhase(Phase.DownloadUpdateResource);	
		}
			
		/// <summary>
		/// The shared failure path for the login APIs. When the error handler invokes its callback,
		/// only the status goes back to Wait and _phase is left unchanged, so the same phase's
		/// request runs again on the next frame.
		/// </summary>
		private void OnApiFailed(int code, string msg, System.Collections.Hashtable param)
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			ErrorHandleUtil.ApiErrorHandler(code, msg, param, delegate() {
				_phaseStatus = PhaseStatus.Wait;
			});
		}
		
		#endregion 
		
		#region ResourceUpdate
		
		private void DownloadUpdateResource()
		{
			StartCoroutine(DownloadUpdateResourceCoroutine());
		}
		
		/// <summary>
		/// Reads the version and URL of the four resource groups from the cached res_version table.
		/// A missing group leaves -1 and an empty path. It then polls ResourceManager until its
		/// update download ends.
		/// </summary>
		private IEnumerator DownloadUpdateResourceCoroutine()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			Hashtable resourceVersions = cache["res_version"] as Hashtable;
			
			Hashtable plainTextVersion = resourceVersions["text_plain"] as Hashtable;
			Hashtable dataTextVersion = resourceVersions["text_data"] as Hashtable;
			Hashtable textureDataVersion = resourceVersions["texture"] as Hashtable;
			Hashtable soundDataVersion = resourceVersions["sound"] as Hashtable;
			
			int plainVersion = -1;
			string plainPath = string.Empty;
			int dataVersion = -1;
			string dataPath = string.Empty;
			int textureVersion = -1;
			string texturePath = string.Empty;
			int soundVersion = -1;
			string soundPath = string.Empty;
			
			if(plainTextVersion != null)
			{
					// The cached number is boxed as a double, and a boxed value can only be
					// unboxed to its exact type. A direct (int) cast would throw
					// InvalidCastException, so it is unboxed as a double first and then truncated.
					plainVersion = (int)(double)plainTextVersion["ver"];
					plainPath = plainTextVersion["url"] as string;		
			}
			
			if(dataTextVersion != null)
			{
					dataVersion = (int)(double)dataTextVersion["ver"];
					dataPath = dataTextVersion["url"] as string;		
			}
			
			if(textureDataVersion != null)
			{
					textureVersion = (int)(double)textureDataVersion["ver"];
					texturePath = textureDataVersion["url"] as string;		
			}
			
			if(soundDataVersion != null)
			{
					soundVersion = (int)(double)soundDataVersion["ver"];
					soundPath = soundDataVersion["url"] as string;		
			}
			
			// Updates the progress bar once per frame while the download runs. If no download is
			// running, the loop is skipped and the flow moves on at once.
			while(ResourceManager.Instance.IsDownloadingUpdate)
			{
				_loginView.SetProgressValue(ResourceManager.Instance.CurrentPhaseProgress);
				yield return 1;
			}
			
			
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			
			// Clears the progress bar before the terms check, so the next screen starts with an
			// empty bar.
			_loginView.SetProgressValue(0.0f);
			
			SetPhase(Phase.CheckingTermVersion);
		}
		#endregion
	
		
		
		#region Term
		
		#region Check
		
		/// <summary>
		/// Compares the server terms version with the one stored locally at the last acceptance. If
		/// they match, the terms popup is skipped; if not, the terms text is loaded and shown.
		/// </summary>
		private void CheckTermVersion()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			// Same double-then-int unboxing as in the resource versions, because the cached number
			// is a boxed double.
			int serverVersion = (int)(double)cache["terms_ver"];
			int localVersion = FxRPlayerPrefs.GetInt("termsVer");
			
			if(serverVersion == localVersion)
			{
				SetPhase(Phase.CheckingKakaoLogin);
			}
			else
			{
				SetPhase(Phase.LoadingTerms);
			}
		}
		
		#endregion
		
		#region Api
		
		private void CallTermsApi()
		{
			ApiManager.Instance.CallApi("load_terms", null, OnTermApiResponse, OnApiFailed);
			PopupUtil.ShowLoadingPopupTextKey("Login.TermsLoading");	
		}
		
		private void OnTermApiResponse(Hashtable datas)
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			SetPhase(Phase.DisplayingTermsPopup);
		}
		
		#endregion
		
		#region Popup
		
		/// <summary>
		/// Shows the cached terms text in a scroll popup with only an okay button, so accepting is
		/// the only way to go on to OnTermApplied.
		/// </summary>
		private void OpenTermsPopup()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			TextManager textManager = TextManager.Instance;
			
			PopupEntityMetaData metaData = new PopupEntityMetaData();

            metaData.Title = textManager["Login.TermsPopup.Title"];
			metaData.OkayButtonText = textManager["Login.TermsPopup.OkayButton"];
			metaData.Message = cache["terms"] as string;
			metaData.CancelButtonEnabled = false;
			metaData.OkayButtonEnabled = true;
			metaData.OkayAction = OnTermApplied;
            metaData.SoundType = SoundType.NORMAL_POPUP.ToString();
						
			GUIController.Instance.OpenEntityPopup("Popup/ScrollPopupPanel", metaData);
		}
		
		#endregion
		
		#region Accept
		
		/// <summary>
		/// Saves the accepted server version under termsVer so that later CheckTermVersion calls
		/// find the same value and skip the popup.
		/// </summary>
		private void OnTermApplied()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			int version = (int)(double)cache["terms_ver"];
			FxRPlayerPrefs.SetInt("termsVer", version, false);
			
			SetPhase(Phase.CheckingKakaoLogin);
		}
		
		#endregion
		
		#endregion
		
		#region LoginBtn
		
		/// <summary>
		/// No check is made here; it always goes on to the button-wait phase.
		/// </summary>
		private void CheckKakaoLogin()
		{
			SetPhase(Phase.WaitingKakaoLoginButtonClick);
		}
		
		/// <summary>
		/// Sets no phase, so the status stays Procceessing and nothing more runs until
		/// OnLoginButtonPressed or OnGuestButtonPressed is called.
		/// </summary>
		private void EnableKakaoLoginButton()
		{
			_loginView.SetLoginButtonVisibility(true);
		}
		
        #region ret KakaoLogin
		
		/// <summary>
		/// Runs the online processor chain only when the data check's SaveResult is ordered below
		/// notFoundData. Otherwise the button stays hidden and no phase is set.
		/// </summary>
		public void OnLoginButtonPressed()
		{  
			_loginView.SetLoginButtonVisibility(false);
            OfflineManager.Instance.IsOfflineMode = false;

            // Runs the data-file check in online mode; the next line reads its result from
            // SaveResult.
            OfflineManager.Instance.DataFileChecker(false);

            if (OfflineManager.Instance.SaveResult < OfflineManager.SaveResultCode.notFoundData)
            {
                SetPhase(Phase.ReqCheckVersionProc);
            }
		}

        /// <summary>
        /// Only the first press starts the coroutine. Later presses return until the coroutine
        /// resets the flag half a second later.
        /// </summary>
        public void OnGuestButtonPressed()
        {
            if (!isGameStartButtonPushed)
            {
                isGameStartButtonPushed = true;
            }
            else
            {
                return;
            }
            StartCoroutine(StartCoroutionGameMain());
           
        }

        /// <summary>
        /// Hides the login button and shows a loading popup, then waits 0.5 seconds before entering
        /// OfflineMode. The loading popup stays open until CallOfflineData closes it.
        /// </summary>
        IEnumerator StartCoroutionGameMain()
        {
            _loginView.SetLoginButtonVisibility(false);
            PopupUtil.ShowLoadingPopupTextKey("Login.ConfigLoading");

            yield return new WaitForSeconds(0.5f);
            isGameStartButtonPushed = false;
            SetPhase(Phase.OfflineMode);

        }



		#endregion
		
		#region Kakao Login Request
		
		private void KakaoLogin()
		{
			
		}
		
		/// <summary>
		/// Hides the button and starts the user-info chain at LoadingKakaoLocalUser.
		/// </summary>
		private void OnKakaoLoginResponse(Hashtable result)
		{
			// Close Loading Popup
			_loginView.SetLoginButtonVisibility(false);
			SetPhase(Phase.LoadingKakaoLocalUser);
		}
		
		#endregion
		
		#region Kakao Local User Info Load
		
		/// <summary>
		/// Only shows a loading popup and sets no phase. The chain continues only when
		/// OnKakaoLocalUser is invoked.
		/// </summary>
		private void CallKakaoLocalUser()
		{
			PopupUtil.ShowLoadingPopupTextKey("Login.KakaoLocalUserLoading");
		}
		
		/// <summary>
		/// Moves on to LoadingKakaoFriends, then closes the loading popup.
		/// </summary>
		private void OnKakaoLocalUser(Hashtable hashtable)
		{
			// Close Loading Popup
			SetPhase(Phase.LoadingKakaoFriends);
			GUIController.Instance.CloseEntityPopupExceptTooltip();
		}
		
		#endregion
		
		#region Kakao Friends Load
		
		private void CallkakaoFriends()
		{
			PopupUtil.ShowLoadingPopupTextKey("Login.KakaoFriendsLoading");
		}
		
		/// <summary>
		/// Closes the popup and hands off to the server login request in LoadingUserInfo.
		/// </summary>
		private void OnKakaoFriends(Hashtable result)
		{
			// Close Loading Popup
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			SetPhase(Phase.LoadingUserInfo);
		}
		
		#endregion
		
		#region User Info Load
		
		/// <summary>
		/// Sends the login API request. Its response starts a fixed chain: LoadingFriends, then
		/// LoadingGlobalRanking, then LoadingConfigs, then either the notices or End.
		/// </summary>
		private void CallUserInfoApi()
		{
			ApiManager.Instance.CallApi("login", null, OnUserInfoResponse, OnApiFailed);
			PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
		}
		
		private void OnUserInfoResponse(Hashtable datas)
		{
			// Close Loading Popup
			GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingFriends);
		}
		
	    /// <summary>
	    /// Shared by the join and restore requests. It sends the login request directly rather than
	    /// through a phase, so _phase is left unchanged until OnUserInfoResponse sets
	    /// LoadingFriends.
	    /// </summary>
	    private void OnUserJoinResponse(Hashtable datas)
		{
			// Close Loading Popup
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			CallUserInfoApi();
		}
		
		#endregion

        #region Friend List Api
        /// <summary>
        /// Copies the stored friend ids into an ArrayList for the request parameters. An empty id
        /// list still sends the request.
        /// </summary>
        private void CallFriendListApi()
        {
            List<string> ids = ModelManager.Instance.FriendsStorage.FriendIds;
            Hashtable param = new Hashtable(){
            {"friend_ids", new ArrayList(ids)},
            };
            ApiManager.Instance.CallApi("score_and_friends", param, OnFriendListResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.FriendListLoading");
        }
        #endregion
        #region Config Api
        private void CallConfigApi()
        {
            ApiManager.Instance.CallApi("config", null, OnConfigResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.ConfigLoading");
        }
        #endregion
        #region Join Api
        /// <summary>
        /// Sends an empty parameter table; the reply goes to OnUserJoinResponse, which then calls
        /// the login request.
        /// </summary>
        private void CallJoinApi()
        {
            Hashtable param = new Hashtable();
            ApiManager.Instance.CallApi("join", param, OnUserJoinResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        #endregion
        #region Restore user Api
        /// <summary>
        /// Uses the same empty parameters and response handler as the join request, so a restore
        /// also ends by sending the login request.
        /// </summary>
        private void CallRestoreApi()
        {
            Hashtable param = new Hashtable();

            ApiManager.Instance.CallApi("restore", param, OnUserJoinResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        #endregion
        #region Global Ranking Api
        /// <summary>
        /// Adds nickname and profile image only when user data exists; otherwise the request is
        /// sent with an empty table.
        /// </summary>
        private void CallGlobalRankingApi()
        {
            Hashtable hash = new Hashtable();
            if (ModelManager.Instance.UserDataStorage != null)
            {
                hash.Add("nickname", ModelManager.Instance.UserDataStorage.Nickname);
                hash.Add("profile_image", ModelManager.Instance.UserDataStorage.ProfileImageUrl);
            }
            ApiManager.Instance.CallApi("global_ranking", hash, OnGlobalRankingListResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.GlobalRankingLoading");
        }
        #endregion
        #region Api Response
        private void OnGlobalRankingListResponse(Hashtable datas)
        {
            // Close Loading Popup
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingConfigs);
        }

        private void OnFriendListResponse(Hashtable datas)
        {
            // Close Loading Popup
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingGlobalRanking);
        }

        /// <summary>
        /// Notices come from the gateway response. When there is at least one, showing starts at
        /// index 0, and OpenNoticePopup moves to End after the last one.
        /// </summary>
        private void OnConfigResponse(Hashtable datas)
        {
            // Close Loading Popup
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            if (notices != null && notices.Count > 0)
            {
                _noticeIdx = 0;
                SetPhase(Phase.DisplayingNoticePopup);
            }
            else SetPhase(Phase.End);
        }
        #endregion
        #endregion

        #region End
        /// <summary>
        /// The final step of both the online and offline flows. It marks any loaded user as logged
        /// in and not a guest, then opens a page.
        /// </summary>
        private void ReplaceSceneToMain() // 로딩완료
		{
            CPIManager.Instance.ActionCompleted();
            if (ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.isGuest = false;
                ModelManager.Instance.UserDataStorage.IsLogined = true;
            }
            // The page depends on the bool returned by TutorialManager.setPhaseType: true opens
            // the opening panel, false opens the main panel.
            if (TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.IN_GAME_NORMAL))
            {
			    GUIController.Instance.OpenEntityPage("Page/Opening/OpeningPanel", null);
            }
            else
            {
                GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", null);
            }
        }

		#endregion

        #region Union Billing Init
        //추후 표준결제와 카카오페이 결제등을 시도할 수 없으므로 이 코드는 유니온 빌링을 초기화할 수 없을때 게임을 시작하게 조치해둔 것이다.
        private void CallInitUnionBilling()
        {
            // Success and failure both close the popup and go to End, so the game starts whatever
            // the billing result is.
            PopupUtil.ShowLoadingPopupTextKey("Login.ConfigLoading");
            MarketManager.Instance.InitResult(OnUnionBillingInitSuccess, OnUnionBillingInitFail);
        }

        private void OnUnionBillingInitSuccess()
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.End);
        }

        private void OnUnionBillingInitFail(MarketErrorCode marketErrorCode)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.End);
        }
        #endregion

        #region Guest 
        /// <summary>
        /// Fades out, loads the in-game scene and marks any loaded user as a guest. It sets no
        /// phase, so Update does nothing further.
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

        #region offline
        /// <summary>
        /// Offline entry: the ranking request is sent and the session is marked changed, then
        /// billing init. Unless SaveResult is below notFoundData no phase is set, and the closed popup
        /// leaves the screen idle.
        /// </summary>
        void CallOfflineData()
        {           
            // Offline counterpart of OnLoginButtonPressed: it sets the offline flag and runs the
            // data-file check with true, then reads SaveResult the same way.
            OfflineManager.Instance.IsOfflineMode = true;
            OfflineManager.Instance.DataFileChecker(true);
     
            if (OfflineManager.Instance.SaveResult < OfflineManager.SaveResultCode.notFoundData)
            {
                // Called directly, not as a phase. The flow continues here through UnionBillingInit
                // whether or not the ranking call succeeds.
                CallReqRankingInfoProc();

                ModelManager.Instance.GlobalRankingStorage.OnSaveSessionChanged();

                SetPhase(Phase.UnionBillingInit);
            }
            GUIController.Instance.CloseEntityPopupExceptTooltip();


        }




        #endregion


        #region Offline API

        //프로세서 버전체크 
        void CallReqCheckVersionProc()
        {
            // The client version string must have at least three numeric parts separated by dots.
            // Fewer parts cause IndexOutOfRangeException, and a part that is not a number makes
            // Convert.ToInt32 throw FormatException.
            string[] version = ModelManager.Instance.SettingStorage.Version.Client.Split('.');

            // For a client version of 1.2.3, Height is 1, Middle is 2 and Low is 3.
            Hashtable req = new Hashtable
            {
                { "Height", System.Convert.ToInt32(version[0])},
                { "Middle", System.Convert.ToInt32(version[1])},
                { "Low", System.Convert.ToInt32(version[2])}
            };
            
            ApiManager.Instance.CallApi("ReqCheckVersionProcessor", req, OnCallReqCheckVersionProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.GatewayLoading");
        }
        /// <summary>
        /// After the version check passes, the chain goes straight to the login request.
        /// </summary>
        void OnCallReqCheckVersionProcResponse(Hashtable datas)
        {

            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqLoginProc);
        }


        //프로세서 유저생성  
        void CallReqCreateUserProc()
        {
            // Builds the create-user request from fixed field values plus the current client
            // version. On success the flow moves on to the login request.
            var req = new Hashtable
            {
                { "Type", 0},
                { "VendorID", "DevUser_Test"},
                { "NickName", "DevUser_Test"},
                { "Model", "DevUser_Test_Model"},
                { "PlatForm", "DevUser_Test_Platform"},
                { "ClientVersion", ModelManager.Instance.SettingStorage.Version.Client }
            };

            ApiManager.Instance.CallApi("ReqCreateUserProcessor", req, OnReqCreateUserProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        void OnReqCreateUserProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqLoginProc);

        }


        //프로세서 로그인
        void CallReqLoginProc()
        {
            // Sends the login request with fixed vendor values and a null friend list. On success
            // the chain continues at ReqWeaponInventoryProc, so ReqUserInfoProc and
            // ReqUseableItemInventoryProc are not part of this chain.
            var req = new Hashtable
            {

                { "VendorType", 0},
                { "VendorID", "DevUser_Test"},
                { "NickName", "DevUser_Test"},
                { "FriendVendorList", null},
                { "ClientVersion", ModelManager.Instance.SettingStorage.Version.Client },
            };

            ApiManager.Instance.CallApi("ReqLoginProcessor", req, OnReqLoginProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        void OnReqLoginProcResponse(Hashtable datas)
        {

            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqWeaponInventoryProc); 
        }


        //프로세서 유저 정보
        void CallReqUserInfoProc()
        {
            // Requires UserDataStorage to be set, because its UID is read here. The same holds for
            // each inventory, slot and friend request below.
            var req = new Hashtable
            {
                { "UID", ModelManager.Instance.UserDataStorage.UID},
            };

            ApiManager.Instance.CallApi("ReqUserInfoProcessor", req, OnReqUserInfoProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        void OnReqUserInfoProcResponse(Hashtable datas)
        {

            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqUseableItemInventoryProc);
   
        }


        //프로세서 아이템 인벤토리 정보
        void CallReqUseableItemInventoryProc()
        {
            var req = new Hashtable
            {
                { "UID", ModelManager.Instance.UserDataStorage.UID},
            };

            ApiManager.Instance.CallApi("ReqUseableItemInventoryProcessor", req, OnReqUseableItemInventoryProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        void OnReqUseableItemInventoryProcResponse(Hashtable datas)
        {

            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqWeaponInventoryProc);

        }


        //프로세서 무기 정보
        void CallReqWeaponInventoryProc()
        {
            var req = new Hashtable
            {
                { "UID", ModelManager.Instance.UserDataStorage.UID},
            };

			PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
            ApiManager.Instance.CallApi("ReqWeaponInventoryProcessor", req, OnReqWeaponInventoryProcResponse, OnApiFailed);
        }
        /// <summary>
        /// Chain order after the weapons: characters, then slots, then friends, then ranking.
        /// </summary>
        void OnReqWeaponInventoryProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqCharacterInventoryProc);
        }


        //프로세서 캐릭터 정보
        void CallReqCharacterInventoryProc()
        {
            var req = new Hashtable
            {
                { "UID", ModelManager.Instance.UserDataStorage.UID},
            };

            ApiManager.Instance.CallApi("ReqCharacterInventoryProcessor", req, OnReqCharacterInventoryProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        void OnReqCharacterInventoryProcResponse(Hashtable datas)
        {

            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqSlotProc);

        }


        //프로세서 슬롯 정보
        void CallReqSlotProc()
        {
            var req = new Hashtable
            {
                { "UID", ModelManager.Instance.UserDataStorage.UID},
            };

            ApiManager.Instance.CallApi("ReqSlotProcessor", req, OnReqSlotProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        void OnReqSlotProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqFriendInfoProc);
        }


        //프로세서 프랜드 정보
        void CallReqFriendInfoProc()
        {
            // Asks for the booked friends of all kinds, with Min 0 and Max set to the stored total
            // count minus one.
            var req = new Hashtable
            {
                { "UID", ModelManager.Instance.UserDataStorage.UID},
                { "FriendType", (int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL},
                { "Min", 0},
                { "Max", ModelManager.Instance.UserDataStorage.FriendTotalCount[(int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL]-1},
            };

            ApiManager.Instance.CallApi("ReqFriendInfoProcessor", req, OnReqFriendInfoProcResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        void OnReqFriendInfoProcResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.ReqRankingInfoProc);
        }


        //프로로세 랭킹 정보
        void CallReqRankingInfoProc()
        {
            // The request table starts from CHAPacketInfo.SendPacketInfo() with the user's UID
            // added. It is used both for the optional coupon check and for the ranking update.
            var req = CHAPacketInfo.SendPacketInfo();
            req.Add("UID", ModelManager.Instance.UserDataStorage.UID);
            
            // The coupon check runs only while showCouponCheck is 0. Success stores 1, so later
            // calls skip the request and set showCoupon directly. Failure stores 0, so the check
            // is tried again next time. Both store the current client version.
            if (FxRPlayerPrefs.GetInt("showCouponCheck") == 0)
            {
                
                ApiManager.Instance.CallApi("ReqIsPossibleUsingCouponProcessor", req,
                    delegate (Hashtable datas) { ModelManager.Instance.SettingStorage.showCoupon = true; FxRPlayerPrefs.SetInt("showCouponCheck", 1); FxRPlayerPrefs.SetString("CouponCheck_ver", ModelManager.Instance.SettingStorage.Version.Client); },
                    delegate (int code, string message, Hashtable param) { ModelManager.Instance.SettingStorage.showCoupon = false; FxRPlayerPrefs.SetInt("showCouponCheck", 0); FxRPlayerPrefs.SetString("CouponCheck_ver", ModelManager.Instance.SettingStorage.Version.Client); });
            }
            else ModelManager.Instance.SettingStorage.showCoupon = true;
             
            req.Add("Score", ModelManager.Instance.UserDataStorage.Score);
            // On failure the session is flagged as changed. The success handler goes on to the
            // billing init.
            ApiManager.Instance.CallApi("ReqSetRankingProcessor", req, OnReqRankingInfoProcResponse,
                delegate (int code, string message, Hashtable param) { ModelManager.Instance.GlobalRankingStorage.OnSaveSessionChanged(); });
        }
        /// <summary>
        /// Moves to billing init with no popup to close, because this request opened no loading
        /// popup.
        /// </summary>
        void OnReqRankingInfoProcResponse(Hashtable datas)
        {
            SetPhase(Phase.UnionBillingInit);
        }




        #endregion


        /// <summary>
        /// The only way to move the flow on. Setting the status to Wait makes the next Update run
        /// the new phase's handler once.
        /// </summary>
        private void SetPhase(Phase phase)
		{
			_phase = phase;
			_phaseStatus = PhaseStatus.Wait;
		}
	}
}
