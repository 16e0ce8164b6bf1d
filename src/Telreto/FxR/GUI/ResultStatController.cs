/*
 * Drives the game-result screen. On Init it compares the finished run's kill, combo, ruby,
 * distance and total scores with the stored records, writes back any record that was beaten and
 * marks it in the view's Newer map, then adds the run to the cumulative totals and fills the
 * view's labels. Each button goes through the same gate: nothing runs before isEnabled is set, a
 * press made while results are still being revealed shows them all at once and delays the action
 * by one second, and a per-action flag blocks repeat presses. Actions return to the main page,
 * restart through a chain of info loads, or open Weibo or WeChat share popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Api;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
	public class ResultStatController : ControllerBase
	{
		/// <summary>
		/// Set at the start of EnablerCoroutine; until then every press handler returns without
		/// doing anything.
		/// </summary>
		private bool isEnabled = false;
		/// <summary>
		/// False while the result reveal may still be running. The first press flips it through
		/// checkClicked, and EnablerCoroutine sets it after 9 seconds, so later presses act at
		/// once.
		/// </summary>
		private bool isClicked = false;
		public bool CheckHighScore = false;
		private bool isClicked_Close = false;
		private bool isClicked_HellReStart = false;
		private bool isClicked_NormalReStart = false;
		private bool isClicked_weiboOpen = false;
		private bool isClicked_wechatOpen = false;
		/// <summary>
		/// Hold the record values as they stood before this run, captured in Newing before any
		/// record is overwritten. prvDistance is kept in tenths and prvCombo divided by 1000.
		/// </summary>
		public int prvScore;
		public int prvRuby;
		public int prvKill;
		public int prvCombo;
		public int prvDistance;
		private ResultStatView resultStatView;
		public ResultStatController()
		{
			isClicked = false;
		}

		public override void Init (EntityMetaData metaData)
		{
			// The view is read before base.Init because Newing, which runs before base.Init,
			// already writes into resultStatView.
			resultStatView = view as ResultStatView;
			
			if(GUIController.Instance != null) GUIController.Instance.IsFocusing = GUIController.FocusTo.Result;

			// Newing needs all three storages and a current result; without a result, no record is
			// compared or marked as new.
			if(ModelManager.Instance.UserDataStorage != null && ModelManager.Instance.SettingStorage != null && ModelManager.Instance.GamePlayStorage != null)
				if(ModelManager.Instance.GamePlayStorage.CurrentGameResult != null)
					Newing();

			base.Init(metaData);
			// Runs after Newing has filled Newer with the beaten records and before InitValues
			// adds this run to the cumulative totals.
			resultStatView.SetPreCumulScores();

			StartCoroutine(EnablerCoroutine());
			InitValues();
		}

		private void InitValues()
		{
			if(ModelManager.Instance.UserDataStorage != null && ModelManager.Instance.SettingStorage != null && ModelManager.Instance.GamePlayStorage != null)
			{
				if(ModelManager.Instance.GamePlayStorage.CurrentGameResult != null)
				{
					StoreUserRecords();
					resultStatView.SetTopScores();
					resultStatView.SetMiddleAndBottomScores();
					resultStatView.SetStableBotScores();
				}

				// Runs even when there is no current result. The friend prompt depends only on the
				// selected friend id.
				string userId = ModelManager.Instance.SettingStorage.SelectedFriend;
				FriendModel friend = ModelManager.Instance.FriendsStorage[userId];

				// The prompt appears only when the selected friend's id starts with "T4". When OK
				// is pressed, the friend is looked up again by the selected id at that moment.
				if(!userId.Substring(0,2).Equals("T" + 3) && userId.Substring(0,2).Equals("T" + 4))
				{
					FriendModel friendTemp = ModelManager.Instance.FriendsStorage[ModelManager.Instance.SettingStorage.SelectedFriend];
					string contents = string.Empty;
					if(friendTemp != null)
					{
						contents = string.Format(TextManager.Instance["GameResult.PartyFriendAddMessage.Contents"], friendTemp.Name);
					}
					string title = TextManager.Instance["GameResult.PartyFriendAddMessage.Title"];
					PopupUtil.ShowAlertPopupOKCancel(title, contents, delegate() {
						SendFriendAdd(ModelManager.Instance.FriendsStorage[ModelManager.Instance.SettingStorage.SelectedFriend]);
					});
				}
			}
		}
				
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		IEnumerator EnablerCoroutine()
		{
			// Set before the first yield, so presses are accepted as soon as Init has started this
			// coroutine.
			isEnabled = true;
			yield return new WaitForSeconds(9.0f);
			isClicked = true;
		}

		private void StoreUserRecords()
		{
			if(ModelManager.Instance.GamePlayStorage != null)
			{
				if(ModelManager.Instance.GamePlayStorage.CurrentGameResult != null)
				{
					// The hell totals store distance divided by 10 and the normal totals store it
					// in full. For example, a distance of 1234 adds 123 in hell mode and 1234
					// otherwise.
					if (ModelManager.Instance.SettingStorage.hellModeActive)
					{
						ModelManager.Instance.SettingStorage.UserRecord.CumulRuby_hell += (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore;
						ModelManager.Instance.SettingStorage.UserRecord.Cumuldistance_hell += (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore / 10;
						ModelManager.Instance.SettingStorage.UserRecord.Cumulkill_hell += (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.killScore;

					}
					else
					{
						ModelManager.Instance.SettingStorage.UserRecord.CumulRuby += (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore;
						ModelManager.Instance.SettingStorage.UserRecord.Cumuldistance += (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore;
						ModelManager.Instance.SettingStorage.UserRecord.Cumulkill += (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.killScore;

					}
				}
			}
		}

		/// <summary>
		/// Compares each score of the run with its mode's record and reads the records from
		/// UserRecord. A beaten record is overwritten and flagged in Newer. The total score is
		/// compared with UserDataStorage.PrevScore and, when matched or beaten, sets
		/// CheckHighScore.
		/// </summary>
		private void Newing()
		{
			resultStatView.SetMultiplicationLable(ModelManager.Instance.SettingStorage.hellModeActive);

			int killScore = (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.killScore;
			int distanceScore = (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore;
			int comboScore = (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.comboScore;
			int rubyScore = (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore;
			int totalScore = (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.totalScore;
			long prevScore = ModelManager.Instance.UserDataStorage.PrevScore;
	
			if (ModelManager.Instance.SettingStorage.hellModeActive)
			{
				long prevKill_HighScore		= ModelManager.Instance.SettingStorage.UserRecord.Highkill_hell;
				long prevCombo_HighScore 	= ModelManager.Instance.SettingStorage.UserRecord.Highcombo_hell;
				long prevRuby_HighScore		= ModelManager.Instance.SettingStorage.UserRecord.Highruby_hell;
				long prevDistance_HighScore	= ModelManager.Instance.SettingStorage.UserRecord.Highdistance_hell;
				
				// Distance is compared in tenths. With a run of 1234 and a record of 1200, the
				// check is 123 > 120, and the new record stored is 1230, so the last digit is
				// dropped.
				prevDistance_HighScore /= (long)10.0f;
				distanceScore /= 10;
				

				prvKill = (int) prevKill_HighScore;
				if(killScore > prevKill_HighScore) {
					ModelManager.Instance.SettingStorage.UserRecord.Highkill_hell = killScore;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Kill, true);
				}

				// The cast applies before the division, so a stored 25300 gives prvCombo 25. The
				// comparison below uses the undivided record.
				prvCombo = (int) prevCombo_HighScore/1000;
				if(comboScore > prevCombo_HighScore) {
					ModelManager.Instance.SettingStorage.UserRecord.Highcombo_hell = comboScore;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Combo, true);
				}
				
				prvRuby = (int) prevRuby_HighScore;
				if(rubyScore > prevRuby_HighScore) {
					ModelManager.Instance.SettingStorage.UserRecord.Highruby_hell = rubyScore;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Ruby, true);
				}
				
				prvDistance = (int) prevDistance_HighScore;
				if(distanceScore > prevDistance_HighScore) {
					ModelManager.Instance.SettingStorage.UserRecord.Highdistance_hell = distanceScore*10;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Distance, true);
				}
			}
			else
			{
				long prevKill_HighScore		= ModelManager.Instance.SettingStorage.UserRecord.Highkill;
				long prevCombo_HighScore 	= ModelManager.Instance.SettingStorage.UserRecord.Highcombo;
				long prevRuby_HighScore		= ModelManager.Instance.SettingStorage.UserRecord.Highruby;
				long prevDistance_HighScore	= ModelManager.Instance.SettingStorage.UserRecord.Highdistance;

				prevDistance_HighScore /= (long)10.0f;
				distanceScore /= 10;


				prvKill = (int) prevKill_HighScore;
				if(killScore > prevKill_HighScore) {
					ModelManager.Instance.SettingStorage.UserRecord.Highkill = killScore;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Kill, true);
				}

				prvCombo = (int) prevCombo_HighScore/1000;
				if(comboScore > prevCombo_HighScore) {
					ModelManager.Instance.SettingStorage.UserRecord.Highcombo = comboScore;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Combo, true);
				}
				
				prvRuby = (int) prevRuby_HighScore;
				if(rubyScore > prevRuby_HighScore) {
					ModelManager.Instance.SettingStorage.UserRecord.Highruby = rubyScore;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Ruby, true);
				}
				
				prvDistance = (int) prevDistance_HighScore;
				if(distanceScore > prevDistance_HighScore) {
					ModelManager.Instance.SettingStorage.UserRecord.Highdistance = distanceScore*10;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Distance, true);
				}

			}

			prvScore = (int) prevScore;
			// Uses >=, so a total equal to the previous best also counts as a new high score.
			if(totalScore >= prevScore) {
				CheckHighScore = true;
				ModelManager.Instance.UserDataStorage.Score = totalScore;
				resultStatView.Newer.Add(ResultStatView.ScoreType.Score, true);
			}
		}

		private void OnRenewKill()
		{
			resultStatView.SetNew(ResultStatView.ScoreType.Kill);
		}

		private void OnRenewCombo()
		{
			resultStatView.SetNew(ResultStatView.ScoreType.Combo);
		}

		private void OnRenewDistance()
		{
			resultStatView.SetNew(ResultStatView.ScoreType.Distance);
		}

		private void OnRenewScore()
		{
			resultStatView.SetNew(ResultStatView.ScoreType.Score);
		}

		private void OnRenewRuby()
		{
			resultStatView.SetNew(ResultStatView.ScoreType.Ruby);
		}

		/// <summary>
		/// The first call reveals every result at once and returns false. Callers then wait one
		/// second so the revealed results can be seen. Every later call returns true.
		/// </summary>
		private bool checkClicked()
		{
			if(isClicked == false)
			{
				isClicked = true;
				resultStatView.SkipAndShowImmediately();
				return false;
			}
			return true;
		}

		IEnumerator CloseCoroutine(float dly)
		{
			// Never cleared, so closing can start only once for this controller.
			isClicked_Close = true;
			yield return new WaitForSeconds(dly);
			GUIController.Instance.CloseEntityAllPopups();
			GUIController.Instance.OpenEntityPage( "Page/Main/MainPanel", new PopupEntityMetaData(){ConfigData="result"} );
		}

		IEnumerator ReStartCoroutine(float dly)
		{
			// Both flags are set, so either restart button blocks the other until the load chain
			// finishes.
			isClicked_HellReStart = true;
			isClicked_NormalReStart = true;
			yield return new WaitForSeconds(dly);
			// Loads the recommend info, then the "coolrefresh" shop info, then the "item" shop
			// info. Only the innermost callback switches pages and clears the flags.
			PageInfoUtil.LoadRecommendInfo( () => PageInfoUtil.LoadShopInfo( "coolrefresh", () => PageInfoUtil.LoadShopInfo( "item", delegate()
            {   
                GUIController.Instance.CloseEntityAllPopups();
                // 상점에서 reStart 체크된 텀이 지나서 다시는 표시되지 않는 문제로 초기화 시킴.
                if (FxRPlayerPrefs.GetInt("PackageShopOpenCheckCount") >= 5)
                {
                    FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", 4);
                }
                // Set before the main page opens with the "restart" config and the ready popup is
                // shown on top of it.
                TutorialManager.Instance.tutorialBlock = true;
				GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", new PopupEntityMetaData(){ConfigData="restart"});
				GUIController.Instance.OpenEntityPopup( "Popup/ReadyPopup/ReadyPopupPanel", new PopupEntityMetaData(){Title=TextManager.Instance["GamePlay.StableLabels.Title"]} );
				isClicked_HellReStart = false;
				isClicked_NormalReStart = false;
			})),3 );
		}

		IEnumerator OpenWeiboCoroutine(float dly)
		{
			isClicked_weiboOpen = true;
			yield return new WaitForSeconds(dly);
			// The loading overlay stays up until WeiboReturn closes it when the install check
			// answers.
			PopupUtil.ShowLoadingOverlayPopupTextKey("Login.ConfigLoading");
			WeiboManager.Instance.GetWeiboInstalled(WeiboReturn);
		}

		/// <summary>
		/// Shows the send prompt when Weibo is installed and the install prompt otherwise, then
		/// allows another press.
		/// </summary>
		void WeiboReturn(bool ret)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if(ret)
				PopupUtil.ShowAlertPopupOKCancel("GameResult.WeiboPopup",WeiboSendMessage);
			else
				PopupUtil.ShowAlertPopupOKCancel("GameResult.WeiboPopup2",WeiboInstall);

			isClicked_weiboOpen = false;
		}

		IEnumerator OpenWeChatCoroutine(float dly)
		{
            isClicked_wechatOpen = true;
            yield return new WaitForSeconds(dly);
            // Checked without waiting, so the flag is cleared in the same step. If WeChat is
            // missing, only an informational popup appears.
            if (WeiboManager.Instance.GetWeChatInstalled())
            {
                PopupUtil.ShowAlertPopupOKCancel("GameResult.WeChatPopup", WeChatSendMessage);
            }
            else
            {
                PopupUtil.ShowAlertPopupTextKey("GameResult.WeChatPopup2");
            }
            isClicked_wechatOpen = false;
		}

		/// <summary>
		/// Only reveals the results; it starts no action.
		/// </summary>
		public void OnPopupPressed()
		{
			if(isEnabled==false) return;
			checkClicked();
		}

		/// <summary>
		/// Shares the pattern of the handlers below: duplicate guard, enable guard, then no delay
		/// if results were already shown, or a one-second delay after revealing them now.
		/// </summary>
		public void OnCancelPressed()
		{
			if(isClicked_Close==true) return;
			if(isEnabled==false) return;
			if(checkClicked())
			{
				StartCoroutine(CloseCoroutine(0.0f));
			}
			else
			{
				StartCoroutine(CloseCoroutine(1.0f));
			}
		}

		public void OnHellReStartPressed()
		{
			if(isClicked_HellReStart==true) return;
			if(isEnabled==false) return;
			if(checkClicked())
			{
				StartCoroutine(ReStartCoroutine(0.0f));
			}
			else
			{
				StartCoroutine(ReStartCoroutine(1.0f));
			}
		}

		public void OnNormalReStartPressed()
		{
			if(isClicked_NormalReStart==true) return;
			if(isEnabled==false) return;
			if(checkClicked())
			{
				StartCoroutine(ReStartCoroutine(0.0f));
			}
			else
			{
				StartCoroutine(ReStartCoroutine(1.0f));
			}
		}

		public void OnWeiboPressed()
		{
			if(isClicked_weiboOpen==true) return;
			if(isEnabled==false) return;
			if(checkClicked())
			{
				StartCoroutine(OpenWeiboCoroutine(0.0f));
			}
			else
			{
				StartCoroutine(OpenWeiboCoroutine(1.0f));
			}
		}

		public void OnWeChatPressed()
		{
			if(isClicked_wechatOpen==true) return;
			if(isEnabled==false) return;
			if(checkClicked())
			{
				StartCoroutine(OpenWeChatCoroutine(0.0f));
			}
			else
			{
				StartCoroutine(OpenWeChatCoroutine(1.0f));
			}
		}

		private void SendFriendAdd(FriendModel friendModelToUse)
		{
			if(friendModelToUse != null)
			{
				// FriendUID is the part of UserId after the first '_' parsed as a 64-bit integer,
				// so "X_123" sends 123.
				Hashtable req = new Hashtable() {
                    {"FriendUID", System.Convert.ToInt64(friendModelToUse.UserId.Split('_')[1])},
					{"UID", ModelManager.Instance.UserDataStorage.UID},
				};
				
				// On success, a popup names the friend. Errors go to the shared API error handler.
				ApiManager.Instance.CallApi("ReqInvitFriendProcessor", req,
				(datas) =>
				{
					PopupUtil.ShowAlertPopup(TextManager.Instance["GameResult.sendFriendAddMessageSucceed.Title"], string.Format(TextManager.Instance["GameResult.sendFriendAddMessageSucceed.Contents"], friendModelToUse.Name));
				},
				(code, message, param) =>
				{
					ErrorHandleUtil.ApiErrorHandler(code, message, param);
				}
				);
			}
		}

		/// <summary>
		/// Uses the NPC friend list in offline mode and the real list otherwise. Selects the first
		/// friend who is ApSendable or whose id starts with "T3". If no friend matches, the
		/// selection is left unchanged.
		/// </summary>
		private void SetLatestFriend()
		{
			List<FriendModel> friends = null;
			if(OfflineManager.Instance.IsOfflineMode)
			{
				friends = ModelManager.Instance.FriendsStorage.getNpcFriend(false);
			}
			else
			{
				friends = ModelManager.Instance.FriendsStorage.Friends;
			}
			foreach(var friend in friends)
			{
				if(friend.ApSendable || friend.UserId.Substring(0,2).Equals("T" + 3))
				{
					ModelManager.Instance.SettingStorage.SelectedFriend = friend.UserId;
					break;
				}
			}
		}

		private void OnSendPresentPointSucceed(Hashtable datas)
		{
			// Reselects the friend before closing the overlays and showing the success alert.
			SetLatestFriend();
			GUIController.Instance.CloseEntityAllOverlayPanels();
			PopupUtil.ShowAlertPopupTextKey("GameResult.SendKakaoMessageSucceed");
		}

		private void WeiboInstall()
		{
			Application.OpenURL("http://app.sina.cn/appdetail.php?appID=84560");
		}

		private void WeiboSendMessage()
		{
			// The share text is the localized template filled with the view's CumulatedScore.
			string msg = string.Format(TextManager.Instance["Weibo.WeiboLable"],resultStatView.CumulatedScore);
			WeiboManager.Instance.WeiboSendMessage(msg);
		}

		private void WeChatSendMessage()
		{
            WeiboManager.Instance.WeChatSendMessage();
		}


	}
}
