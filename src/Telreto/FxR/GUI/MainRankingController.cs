/*
 * Builds a scrollable ranking list from the global ranking storage, showing either the player's
 * nearby rivals or the top scores. Init subscribes to the storage's RankingChanged event and to
 * the clip panel's MovedOnce event, then fills the list once. Each refill clears rankingItems,
 * copies each storage Hashtable row into a RankingItem, and calls SetList to scroll the player's
 * own row into view. The lazy list then pulls rows back through GetListItemCount and GetListItem.
 * rankingTabType decides which storage list is read, and the tab handlers and Toggle keep it in
 * step with the saved FocusToGlobalRanking setting. OnDestroy removes both subscriptions.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class MainRankingController : ListControllerBase2
	{
		/// <summary>
		/// Decides which storage list OnItemListChanged rebuilds from: My reads MyRanking and
		/// Global reads TopRanking.
		/// </summary>
		private enum RankingTabType
		{
            RankingTabTypeMy,
            RankingTabTypeGlobal,
		};
        private const int maxLeaguUser = 100;

		/// <summary>
		/// One displayed row, filled from a storage Hashtable. IsGlobal picks the binding method in
		/// GetListItem, and IsMine marks the row that SetList scrolls to.
		/// </summary>
		private struct RankingItem
		{
			public string UserId;
            public string UID;
			public bool IsMine;
            public int Ranking;
			public Int64 Score;
			public bool IsNpc;
            public bool IsGlobal;
            public string TypicalModel;
		};

        /// <summary>
        /// Rebuilt from scratch by each Init…List call. Its count is what GetListItemCount reports,
        /// and GetListItem indexes it directly.
        /// </summary>
        [SerializeField]
		private List<RankingItem> rankingItems = new List<RankingItem>();

        /// <summary>
        /// Position of the last row with IsMine set, recomputed by SetList. It stays 0 when no row
        /// belongs to the player.
        /// </summary>
        [SerializeField]
        private int myIndex = 0;

        private MainRankingView mainRankingView;

        [SerializeField]
        private UIPanelClipAreaWidthStrech panelClipStretch;

        [SerializeField]
        private TapBase TapMenu;

        /// <summary>
        /// Holds the enum's default, the My member, until a tab is chosen, so the first
        /// OnItemListChanged in Init builds the rival list.
        /// </summary>
        private RankingTabType rankingTabType;

        //------------------------------------------------------------

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);


            // The list builders call SetNotice through this reference, so the view must be a
            // MainRankingView.
            this.mainRankingView = this.view as MainRankingView;
            

            // Storage updates rebuild the list for whichever tab is active. OnDestroy removes this
            // handler again.
            ModelManager.Instance.GlobalRankingStorage.RankingChanged += this.OnItemListChanged;


            if (panelClipStretch != null)
            {                
                // Each MovedOnce raise re-runs SetList, so the player's row is scrolled into view
                // again. The panel field is optional.
                panelClipStretch.MovedOnce += this.SetList;
            }

            this.TapMenu.Init();
            // Fills the list immediately with the default tab, without waiting for a
            // RankingChanged event.
            this.OnItemListChanged();
        }

        /// <summary>
        /// Rebuilds rankingItems from TopRanking. Each entry's NickName, UID, Score, Ranking,
        /// CharName and IsMine values are converted through their string forms: a missing key
        /// throws on ToString, and a non-numeric value throws on Parse. An empty TopRanking shows
        /// the notice instead of rows. A null storage leaves the list empty with the notice hidden.
        /// </summary>
        protected void InitTopScoreList()
		{
			this.rankingItems.Clear();
            // Refreshes the lazy list right after clearing, while the item count is zero.
            UiList.RefreshAll();

            // The notice is hidden first and shown again only when the storage list has no rows.
            this.mainRankingView.SetNotice(false);

			if (ModelManager.Instance.GlobalRankingStorage != null)
			{


                if (ModelManager.Instance.GlobalRankingStorage.TopRanking.Count > 0)
				{
                    foreach (Hashtable data in ModelManager.Instance.GlobalRankingStorage.TopRanking)
                    {
                        string nickName = data["NickName"].ToString();
                        // Convert.ToInt64 accepts a boxed integral value or numeric text, and the
                        // result is rendered back as plain decimal text.
                        string uid = System.Convert.ToInt64(data["UID"]).ToString();
                        Int64 score = Int64.Parse(data["Score"].ToString());
                        int ranking = int.Parse(data["Ranking"].ToString());
                        string charName = data["CharName"].ToString();

                        bool isMine = bool.Parse(data["IsMine"].ToString());


                        var rankingItem = new RankingItem();

                        rankingItem.UserId = nickName;
                        rankingItem.IsMine = isMine;
                        rankingItem.UID = uid;
                        rankingItem.Ranking = ranking;
                        rankingItem.Score = score;
                        // Rows built here are marked global, so GetListItem binds them with
                        // SetGlobalItemInfo.
                        rankingItem.IsGlobal = true;

                        rankingItem.TypicalModel = charName;

                        this.rankingItems.Add(rankingItem);
                    }
                    
				}
				else
				{
                    this.mainRankingView.SetNotice(true);
				}
			}

            this.SortList();
            // Scrolls to the player's row now that rankingItems is filled.
            this.SetList();
		}
        
        /// <summary>
        /// Same conversion as InitTopScoreList, but reads MyRanking, the list behind the My tab.
        /// </summary>
        protected void InitMyRivalList()
        {
            this.rankingItems.Clear();
            UiList.RefreshAll();

            this.mainRankingView.SetNotice(false);

			if (ModelManager.Instance.GlobalRankingStorage != null)
            {

                
                if (ModelManager.Instance.GlobalRankingStorage.MyRanking.Count > 0)
                {
                    foreach (Hashtable data in ModelManager.Instance.GlobalRankingStorage.MyRanking) {
                    
                        string nickName = data["NickName"].ToString();
                        string uid = System.Convert.ToInt64(data["UID"]).ToString();
                        Int64 score = Int64.Parse(data["Score"].ToString());
                        int ranking = int.Parse(data["Ranking"].ToString());
                        string charName = data["CharName"].ToString();

                        bool isMine = bool.Parse(data["IsMine"].ToString());


                        var rankingItem = new RankingItem();

                        rankingItem.UserId = nickName;
                        rankingItem.UID = uid;
                        rankingItem.IsMine = isMine;
                        rankingItem.Ranking = ranking;
                        rankingItem.Score = score;
                        rankingItem.IsGlobal = true;

                        rankingItem.TypicalModel = charName;

                        this.rankingItems.Add(rankingItem);
                    }
                }
                else
                {
                    this.mainRankingView.SetNotice(true);
                }
            }

            this.SortList();
            this.SetList();
        }

        private void AddMyItem(bool isGlobal)
        {
            var userDataStorage = ModelManager.Instance.UserDataStorage;
            var globalRankingStorage = ModelManager.Instance.GlobalRankingStorage;

            var rankingItem = new RankingItem();

            rankingItem.UserId = userDataStorage.UserId;
            rankingItem.IsMine = true;
            rankingItem.Score = userDataStorage.Score;
            rankingItem.IsGlobal = isGlobal;

            this.rankingItems.Add(rankingItem);
        }

		private void SortList()
		{
		}

        /// <summary>
        /// Finds the player's row and scrolls the lazy list to it. Example with 10 rows: myIndex 1
        /// aligns row 0 to the front. myIndex 9 is greater than 10 - 2 = 8, so row 9 is aligned to
        /// the end. myIndex 5 centres row 5. Lists with fewer than 4 rows start at the front.
        /// </summary>
        private void SetList()
        {

            this.myIndex = 0;

            // There is no break, so if several rows have IsMine set, the last one wins.
            for (int i = 0; i < this.rankingItems.Count; ++i) {
                if (this.rankingItems[i].IsMine) {
                    this.myIndex = i;
                }
            }

            if (this.myIndex < 2 || this.rankingItems.Count < 4)
            {
                UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            }
            else if ((this.rankingItems.Count - 2) < this.myIndex) {
                UiList.SetVisibleIdx(this.rankingItems.Count - 1, UIListLazy.Alignment.End);                
            }
            else
            {
                UiList.SetVisibleIdx(this.myIndex, UIListLazy.Alignment.Center);
            }
        }

		/// <summary>
		/// Rebuilds the list for the current tab. It is called from Init and on every
		/// RankingChanged event.
		/// </summary>
		private void OnItemListChanged()
		{

            if (rankingTabType == RankingTabType.RankingTabTypeMy)
            {
                this.InitMyRivalList();
            }
            else
            {
                this.InitTopScoreList();
            }
		}
        
		/// <summary>
		/// Unsubscribes so the storage and panel events stop calling this controller. The
		/// ModelManager check lets teardown proceed when the manager instance is null.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (ModelManager.Instance != null)
			{
				ModelManager.Instance.GlobalRankingStorage.RankingChanged -= this.OnItemListChanged;
			}

			if (panelClipStretch != null)
			{
				panelClipStretch.MovedOnce -= this.SetList;
			}
		}

		public override int GetListItemCount()
		{
			return this.rankingItems.Count;
		}

		/// <summary>
		/// Called by the lazy list for each row it shows. A null recycle gets a new row from
		/// MakeItemToAdd. The row must carry a MainRankingItemController.
		/// </summary>
		public override Transform GetListItem(int idx, Transform recycle)
		{
            if (recycle == null)
            {
				recycle = this.MakeItemToAdd();
            }

            MainRankingItemController viewItemController = recycle.GetComponent<MainRankingItemController>();

			RankingItem rankingItem = this.rankingItems[idx];

            if (rankingItem.IsGlobal)
            {
                if (rankingItem.IsMine)
                {
                    // Binding the player's own global row writes its rank back to
                    // UserDataStorage.GlobalUserRank, so that value changes as the row is bound.
                    ModelManager.Instance.UserDataStorage.GlobalUserRank = rankingItem.Ranking;
                }
                viewItemController.SetGlobalItemInfo(this, idx, rankingItem.IsMine, rankingItem.UserId, rankingItem.UID, rankingItem.Score, rankingItem.Ranking, rankingItem.TypicalModel);                
            }
            else
            {
				viewItemController.SetItemInfo(this, idx, rankingItem.IsMine, rankingItem.UserId, rankingItem.UID, rankingItem.Score);
            }
           
            

			return recycle;
		}

        /// <summary>
        /// Flips between the two tabs based on the saved FocusToGlobalRanking flag and stores the
        /// new state, including rankingTabType. The tab buttons are not changed here.
        /// </summary>
        public void Toggle()
        {
            this.mainRankingView.SetNotice(false);


			MainView mainView = base.transform.root.GetComponentInChildren<MainView>();

            if (!ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking)
            {
                rankingTabType = RankingTabType.RankingTabTypeGlobal;
                InitTopScoreList();
                ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking = true;
            }
            else
            {
                rankingTabType = RankingTabType.RankingTabTypeMy;
                InitMyRivalList();
                ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking = false;
            }
        }

        /// <summary>
        /// Handler for the first tab button. It rebuilds only when the rival tab is not already
        /// active, so repeated taps do not reload or rescroll. It saves the choice as
        /// FocusToGlobalRanking false.
        /// </summary>
        public void OnTapButton_1_Press()
        {
            if (rankingTabType != RankingTabType.RankingTabTypeMy)
            {
                TapMenu.TapChange(0);
                rankingTabType = RankingTabType.RankingTabTypeMy;
                InitMyRivalList();
                ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking = false;
            }
        }

        /// <summary>
        /// Mirror of the first handler for the global tab: index 1 on TapMenu, TopRanking as the
        /// source, and FocusToGlobalRanking saved as true.
        /// </summary>
        public void OnTapButton_2_Press()
        {
            if (rankingTabType != RankingTabType.RankingTabTypeGlobal)
            {
                TapMenu.TapChange(1);
                rankingTabType = RankingTabType.RankingTabTypeGlobal;
                InitTopScoreList();                
                ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking = true;
            }
        }
	}
}
