/*
 * Handles the settings screen. Toggles flip a flag in SettingStorage and mirror it onto the view's
 * checkbox, and other buttons open support, nickname, image, unregister and backup popups.
 * Unregistering and both backup directions run behind a loading overlay and call an API whose
 * callbacks close the overlay. Success either clears the local login state and returns to the
 * login page, or ends in an alert. Backup upload moves UserRecord.TryBackUp from 1 to 2 to 0, and
 * a failure sets it back to 0. A static counter on the version label reveals the build commit
 * number after ten touches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using Telreto.FxR.Api;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
	public class SettingController : ControllerBase
	{
		private SettingView settingView;

		//캐시어플리케이션.버전.코드.넘버를 눌렀을 경우에 빌드정보
		private static int buildCommitTouchCount = 0;
		[SerializeField]
		private Texture grbTexture;
		public SettingController()
		{
		}

		// Use this for initialization
		void Start () {
		
		}
		
		public override void Init (EntityMetaData metaData)	
		{
			base.Init(metaData);
			settingView = view as SettingView;
			buildCommitTouchCount = 0;
			
			if(GUIController.Instance != null) GUIController.Instance.IsFocusing = GUIController.FocusTo.Setting;
		}		
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		public void OnEffectButtonPressed()
		{
			// The new value is written, then read back from storage, so the checkbox shows what
			// storage actually holds after the setter runs.
			bool chkBool = ! ModelManager.Instance.SettingStorage.EffectSound;
			ModelManager.Instance.SettingStorage.EffectSound = chkBool;
			chkBool = ModelManager.Instance.SettingStorage.EffectSound;
			settingView.SetIsChecked ("SoundEffect", chkBool);
		}
		
		public void OnMusicButtonPressed()
		{
			bool chkBool = ! ModelManager.Instance.SettingStorage.BGM;
			ModelManager.Instance.SettingStorage.BGM = chkBool;
			chkBool = ModelManager.Instance.SettingStorage.BGM;
			settingView.SetIsChecked ("Bgm", chkBool);
			
		}
		
		public void OnVibrationButtonPressed()
		{
			// When the device cannot vibrate, the press changes nothing and the checkbox stays as
			// it is.
			if(ModelManager.Instance.SettingStorage.IsVibratable())
			{
				bool chkBool = ! ModelManager.Instance.SettingStorage.Vibration;
				ModelManager.Instance.SettingStorage.Vibration = chkBool;
				chkBool = ModelManager.Instance.SettingStorage.Vibration;		
				settingView.SetIsChecked ("Vibration", chkBool);
			}
		}
		
		public void OnPushButtonPressed()
		{
			bool chkBool = ! ModelManager.Instance.SettingStorage.Push;
			ModelManager.Instance.SettingStorage.Push = chkBool;
			chkBool = ModelManager.Instance.SettingStorage.Push;		
			settingView.SetIsChecked ("Push", chkBool);
		}

		public void OnGlobalButtonPressed()
		{
			
		}

		public void OnLowSpecificationButtonPressed()
		{
			// Unlike the other toggles, the checkbox shows the value that was set, not a value
			// read back from storage.
			bool chkBool = ! ModelManager.Instance.SettingStorage.IsLowsSecificationMode;
			ModelManager.Instance.SettingStorage.IsLowsSecificationMode = chkBool;		
			settingView.SetIsChecked ("LowSpecification", chkBool);
		}

		private void CheckPrivacyChange()
		{
			// The value read first is overwritten, so privacy is always forced to Self and the
			// view shows Self.
			UserDataStorage.PrivacyType privacy = ModelManager.Instance.UserDataStorage.Privacy_type;
			ModelManager.Instance.UserDataStorage.Privacy_type = UserDataStorage.PrivacyType.Self;

			privacy = ModelManager.Instance.UserDataStorage.Privacy_type;
			settingView.SetIsChecked ("Global", privacy);
		}

		public void OnCsButtonPressed()
		{
			string url = "http://support.publisher.example/mobile/reception?type=1&opt=1&gamecode=YOUR_GAME_CODE" + 
					   "&p1=" + WWW.EscapeURL(ModelManager.Instance.UserDataStorage.UserId) + 
					   "&p2=" + WWW.EscapeURL(ModelManager.Instance.SettingStorage.Version.Client) + 
					   "&p3=" + WWW.EscapeURL(ModelManager.Instance.SettingStorage.Version.Mobile) + 
					   "&p4=" + WWW.EscapeURL(ModelManager.Instance.SettingStorage.Version.Os_ver);
			OpenURLUtil.OpenURL(url);
		}

		public void OnNickNameSetting()
		{				
			// The nickname popup calls OnNickNameSettingAction on OK, which refreshes the user id
			// shown in the view.
			GUIController.Instance.OpenEntityPopup("Popup/NicknamePopupPanel", new PopupEntityMetaData(){Title = TextManager.Instance["Settings.UserIdSettingAdd.Title"], OkayAction = OnNickNameSettingAction});
		}
		
		public void OnVersionLabelTouch()
		{
			// The first nine touches only count. The tenth touch and every later one show the
			// build commit number, because the counter stays at 9.
			if(buildCommitTouchCount < 9)
			{
				buildCommitTouchCount += 1;
			}
			else if(buildCommitTouchCount == 9)
			{
				settingView.ShowBuildCommitNum();
			}
		}
		
		private void OnNickNameSettingAction()
		{
			settingView.SetuserID();
		}
				
		public void OnLogoutButtonPressed()
		{
			PopupUtil.ShowLoadingOverlayPopupTextKey( "Settings.LogoutLoadingText" );
		}
							
		public void OnStaffButtonPressed()
		{

		}							
		
		public void OnGRBButtonPressed()
		{
			PopupUtil.ShowImagePopup(grbTexture);
		}
		
		public void OnUnregisterButtonPressed()
		{
			// DOUBLE style gives the alert a second button. Only OK reaches OnUnregisterAgree.
			PopupEntityMetaData metaData = new PopupEntityMetaData()
			{
				Title = TextManager.Instance["Settings.UnregisterCheck.Title"],
				Message = TextManager.Instance["Settings.UnregisterCheck.Contents"],
				Style = AlertPopupType.DOUBLE.ToString(),
				OkayAction = OnUnregisterAgree,
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};
			
			GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", metaData);
		}
		
		private void OnUnregisterAgree()
		{
			// The overlay stays up until one of the two callbacks closes it.
			PopupUtil.ShowLoadingOverlayPopupTextKey( "Settings.UnregisterLoadingText" );
			// Sends no request body.
			ApiManager.Instance.CallApi("unregister", null,
				(resp) => { OnApiUnregisterSucceed(resp); },
				(int a, string b, Hashtable c) => { ShowUnregisterFailedPoup(); return; }
			);
		}
		
		private void OnApiUnregisterSucceed(Hashtable resp)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ClearAndOpenLoginPanel();
		}
				
		private void ShowUnregisterFailedPoup()
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			PopupEntityMetaData metaData = new PopupEntityMetaData(){
				Title = TextManager.Instance["Settings.UnregisterFailedPopup.Title"],
				Message = TextManager.Instance["Settings.UnregisterFailedPopup.Contents"],
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};
			
			GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", metaData);
		}
		
		private void ClearAndOpenLoginPanel()
		{
			// Resets the tutorial phase and deletes the stored tutorial progress, terms version
			// and selected friend. It also marks the user as logged out and empties the API cache
			// before opening the login page.
			TutorialManager.Instance.ResetPhase();
			FxRPlayerPrefs.DeleteKey("Tutorial_Progress");
            FxRPlayerPrefs.DeleteKey("termsVer");
			FxRPlayerPrefs.DeleteKey("Selected_Friend");
			ModelManager.Instance.UserDataStorage.IsLogined = false;			
			ApiManager.Instance.Cache.Clear();
			GUIController.Instance.OpenEntityPage("Page/Login/LoginPanel", null);
		}

		private void OnBackUpOutButtonPressed()
		{
			PopupEntityMetaData metaData = new PopupEntityMetaData(){
				Title = TextManager.Instance["Settings.SaveDataOutPop.Title"],
				Message = TextManager.Instance["Settings.SaveDataOutPop.Contents"],
				OkayAction = OnBackUpOutAgree,
				SoundType = SoundType.NORMAL_POPUP.ToString(),
				Style = AlertPopupType.DOUBLE.ToString()
			};
			GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", metaData);
		}

		private void OnCSButtonPressed()
		{
			PopupEntityMetaData metaData = new PopupEntityMetaData(){
				Title = TextManager.Instance["Settings.CSPop.Title"],
				Message = TextManager.Instance["Settings.CSPop.Contents"],
				SoundType = SoundType.NORMAL_POPUP.ToString(),
			};
			GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", metaData);
		}	

		private void OnBackUpOutAgree()
		{
			StartCoroutine( StartCoroutionBackUpOutAgree());
		}

		private IEnumerator StartCoroutionBackUpOutAgree()
		{
			// Yields 0.1 seconds after showing the overlay, so the overlay is displayed before the
			// backup data is built and sent.
			PopupUtil.ShowLoadingOverlayPopupTextKey( "Settings.SaveDataOutText" );
			yield return new WaitForSeconds(0.1f);

			// 1 marks an upload in progress, 2 marks that the server accepted it, and 0 marks
			// finished or failed. The error path resets it to 0.
			ModelManager.Instance.SettingStorage.UserRecord.TryBackUp = 1;

			ApiManager.Instance.CallApi("ReqDataBackUpProcessor", BackupManager.Instance.MakeBackupData(),
			  (datas) =>  { 
					string UID = ModelManager.Instance.UserDataStorage.UID;
					ModelManager.Instance.SettingStorage.UserRecord.TryBackUp = 2;

					GUIController.Instance.CloseEntityAllOverlayPanels();
					BackupManager.Instance.DeleteBackupData();
					// 서버에 압축 파일 올린 이후에 BackupManager.Instance.MakeBackupData()에서 파일을 서버에 올리고 나서 끝마쳐지기 때문에 0으로 셋팅.
					ModelManager.Instance.SettingStorage.UserRecord.TryBackUp = 0;
					// The success alert shows the UID. Its OK opens a second popup whose OK quits
					// the application.
					ModelManager.Instance.SettingStorage.UserRecord.SetAllTutorialComplete();
					PopupUtil.ShowAlertPopup(TextManager.Instance["Settings.SaveDataOutOKPop.Title"], 
											 string.Format( TextManager.Instance["Settings.SaveDataOutOKPop.Contents"] ,UID),
											() => PopupUtil.ShowAlertPopupTextKey("Common.SaveDataBackUpExitPopup", () => {Application.Quit();}));
					// The stored transaction value is logged only in debug builds.
					if(Debug.isDebugBuild)
						Debug.Log("is back up finish : " + FxRPlayerPrefs.GetString("store_transaction" ));
				},
				(code, message, param)=> {
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ModelManager.Instance.SettingStorage.UserRecord.TryBackUp = 0;
					ErrorHandleUtil.ApiErrorHandler(code, message, param);
				}
			); 
		}

		private void OnBackUpInButtonPressed()
		{
			// The restore takes three steps: this confirmation, then the code entry popup, then
			// OnBackUpInAgree, which starts the request.
			PopupEntityMetaData metaData = new PopupEntityMetaData(){
				Title = TextManager.Instance["Settings.SaveDataInPop.Title"],
				Message = TextManager.Instance["Settings.SaveDataInPop.Contents"],
				OkayAction = OnBackUpCodeButtonPressed,
				SoundType = SoundType.NORMAL_POPUP.ToString(),
				Style = AlertPopupType.DOUBLE.ToString()
			};
			GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", metaData);

		}

		private void OnBackUpCodeButtonPressed()
		{
			PopupEntityMetaData metaData = new PopupEntityMetaData(){
				Title = TextManager.Instance["Settings.SaveDataInNumberPop.Title"],
				Message = TextManager.Instance["Settings.SaveDataInNumberPop.Contents"],
				OkayAction = OnBackUpInAgree,
				SoundType = SoundType.NORMAL_POPUP.ToString(),
				Style = AlertPopupType.DOUBLE.ToString()
			};
			GUIController.Instance.OpenEntityPopup("Popup/BackUpCodePopupPanel", metaData);
		}

		private void OnBackUpInAgree()
		{
			StartCoroutine(StartCoroutionOnBackUpInAgree());
		}

		private IEnumerator StartCoroutionOnBackUpInAgree()
		{
			PopupUtil.ShowLoadingOverlayPopupTextKey( "Settings.SaveDataInText" );
			yield return new WaitForSeconds(0.1f);
			
			// A blank code closes the overlay and shows a failure alert that includes this user's
			// own UID, and no request is sent.
			if( ! CheckInputCode( BackupManager.Instance.InputCode))
			{
				GUIController.Instance.CloseEntityAllOverlayPanels();
				PopupUtil.ShowAlertPopup(TextManager.Instance["Settings.SaveDataInNumberFailedPop.Title"], 
										 string.Format( TextManager.Instance["Settings.SaveDataInNumberFailedPop.Contents"],ModelManager.Instance.UserDataStorage.UID ), null);
			}
			else
			{
				Hashtable req = new Hashtable();
				// The entered code is sent as OldUID.
				req.Add("OldUID", BackupManager.Instance.InputCode);

				ApiManager.Instance.CallApi("ReqGetBackUpDataProcessor", req,
					(datas) =>  { 
						ModelManager.Instance.SettingStorage.UserRecord.SetAllTutorialComplete();

						GUIController.Instance.CloseEntityAllOverlayPanels();
						PopupUtil.ShowAlertPopup(TextManager.Instance["Settings.SaveDataInsucceedPop.Title"], 
												 TextManager.Instance["Settings.SaveDataInsucceedPop.Contents"],
												 ()=>{
													// After the success alert is dismissed, a second
													// alert reports the summon-stone conversion counts,
													// but only when IsSummonStoneToMoney is set.
													if(OfflineManager.Instance.IsSummonStoneToMoney)
													{
														string title = TextManager.Instance["Error.SummonStoneTransformPopup.Title"];
														string contents = string.Format(TextManager.Instance["Error.SummonStoneTransformPopup.Contents"],OfflineManager.Instance.SummonStoneRubyCount , OfflineManager.Instance.SummonStoneRubyToRuby , OfflineManager.Instance.SummonStoneGoldCount,OfflineManager.Instance.SummonStoneGoldToCrystal);
														PopupUtil.ShowAlertPopup(title,contents);
													}
												 });

						
					},
					(code, message, param)=> {
						GUIController.Instance.CloseEntityAllOverlayPanels();					
						ErrorHandleUtil.ApiErrorHandler(code, message, param);
					}
				); 
			}
		}

		private bool CheckInputCode(string code)
		{
			// Only spaces are trimmed, so a code made only of spaces is rejected while a code
			// containing a tab or a newline passes.
			if(code.Trim(' ').Length == 0)
			{
				return false;
			}
			return true;
		}
	}
}
