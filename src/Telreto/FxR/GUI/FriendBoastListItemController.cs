/*
 * Controls one row of the boast list. Init collects every friend with a non-negative score.
 * SetItemInfo adds the player's own entry at the previous score, sorts the whole set and shows the
 * row friend's 1-based rank. The boast button leads through a confirm popup to SendBoast. After a
 * successful send_boast_point call, HandleBoastSucceed marks that friend as boasted and has
 * BoastFriendListController rebuild, which drops the friend from the list.
 */
using System;
using UnityEngine;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class FriendBoastListItemController : ControllerBase
    {
        private struct RankingItem
        {
            public string UserId;
            public int Score;
            public bool ismine;
        }
        
        private FriendBoastListItemView friendBoastListItemView;
        /// <summary>
        /// Row index assigned by BoastFriendListController.GetListItem.
        /// </summary>
        private int count;
        private string userid;
        
        /// <summary>
        /// Ranking set built from the friends storage in Init and extended by SetItemInfo.
        /// </summary>
        private List<RankingItem> rankingItems = new List<RankingItem>();
        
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
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init (metaData);
            
            friendBoastListItemView = view as FriendBoastListItemView;
            
            for(int i = 0; i < ModelManager.Instance.FriendsStorage.Friends.Count; i++) {
                if(ModelManager.Instance.FriendsStorage.GetFriendsScore(i) >= 0)
                {
                    RankingItem item = new RankingItem();
                    item.UserId = ModelManager.Instance.FriendsStorage.Friends[i].UserId;
                    item.Score = ModelManager.Instance.FriendsStorage.GetFriendsScore(i);
                    rankingItems.Add(item);
                }
                
            }
        }
        
        /// <summary>
        /// Example: friends at 300 and 150 with a prvscore of 200 sort as 300, own 200, 150, so the
        /// friend at 150 is shown as rank 3.
        /// </summary>
        public void SetItemInfo(string userid,int prvscore, bool chk)
        {
            RankingItem myitem = new RankingItem();
            myitem.UserId = ModelManager.Instance.UserDataStorage.UserId;
            myitem.Score = prvscore;
            myitem.ismine = true;
            rankingItems.Add (myitem);
            
            
            // Same order as the list controller: score from high to low, with ties ordered by
            // UserId, greater id first.
            rankingItems.Sort ((RankingItem item, RankingItem rankingItem) => {
                int cmp = rankingItem.Score - item.Score;
                if (cmp == 0) {
                    return string.Compare (rankingItem.UserId, item.UserId);
                } else if (cmp < 0) {
                    return -1;
                } else {
                    return 1;
                }
            });
            
            
            if (friendBoastListItemView != null)
            {
                // chk is true when the friend is already in the boasted list, and the button is
                // then disabled.
                if (chk == true)
                {
                    friendBoastListItemView.SetButtonEnable(false);
                }else
                {
                    friendBoastListItemView.SetButtonEnable(true);
                }
                
                friendBoastListItemView.SetItemInfo(userid);
                
                // userid is stored only when the view exists; OnBoastButton and SendBoast read it.
                this.userid = userid;
                
                // Rank is the sorted position plus one; if the id occurs more than once, the last
                // match wins.
                for (int i = 0; i < rankingItems.Count; i++) {
                    RankingItem item = rankingItems[i];
                    if (item.UserId == this.userid) {
                        friendBoastListItemView.SetRankInfo (i + 1);
                    }
                }
            
            }
        }
        
        public void OnBoastButton()
        {
            
            // The friend's display name is looked up in the friends storage by userid and fills
            // the Boast.Contents format. Confirming the popup calls SendBoast.
            string bodyString = string.Format(TextManager.Instance["Boast.Contents"], ModelManager.Instance.FriendsStorage[userid].Name);
            string rewardContests = TextManager.Instance["Boast.RewardContests"];
            string title = TextManager.Instance["Boast.Title"];
            
            PopupUtil.ShowRewardAlertPopupOKCancel(title, bodyString, rewardContests, SendBoast);
        }
        
        public void SendBoast()
        {
            if(userid != null)
            {
                PopupUtil.ShowLoadingOverlayPopupText (string.Format(TextManager.Instance["Boast.TryBoast"], ModelManager.Instance.FriendsStorage[userid].Name));
            }
        }
        
        private void OnKakaoBoastSucceed(System.Collections.Hashtable result)
        {
        
            // Credits the boast on the server for this friend; the error branch only clears the
            // loading overlay.
            ApiManager.Instance.CallApi(
                "send_boast_point",
                new System.Collections.Hashtable()
                {
                    {"friend_id", userid}
                },
                (datas) =>
                {
                    this.HandleBoastSucceed("TryBoastSucceedPopup");
                },
                (code, message, param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                }
            );
        }
        
        
        
        
        
        /// <summary>
        /// popupName is appended to Boast. to form the alert text key.
        /// </summary>
        private void HandleBoastSucceed(string popupName)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            
            PopupUtil.ShowAlertPopupTextKey("Boast." + popupName);
            
            friendBoastListItemView.SetButtonEnable(false);
            
            BoastFriendListController bfc = gameObject.transform.root.GetComponentInChildren<BoastFriendListController> ();
            List<FriendModel> friends = ModelManager.Instance.FriendsStorage.Friends;
            
            // Setting CheckBoast makes MakeFriendList exclude this friend on the rebuild triggered
            // below.
            foreach(FriendModel x in friends)
            {
                if(x.UserId == userid)
                {
                    x.CheckBoast = true;
                }
            }
            
            bfc.OnItemListChanged();
        }
        
    }
}
