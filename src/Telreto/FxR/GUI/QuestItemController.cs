/*
 * Drives one row of the quest and achievement list: it fills a QuestItemView with the quest's
 * averaged progress and a countdown to its due time, and sends refresh, reward-claim and
 * instant-complete requests to the server. Init must run first, since it binds questItemView and
 * subscribes SetDateType to the quest storage's QuestRefreshTimeChanged event. SetItemInfo then
 * stores the quest and its due timestamp, which the countdown and the button handlers read. On a
 * successful request the row's view is refilled and the parent QuestController is told the list
 * changed; on failure overlays are closed and the error is handed to ErrorHandleUtil.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using System;

namespace Telreto.FxR.GUI
{
	public class QuestItemController : ControllerBase 
	{	
		/// <summary>
		/// Holds the quest's due time as an absolute Unix timestamp, not a remaining duration;
		/// SetDateType subtracts the current time from it on each call.
		/// </summary>
		private double remainTime;
		
		private QuestItemView questItemView;
		
		private QuestContainer questToUse;

		private int count;

		private int instantlyCompletePrice;
		
		public QuestContainer QuestToUse { get { return questToUse; } }

		public int Count { get { return count; } set { count = value; } }

		public int InstantlyCompletePrice { get { return instantlyCompletePrice; } }

		/// <summary>
		/// Subscribes only when QuestStorage already exists, so a row initialised before the
		/// storage never gets refresh-time updates.
		/// </summary>
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			
			questItemView = view as QuestItemView;

			if(ModelManager.Instance.QuestStorage != null)
			{
				ModelManager.Instance.QuestStorage.QuestRefreshTimeChanged += SetDateType;
			}
		}

		/// <summary>
		/// Unsubscribes on destroy so the storage event does not call SetDateType on a destroyed
		/// row.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if(ModelManager.Instance.QuestStorage != null)
			{
				ModelManager.Instance.QuestStorage.QuestRefreshTimeChanged -= SetDateType;
			}
		}

		/// <summary>
		/// Does nothing at all when the view is not a QuestItemView, so questToUse and remainTime
		/// then keep their previous values.
		/// </summary>
		public void SetItemInfo(QuestContainer questContainerToUse, QuestController.QuestTapType _tapType)
		{
			if(questItemView != null)
			{
				settingProgress(questContainerToUse);
				
				remainTime = questContainerToUse.timeStampDuedate;
				
				questItemView.SetItemInfo(questContainerToUse, _tapType);	

				SetDateType();
				
				questToUse = questContainerToUse;
			}
		}

		/// <summary>
		/// Shows only the largest matching unit: a gap of 1 day 3 hours shows "1" as days, and a
		/// gap of 0 hours 45 minutes shows "45" as minutes. A due time already passed gives
		/// negative components, so no branch runs and the view keeps its last text.
		/// </summary>
		private void SetDateType()
		{	
			double targetTime = remainTime;
			
			if(targetTime > 0)
			{
				double currentTime = TimeUtil.UnixTimeNow();
				
				TimeSpan timeGap = UnixTimeStampToDateTime(targetTime) - UnixTimeStampToDateTime(currentTime);

				if (timeGap.Days > 0)
				{
					questItemView.SetDateDayType(timeGap.Days.ToString());
				}
				else if(timeGap.Hours > 0 && timeGap.Minutes > 0)
				{
					questItemView.SetDateType(timeGap.Hours.ToString(), timeGap.Minutes.ToString());
				}
				else if (timeGap.Hours == 0 && timeGap.Minutes > 0)
				{
					questItemView.SetDateMinuteType(timeGap.Minutes.ToString());
				}
				else if (timeGap.Hours == 0 && timeGap.Minutes == 0 && timeGap.Seconds > 0)
				{
					questItemView.SetDateTypeSecond(timeGap.Seconds.ToString()); 
				}
			}
		}
		
		/// <summary>
		/// Both timestamps go through the same conversion, so the local-time offset cancels out in
		/// the subtraction in SetDateType.
		/// </summary>
		private static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
		{    
		    System.DateTime dateTime = new System.DateTime(1970,1,1,0,0,0,0);
		    dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
		    return dateTime; 
		}
		
		/// <summary>
		/// Averages the per-objective completion fractions, each capped at 1: objectives at 5/10
		/// and 3/2 give 0.5 + 1.0, so the bar is set to 1.5 / 2 = 0.75.
		/// </summary>
		private void settingProgress(QuestContainer questContainerToUse)
		{
			float tProgressValue = 0;
			
			int objectiveCnt = questContainerToUse.QuestProgress.Count;
			
			foreach(KeyValuePair<QuestObjectiveType, SecureInt64> pair in questContainerToUse.QuestProgress)
			{
				long pValueAchive = pair.Value.Value;
				
				long pValueTarget = questContainerToUse.Objective[pair.Key].TargetValue;
				
				if (pValueAchive > pValueTarget) {
					pValueAchive = pValueTarget;
				}
				// An objective with a zero target would divide by zero, so it counts as 1/1 when
				// the whole quest is marked completed and 0/1 otherwise.
				if (pValueAchive == pValueTarget && pValueTarget == 0) {
					if (questContainerToUse.ProgressCompleted) {
						pValueAchive = 1;
						pValueTarget = 1;
					} else {
						pValueAchive = 0;
						pValueTarget = 1;
					}
				}

				float progressValue = (float)pValueAchive / (float)pValueTarget;
				
				tProgressValue += progressValue;
			}

			questItemView.setProgressBarValue(tProgressValue / objectiveCnt);
		}
		

		#region Button Events
		
		/// <summary>
		/// Inserts the price text of the "quest_renewal" shop product into the confirmation
		/// message; only the OK button goes on to sendRefresh.
		/// </summary>
		private void onRefreshButtonPressed()
		{
			string productPrice = string.Format(TextManager.Instance["Quest.Contents"], ModelManager.Instance.ShopStorage.QuestChangeProducts["quest_renewal"].PriceText);
			string title = TextManager.Instance["Quest.Title"];
			
			PopupUtil.ShowAlertPopupOKCancel(title, productPrice, sendRefresh);
		}
		
		private void sendRefresh()
		{
			var currentSelectItem = ModelManager.Instance.ShopStorage.QuestChangeProducts["quest_renewal"];
			
			PopupUtil.ShowLoadingOverlayPopupText(string.Format(TextManager.Instance["Quest.TryQuestRefresh"]));
			
			// On success this handler only closes the loading overlay and does not refresh the row
			// itself.
			ApiManager.Instance.CallApi("ReqGetQuestRefreshPrecessor",
				new Hashtable() 
				{
					{"UID", ModelManager.Instance.UserDataStorage.UID},
					{"Ruby", OfflineManager.Instance.Ruby}, 
					{"ProductIdx", currentSelectItem.ProductIdx},
					{"QuestIdx", questToUse.Quest_id}
				},
				(Hashtable datas) =>
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
				},
				(code, message, param) =>
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
			
					// Code 206 is reported as not enough ruby instead of going to the generic
					// error handler.
					if (code == 206)
					{
						ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
						return;
					}
					
					ErrorHandleUtil.ApiErrorHandler(code, message: message, param: param);
				});
		}
		
		private void OnSucceedButtonPressed()
		{
			var quest = ModelManager.Instance.QuestStorage.QuestDictionary;
			
			PopupUtil.ShowLoadingOverlayPopupText(string.Format(TextManager.Instance["Quest.TryQuestSucceed"]));

			// Checks capacity before contacting the server: a character or weapon reward with that
			// inventory already full aborts the claim and shows error 212, whose callback opens
			// the inventory expansion for that type.
			foreach (var reward in questToUse.Rewards)
			{
				var data = reward.Key	;

				if (data.rewardType == RewardType.item)
				{
					
					if (data.inventoryType == InventoryType.character)
					{
						if (ModelManager.Instance.InventoryStorage.Actors.Count >= ModelManager.Instance.InventoryStorage.MaxActor)
						{
							GUIController.Instance.CloseEntityAllOverlayPanels();
							
							ErrorHandleUtil.ApiErrorHandler(212, callback: () =>
							{
								PageInfoUtil.InventoryAdd(InventoryType.character);
							});
							
							return;
						}
					}
					else if (data.inventoryType == InventoryType.weapon)
					{
						if (ModelManager.Instance.InventoryStorage.Weapons.Count >= ModelManager.Instance.InventoryStorage.MaxWeapon)
						{
							GUIController.Instance.CloseEntityAllOverlayPanels();
							
							ErrorHandleUtil.ApiErrorHandler(212, callback: () =>
							{
								PageInfoUtil.InventoryAdd(InventoryType.weapon);
							});
							
							return;
						}
					}
				}				
			}
			

			ApiManager.Instance.CallApi("ReqGetQuestRewardPrecessor",
				new Hashtable() 
				{
					{"QuestIdx", questToUse.Quest_id},
					{"QuestType", questToUse.Type},
					{"Ruby", OfflineManager.Instance.Ruby}
				},
				(Hashtable datas) =>
				{
					var questController = transform.root.GetComponentInChildren<QuestController>();
					
					if(questToUse != null)
					{
						questItemView.SetItemInfo(questToUse, questToUse.Type == QuestType.Quest ? QuestController.QuestTapType.TapQuest : QuestController.QuestTapType.TapAchievement);
					}
					
					#region 튜토리얼
					// Advances the tutorial only for a normal quest while the tutorial is at phase
					// 0 of its result step.
					if(questToUse.Type == QuestType.Quest && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.RESULT && TutorialManager.Instance.currentPhase == 0)
					{	
						TutorialManager.Instance.NewNextPhase();
						TutorialManager.Instance.tutorialCall_phase = TutorialManager.TutorialPhase.RESULT;
					}
					#endregion
					
					// Passes true after a claimed reward; the instant-complete path passes false.
					questController.OnItemListChanged(true);
					
					GUIController.Instance.CloseEntityAllOverlayPanels();
				},
				(code, message, param) =>
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ErrorHandleUtil.ApiErrorHandler(code, message: message, param: param);
			});
		}

		private void OnInstantlyCompleteButtonPressed()
		{
			// Looks up the instant-complete product by the quest's ProductId, and its price is
			// shown in the popup. The request is sent only when the popup is confirmed.
			var instantlyCompleteProduct = ModelManager.Instance.ShopStorage.AchievementCompleteProducts[questToUse.ProductId];
			
			var title = TextManager.Instance["Quest.FastAchievementPopup.Title"];
			var contents = TextManager.Instance["Quest.FastAchievementPopup.Contents"];
			
			PopupUtil.ShowCustomPopup(title, contents, " x " + instantlyCompleteProduct.Price.ToString(), () =>
			{
				ApiManager.Instance.CallApi("ReqAchievementInstantlyCompletePrecessor",
					new Hashtable() 
					{
					{"ProductIdx", instantlyCompleteProduct.ProductIdx},
					{"QuestIdx", questToUse.Quest_id},
					{"QuestType", questToUse.Type},
					{"Ruby", OfflineManager.Instance.Ruby}
					},
					(Hashtable datas) =>
					{
						var questController = transform.root.GetComponentInChildren<QuestController>();
						
						if(questToUse != null)
						{
							questItemView.SetItemInfo(questToUse, questToUse.Type == QuestType.Quest ? QuestController.QuestTapType.TapQuest : QuestController.QuestTapType.TapAchievement);
						}
						
						questController.OnItemListChanged(false);
						
						GUIController.Instance.CloseEntityAllOverlayPanels();
					},
					(code, message, param) =>
					{
						GUIController.Instance.CloseEntityAllOverlayPanels();
						
						// Here code 206 is reported as not enough crystal, unlike the ruby message
						// used for a refresh.
						if (code == 206)
						{
							ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
							return;
						}
						
						ErrorHandleUtil.ApiErrorHandler(code, message: message, param: param);
					});
			});
		}
		#endregion
	}
} // namespace Telreto
