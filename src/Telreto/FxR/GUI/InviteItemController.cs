/*
 * One row of the invite list: it holds the SMS invite model shown in its view and drives the
 * send-and-reward sequence for that number. The invite button opens an OK/Cancel popup. On OK, if
 * the invited count is below the maximum, the number becomes the storage's current send number and
 * is handed to the SMS manager. When the list controller later sees a finished send, it calls
 * OnSMSReceiveMessage, which appends that number to the invite file, raises the invited count,
 * applies a currency reward to the API cache and saves today's date.
 */
using UnityEngine;
using System.Collections;
using System;
using Telreto.FileSystem;

namespace Telreto.FxR.GUI
{
	public class InviteItemController : ControllerBase, ItemControllerBase
	{
		//	pre-warmed reference
		private InviteItemView inviteItemView;
				
		//	constructors
		public InviteItemController() : base()
		{

		}
		
		SMSInviteModel smsInviteModelToUse;
	
		//	properties
		public SMSInviteModel SMSInviteModelToUse {
			get {
				return smsInviteModelToUse;
			}
		}
	
		int count = 0;
		public int Count {
			get {
				return count;
			}
			set  {
				count = value;	
			}
		}
		
		//	pre-warming
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
		
			inviteItemView = view as InviteItemView;
		
		}

		/// <summary>
		/// The model is stored only when the view was found in Init; otherwise the row keeps its
		/// previous model.
		/// </summary>
		public void SetItemInfo(ModelBase modelToUse)
		{
			SMSInviteModel item = modelToUse as SMSInviteModel;
			if (inviteItemView != null) {
				inviteItemView.SetItemInfo(item);
				smsInviteModelToUse = item;
			}
		}
	
		public void OnInviteButtonPressed()
		{			
			PopupUtil.ShowAlertPopupOKCancel("Invite.InviteSMSFriend", OnUserWantsInvite);
		}

		private void OnUserWantsInvite()
		{
			if(ModelManager.Instance.SmsInviteStorage.InvitedCount < ModelManager.Instance.SmsInviteStorage.InviteMaxNum)
            {
                PopupUtil.ShowLoadingOverlayPopupText(string.Format(TextManager.Instance["Invite.TryInvite"], smsInviteModelToUse.SMSName));
                // Set before sending because OnSMSReceiveMessage records the storage's current
                // send number, not this row's model.
                ModelManager.Instance.SmsInviteStorage.CurrentSendInviteNum = smsInviteModelToUse.SMSNumber;
                SMSInviteManager.Instance.SendSMSMessage(smsInviteModelToUse.SMSNumber);
            }
            else
            {
                PopupUtil.ShowAlertPopupTextKey("Error.ServerOverDailyMessageLimit");
            }			
		}

		public void OnSMSReceiveMessage()
		{
			// Numbers accumulate in the invite file separated by "|". A missing or empty file gets
			// the number alone; otherwise it is appended, so "A" then becomes "A|B".
			if(!FileManager.Instance.FileCheck(FileManager.Folder_Type.Data,ModelManager.Instance.SmsInviteStorage.InviteFileName))
			{
				FileManager.Instance.SaveData(FileManager.Folder_Type.Data,ModelManager.Instance.SmsInviteStorage.InviteFileName,ModelManager.Instance.SmsInviteStorage.CurrentSendInviteNum);
			}
			else
			{
				string readstring = FileManager.Instance.FileRead_String(FileManager.Folder_Type.Data,ModelManager.Instance.SmsInviteStorage.InviteFileName);
                if(readstring.Length == 0)
                {
                    FileManager.Instance.SaveData(FileManager.Folder_Type.Data,ModelManager.Instance.SmsInviteStorage.InviteFileName,ModelManager.Instance.SmsInviteStorage.CurrentSendInviteNum);
                }
                else
                {
                    FileManager.Instance.SaveData(FileManager.Folder_Type.Data,ModelManager.Instance.SmsInviteStorage.InviteFileName,readstring+"|"+ModelManager.Instance.SmsInviteStorage.CurrentSendInviteNum);
                }
			}
			
			//***	SMS 인원수 증가 ****
			ModelManager.Instance.SmsInviteStorage.InvitedCount += 1;
			//***	SMS 인원수별 보상.		****
			Hashtable SMSMessageReward = new Hashtable();
			SMSMessageReward.Add(0,1000);
			SMSMessageReward.Add(1,1500);
           	SMSMessageReward.Add(2,3000);
			SMSMessageReward.Add(3,2);
         	SMSMessageReward.Add(4,5);
			
			int _rewardcrystal = 0;
			int _rewardruby = 0;
			
			// The count is read after the increment, so the key is count - 1. The first invite
			// (count 1) uses key 0 and gives 1000 ruby, and the third uses key 2 and gives 3000
			// ruby. The fourth uses key 3 and gives 2 crystal, and the fifth uses key 4 and gives
			// 5 crystal.
			if (ModelManager.Instance.SmsInviteStorage.InvitedCount <= 3) 
			{
				_rewardruby = (int)SMSMessageReward[ModelManager.Instance.SmsInviteStorage.InvitedCount - 1];
			}
			else
			{
				_rewardcrystal = (int)SMSMessageReward[ModelManager.Instance.SmsInviteStorage.InvitedCount - 1];
			}
			
			// The cache receives new totals (current balance plus reward), not the reward alone;
			// only one of the two rewards is non-zero.
			Hashtable tempHash = new Hashtable { 
			{"Crystal", OfflineManager.Instance.Crystal + _rewardcrystal},
			{"Ruby", OfflineManager.Instance.Ruby + _rewardruby},
			{"shSuccess", (double)0f }};
		    
			FxR.Api.ApiManager.Instance.Cache.Apply(tempHash);
			
			if(CPIManager.Instance.GetTalkingDataInitState())
			{
				// talking data
				TDGAVirtualCurrency.OnReward(_rewardcrystal, "SMSCrystal");
			}
			
			int nowyear = System.DateTime.Now.Year;
			int nowmonth = System.DateTime.Now.Month;
			int nowday = System.DateTime.Now.Day;
			
			// Year, month and day are joined with "|" and have no zero padding.
			string saveTime = nowyear.ToString()+"|"+nowmonth.ToString()+"|"+nowday.ToString();
            FileManager.Instance.SaveData(FileManager.Folder_Type.Data, "SMSSaveTime.json", saveTime);
			
			GUIController.Instance.CloseEntityAllOverlayPanels();
			PopupUtil.ShowAlertPopupTextKey("Invite.TryInviteSucceedPopup");
		}
	}                       
}
