/*
 * Builds the daily reward popup from the local "DailyReward" table and the player's progress. Each
 * table row is placed in the view slot for its day, and the row for the current day supplies the
 * big award picture and text. Nothing is drawn if the table or the reward storage is missing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Telreto.FxR.GUI
{
	public class RewardPopupController : PopupController
	{
		[SerializeField]
		List<RewardDayController >	dayController;
		private RewardPopupView		rewardPopupView;
		
		public override void Init (EntityMetaData metadata)
		{
			base.Init (metadata);

			rewardPopupView = view as RewardPopupView;			
			SetDefaultView ();
		
		}		


		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		private void SetDefaultView()
		{
			ArrayList		rewardTable;
			DailyRewardStorage rewardStore;
			RewardType		bigAwardType;
			// Stays ap and 0 when no row's day equals Progress, for example when Progress is 0.
			int				bigAwardValue;

			rewardTable = ModelManager.Instance.LocalDataStorage.DailyRewardTable["DailyReward"] as ArrayList;
			rewardStore = ModelManager.Instance.DailyRewardStorage;
			bigAwardType = RewardType.ap;
			bigAwardValue = 0;
			
			if(rewardTable != null && rewardStore != null)
			{
				foreach(System.Collections.Hashtable item in rewardTable)
				{
					int itemDay = System.Convert.ToInt32(item["day"]);

					// Days after Progress show their award; days up to and including it have their
					// amount hidden. Days are one-based, so day 1 goes to slot 0: with Progress 3,
					// slots 0 to 2 are hidden and slots 3 onward get awards.
					if(itemDay > rewardStore.Progress)
					{
						rewardPopupView.SetDefaultAwards(
										itemDay - 1, 
										(RewardType)System.Convert.ToInt32(item["type"]), 
										System.Convert.ToInt32(item["amount"]));
					}
					else
					{
						rewardPopupView.SetAmountEnable(itemDay - 1, false);
					}


					if(itemDay == rewardStore.Progress)
					{
						bigAwardType = (RewardType)System.Convert.ToInt32(item["type"]);
						bigAwardValue = System.Convert.ToInt32(item["amount"]);
					}
				}

				rewardPopupView.SetProgress (rewardStore.Progress);
				rewardPopupView.SetBigSprite (bigAwardType);
				rewardPopupView.SetConditionLabel (string.Format(TextManager.Instance["DailyReward.SerializeDay"], rewardStore.Progress));
				rewardPopupView.SetAwardLabel(string.Format(
						TextManager.Instance["DailyReward.RewardPhrase"], 
						EnumToText.RewardTypeToString(bigAwardType),
						bigAwardValue));
			}
		}

		private void OnRewardOkayPressed()
		{
			base.OnOkayPressed ();
		}
			
        
	}
}
