/*
 * Binds one ranking row. The list controller passes the row's data through SetItemInfo or
 * SetGlobalItemInfo, which store the values and forward them to the row's MainRankingItemView.
 * When the row's button sends OnItemSelection, the stored name, rank, score and model are packed
 * into popup metadata. PageInfoUtil.LoadOtherSlotInfo then runs with the stored UID, and its
 * callback opens the user-information popup.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class MainRankingItemController : ControllerBase
	{
        private MainRankingController parentListController;
        private string userId;
        private string UID;
        private bool isMine;        
        private Int64 score;
        private int index;
        
        private int ranking;
        private string typicalModel;

        private MainRankingItemView mainRankingItemView;

		private int count;
		public int Count
		{
			get
			{
				return this.count;
			}
			set
			{
				this.count = value;
			}
		}

		#region implemented abstract members of ControllerBase

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			// The two row-binding methods skip the view update when this cast gives null.
			this.mainRankingItemView = this.view as MainRankingItemView;
		}

        /// <summary>
        /// Binds a non-global row. It stores the identity fields used by OnItemSelection and pushes
        /// index, ownership, name and score to the view. ranking and typicalModel keep whatever
        /// values they already held.
        /// </summary>
        public void SetItemInfo(
            MainRankingController parentListController,                      
            int index,            
            bool isMine,
            string userId,
            string UID,
            Int64 score
            )
        {
            // Routes this row's button message to OnItemSelection. SetGlobalItemInfo does not set
            // this, so global rows keep whatever functionName is already configured.
            UIButtonMessage button = GetComponent<UIButtonMessage>();
            button.functionName = "OnItemSelection";
            
            this.parentListController = parentListController;
            this.userId = userId;
            this.UID = UID;
            this.isMine = isMine;
            this.score = score;
            this.index = index;

            if (this.mainRankingItemView != null)
            {
                this.mainRankingItemView.SetItemInfo(
                    index,
                    isMine,
                    userId,                    
                    score
                    );
            }
        }

        /// <summary>
        /// Binds a global row: the same stored fields as SetItemInfo plus rank and model, all
        /// forwarded to the view. It does not touch the button's functionName.
        /// </summary>
        public void SetGlobalItemInfo(
            MainRankingController parentListController,
            int index,
            bool isMine,
            string userId,
            string UID,
            Int64 score,
            int rank,
            string typicalModel
            )
        {
            this.parentListController = parentListController;
            this.userId = userId;
            this.UID = UID;
            this.isMine = isMine;
            this.score = score;
            this.index = index;

            this.ranking = rank;
            this.typicalModel = typicalModel;

            if (this.mainRankingItemView != null)
            {
                this.mainRankingItemView.SetGlobalItemInfo(
                    index,
                    isMine,
                    userId,                    
                    score,
                    rank,
                    typicalModel
                    );
            }
        }

		#endregion


		/// <summary>
		/// Passes the debug flag and index straight to the view without storing them on the
		/// controller.
		/// </summary>
		public void SetItemInfo(bool isDebug, int index)
		{
			this.mainRankingItemView.SetItemInfo(isDebug, index);
		}

		public void OnSendApButtonPressed()
		{

		}

        public void OnInvitePageButtonPressed()
        {
            
        }


		public void OnRecvOnOffButtonPressed()
		{

		}

		public void OnNPCPresentButtonPressed()
		{

		}
        
        /// <summary>
        /// The delegate captures the metadata, so the popup opens only when LoadOtherSlotInfo
        /// invokes its callback for this.UID. Ranking and TypicalModel carry whatever the last
        /// SetGlobalItemInfo stored.
        /// </summary>
        public void OnItemSelection()
        {
            PopupEntityMetaData metaData = new PopupEntityMetaData();
            metaData.Title = TextManager.Instance["Main.StableLabels.UserInformation"];
            metaData.Add("UserId", userId);
            metaData.Add("Ranking", ranking);
            metaData.Add("Score", score);
            metaData.Add("TypicalModel", typicalModel);

            PageInfoUtil.LoadOtherSlotInfo(delegate {
                GUIController.Instance.OpenEntityPopup("Popup/UserInformationPopup/UserInformation", 
                    metaData);
            }, this.UID);
            
        }
	}
}
