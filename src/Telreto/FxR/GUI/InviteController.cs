/*
 * Shows the stored SMS invite entries in a lazily built list and keeps that list in step with the
 * invite storage. Init subscribes to the storage change event, copies each invite's number into a
 * local list, updates the invite count and scrolls to the first row. OnItemListChanged rebuilds
 * the local list and refreshes every row, and OnDestroy unsubscribes. The lazy list pulls rows
 * through GetListItemCount and GetListItem, which map a row index to a number and then map that
 * number back to its model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FileSystem;

namespace Telreto.FxR.GUI
{
	public class InviteController : ListControllerBase2
	{
		private InviteView inviteView;
	
		
		/// <summary>
		/// Numbers in storage order. A row index indexes this list, and the number then selects the
		/// model through the storage indexer.
		/// </summary>
		List<string> smsinvites = new List<string>();
		
		#region pubic method
				
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
					
			if (ModelManager.Instance.SmsInviteStorage != null) {
				ModelManager.Instance.SmsInviteStorage.SMSInviteStorageChanged += OnItemListChanged;
			}
			
			inviteView = view as InviteView;
		
			MakeSMSInviteList();
			SetInviteNums();
			
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
			
			if (GUIController.Instance != null) {
				GUIController.Instance.IsFocusing = GUIController.FocusTo.Invite;
			}
		}
	
		private void Start()
		{
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (ModelManager.Instance != null) 
			{
				SMSInviteStorage smsInviteStorage = ModelManager.Instance.SmsInviteStorage;
				if (smsInviteStorage != null)
				{
					smsInviteStorage.SMSInviteStorageChanged -= OnItemListChanged;
				}
			}
		}
		
		
		
		private void OnItemListChanged() {
			MakeSMSInviteList();
			
			UiList.RefreshAll();
		}

		private void MakeSMSInviteList() {
			smsinvites.Clear();
			List<SMSInviteModel> list = ModelManager.Instance.SmsInviteStorage.SMSInvites;
			foreach (SMSInviteModel sms in list) {
				smsinvites.Add(sms.SMSNumber);
			}
		}
		
		
		public void SetInviteNums()
		{
			inviteView.SetInviteNum();
		}
		
		private void SetInviteBanner()
		{
			FxR.Common.MemoryKeyValueCache keyValueCache = FxR.Api.ApiManager.Instance.Cache;
			// Both lookups are null-checked, so a missing config entry or banner key leaves the
			// banner unchanged.
			if (keyValueCache["config_invite"] != null) {
				Hashtable conf = keyValueCache["config_invite"] as Hashtable;
				if (conf["invite_banner_url"] != null) {
					string bannerURL = conf["invite_banner_url"] as string;
					inviteView.SetBannerImage(bannerURL);
				}
			}
		}
		
		public override int GetListItemCount() {
			return smsinvites.Count;
		}

		public override Transform GetListItem(int idx, Transform recycle) {
			Transform ret = recycle;
			if (ret == null) {
				ret = MakeItemToAdd();
			}
			
			SMSInviteStorage smsInviteStorage = ModelManager.Instance.SmsInviteStorage;
			InviteItemController controller = ret.GetComponent<InviteItemController>();
            SMSInviteModel modelToUse = smsInviteStorage[smsinvites[idx]];
            // A send state of 1 is consumed by the first row bound after it is set. It is reset to
            // 0 before that row runs OnSMSReceiveMessage, so the reward runs once per send,
            // whichever row is asked for first, and the count label is refreshed.
            if(ModelManager.Instance.SmsInviteStorage.CurrentSendState == 1)
            {
                ModelManager.Instance.SmsInviteStorage.CurrentSendState = 0;
                controller.OnSMSReceiveMessage();
                inviteView.SetInviteNum();
            }
			controller.SetItemInfo(modelToUse);
			controller.Count = idx;

			return ret;
		}
		
		private void OnCancelPressed()
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
		}
		
		#endregion      
	}
}
