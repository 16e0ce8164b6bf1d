/*
 * Drives a three-tab friend screen whose tabs show own friends, recommended friends and invites,
 * each with its own item template, lazy list and container object. Init subscribes to the
 * FriendsStorage change event and opens the first tab. Each tab button sets SelectTap and calls
 * setController, which swaps the active list, highlights the tab and rebuilds friendIds from the
 * matching storage list. GetListItemCount and GetListItem answer from friendIds, and GetListItem
 * resolves each id back to a FriendModel through the storage indexer. OnDestroy removes the event
 * handler so a destroyed controller gets no more change callbacks.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Telreto.FxR.GUI
{
	public class FriendController : ListControllerBase2
	{
		/// <summary>
		/// Tab order matches the indices passed to TapMenu.TapChange and the Item, UiList and
		/// Object_UiList fields suffixed A, B and C.
		/// </summary>
		public enum FriendTapMenu
		{
			FRIEND_My			,
			FRIEND_Recommend	,
			FRIEND_Invite
		}
		
		private FriendView friendView;

		/// <summary>
		/// User ids of the selected tab's entries in storage order; rebuilt by MakeFriendList and
		/// indexed by GetListItem.
		/// </summary>
		private List<string> friendIds                = new List<string>();

        /// <summary>
        /// Both setController and MakeFriendList branch on this value, so it must be set before
        /// either is called.
        /// </summary>
        private FriendTapMenu SelectTap;

        [SerializeField]
        private Transform Item_A;
        [SerializeField] 
        private Transform Item_B;   
        [SerializeField] 
        private Transform Item_C;   

        [SerializeField]
        private UIListLazy UiList_A; 
        [SerializeField] 
        private UIListLazy UiList_B;
        [SerializeField] 
        private UIListLazy UiList_C;

        [SerializeField]                       
        private GameObject Object_UiList_A;
        [SerializeField] 
        private GameObject Object_UiList_B;
        [SerializeField] 
        private GameObject Object_UiList_C; 

        [SerializeField]
        private TapBase TapMenu;


        public override void Init (EntityMetaData metaData)
		{
			base.Init(metaData);

			// When storage does not exist yet, the subscription is skipped and no change
			// notifications reach this controller.
			if(ModelManager.Instance.FriendsStorage != null)
			{
				FriendsStorage friendElementStorage = ModelManager.Instance.FriendsStorage;

				friendElementStorage.FriendsStorageChanged += this.OnItemListChanged;
			}
		
			friendView = view as FriendView;

            // setController runs here with the serialized TapMenu reference; only afterwards is it
            // replaced by the TapBase on this GameObject and initialized again.
            SelectTap = FriendTapMenu.FRIEND_My;
            setController();

            if (GUIController.Instance != null)
            {
                GUIController.Instance.IsFocusing = Telreto.FxR.GUI.GUIController.FocusTo.Invite;
            }

            TapMenu = GetComponent<TapBase>();
            TapMenu.Init ();
         }


		void Start()
		{
		}

        private void setController()
        {
            // On a tab switch UiList still points at the previous tab's list, which is refreshed
            // before being swapped out; on the first call it may be null.
            if (UiList != null)
            {
                UiList.RefreshAll();
            }

            TapMenu.Init();

            // One container is activated per tab, and ItemToAdd and UiList are repointed so later
            // row creation and scrolling use that tab's template and list.
            switch (SelectTap)
            {
                case FriendTapMenu.FRIEND_My:
                    this.ItemToAdd = Item_A;
                    this.UiList = this.UiList_A;

                    this.Object_UiList_A.SetActive(true);
                    this.Object_UiList_B.SetActive(false);
                    this.Object_UiList_C.SetActive(false);

                    TapMenu.TapChange(0);
                    break;
                case FriendTapMenu.FRIEND_Recommend:
                    this.ItemToAdd = Item_B;
                    this.UiList = this.UiList_B;

                    this.Object_UiList_A.SetActive(false);
                    this.Object_UiList_B.SetActive(true);
                    this.Object_UiList_C.SetActive(false);

                    TapMenu.TapChange(1);
                    break;
                case FriendTapMenu.FRIEND_Invite:
                    this.ItemToAdd = Item_C;
                    this.UiList = this.UiList_C;

                    this.Object_UiList_A.SetActive(false);
                    this.Object_UiList_B.SetActive(false);
                    this.Object_UiList_C.SetActive(true);

                    TapMenu.TapChange(2);
                    break;
            }

            // friendIds is rebuilt only after UiList changes so the new list's count and rows
            // match the selected tab; the list then scrolls to its first row.
            MakeFriendList();

            this.UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
        }

		protected override void OnDestroy()
		{
			base.OnDestroy ();

			if (ModelManager.Instance != null)
			{
				FriendsStorage friendElementStorage = ModelManager.Instance.FriendsStorage;
				// ModelManager may already be gone during teardown, so both it and its storage are
				// checked before unsubscribing.
				if (friendElementStorage != null)
					friendElementStorage.FriendsStorageChanged -= this.OnItemListChanged;		
			}
		}

		/// <summary>
		/// Runs on every storage change; it rebuilds ids for the selected tab only and jumps back
		/// to the top before refreshing.
		/// </summary>
		private void OnItemListChanged()
		{
			MakeFriendList ();
			this.UiList.SetVisibleIdx (0, UIListLazy.Alignment.Front);
            this.UiList.RefreshAll();
		}

		private void MakeFriendList()
		{
			friendIds.Clear ();

            List<FriendModel> friendModelList = null;

            switch (SelectTap)
            {
                case FriendTapMenu.FRIEND_My:
                    friendModelList = ModelManager.Instance.FriendsStorage.Friends;
                    break;
                case FriendTapMenu.FRIEND_Recommend:
                    friendModelList = ModelManager.Instance.FriendsStorage.RecommendFriends;
                    break;
                case FriendTapMenu.FRIEND_Invite:
                    friendModelList = ModelManager.Instance.FriendsStorage.InviteFriends;
                    break;

            }
                
			// ModelManager.Instance.FriendsStorage must exist here because it is read without a
			// null check.
			foreach(var friendModel in friendModelList)
				friendIds.Add (friendModel.UserId);
		}

		public override int GetListItemCount ()
		{
			return friendIds.Count;
		}

		/// <summary>
		/// A recycled row is reused when given, otherwise a new one is made; all three branches
		/// bind the row the same way and pass SelectTap so the row view can vary by tab. idx must
		/// lie within friendIds.
		/// </summary>
		public override Transform GetListItem (int idx, Transform recycle)
		{
			Transform target = recycle;
			
			if (target == null)
			{
				target = MakeItemToAdd();
			}

            FriendsStorage friendElementStorage;
            FriendItemController friendItemController;
            FriendModel friendModel;

            switch (SelectTap)
            {
                case FriendTapMenu.FRIEND_My:
                    friendElementStorage = ModelManager.Instance.FriendsStorage;

                    friendItemController = target.GetComponent<FriendItemController>();
                    friendModel = friendElementStorage[this.friendIds[idx]];

                    friendItemController.SetItemInfo(friendModel, SelectTap);

                    friendItemController.Count = idx;
                    break;
                case FriendTapMenu.FRIEND_Recommend:
                    friendElementStorage = ModelManager.Instance.FriendsStorage;

                    friendItemController = target.GetComponent<FriendItemController>();
                    friendModel = friendElementStorage[this.friendIds[idx]];

                    friendItemController.SetItemInfo(friendModel, SelectTap);

                    friendItemController.Count = idx;
                    break;
                case FriendTapMenu.FRIEND_Invite:
                    friendElementStorage = ModelManager.Instance.FriendsStorage;

                    friendItemController = target.GetComponent<FriendItemController>();
                    friendModel = friendElementStorage[this.friendIds[idx]];

                    friendItemController.SetItemInfo(friendModel, SelectTap);

                    friendItemController.Count = idx;
                    break;
            }
			
			return target;
		}


        /// <summary>
        /// Tapping the tab that is already active does nothing, so the list is not rebuilt or
        /// scrolled.
        /// </summary>
        public void OnTapButton_A()
        {
            if (SelectTap != FriendTapMenu.FRIEND_My)
            {
                SelectTap = FriendTapMenu.FRIEND_My;
                setController();
            }
        }

        public void OnTapButton_B ()
        {
            if (SelectTap != FriendTapMenu.FRIEND_Recommend)
            {
                SelectTap = FriendTapMenu.FRIEND_Recommend;
                setController();
            }
        }

        public void OnTapButton_C ()
        {
            if (SelectTap != FriendTapMenu.FRIEND_Invite)
            {
                SelectTap = FriendTapMenu.FRIEND_Invite;
                setController();
            }
        }
    }
}
