/*
 * Fills a lazy UI list with the friends the player can boast to after a game. MakeFriendList keeps
 * friends scoring below this game's total score, at or above prvScore and not yet boasted, then
 * sorts them. GetListItem binds each entry to a FriendBoastListItemController. The list is rebuilt
 * whenever the friends storage raises its change event. If a rebuild leaves it empty, Update
 * closes the boast popup after four seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class BoastFriendListController : ListControllerBase2
    {
        private struct RankingItem
        {
            public string UserId;
            public int Score;
            public bool ismine;
        }
        
        private List<RankingItem> rankingItems = new List<RankingItem>();
        private System.Collections.ArrayList boastedlist = new System.Collections.ArrayList();
        
        /// <summary>
        /// Set by OnItemListChanged when a rebuild yields no entries; while it is true, Update
        /// accumulates timeCount.
        /// </summary>
        private bool checkItemCount = false;
        private float timeCount;
        
        /// <summary>
        /// Lower score bound for listed friends. BoastToFriendController sets it from the popup's
        /// prv_score metadata.
        /// </summary>
        public int prvScore = 0;
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            if(ModelManager.Instance.FriendsStorage != null) {
                FriendsStorage fs = ModelManager.Instance.FriendsStorage;
                // The subscription is removed again in OnDestroy.
                fs.FriendsStorageChanged += OnItemListChanged;
            }
            
            MakeFriendList();
            UiList.SetVisibleIdx (0, UIListLazy.Alignment.Front);
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if(ModelManager.Instance != null) {
                FriendsStorage fs = ModelManager.Instance.FriendsStorage;

                if (fs != null)
                {
                    fs.FriendsStorageChanged -= OnItemListChanged;
                }
            }
        }

        public void Update ()
        {
            // Counts seconds of continuous emptiness. Any non-empty rebuild resets the count to
            // zero through the else branch.
            if (checkItemCount == true)
            {
                timeCount += 1 * Time.deltaTime;
            }
            else
            {
                timeCount = 0;
            }
            
            if(timeCount > 4)
            {
                // Finds the boast popup anywhere under the root transform and closes it, which
                // also opens the main page.
                BoastToFriendController close = gameObject.transform.root.GetComponentInChildren<BoastToFriendController> ();
                close.OnCloseButton();
            }
            
        }
        
        public void OnItemListChanged()
        {
            MakeFriendList();
            UiList.RefreshAll();
            UiList.SetVisibleIdx (0, UIListLazy.Alignment.Front);
            
            if(rankingItems.Count == 0)
            {
                checkItemCount = true;
            }else
            {
                checkItemCount = false;
            }
            
            
        }
        
        /// <summary>
        /// Example: game total 500, prvScore 200, and friends at 600, 450, 200 and 100, none
        /// boasted yet. 450 and 200 are kept; 600 is not below 500, and 100 is under the bound.
        /// </summary>
        private void MakeFriendList()
        {
            List<FriendModel> friends = ModelManager.Instance.FriendsStorage.Friends;
            int myScore = (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.totalScore;
            
            rankingItems.Clear();
            
            
            
            foreach(FriendModel x in friends)
            {
                if((x.Score < myScore) && (x.Score >= prvScore) && (x.CheckBoast == false))
                {
                    RankingItem item = new RankingItem();
                    item.UserId = x.UserId;
                    item.Score = x.Score;
                    rankingItems.Add(item);
                }
            }
            
            // The player's own entry, using the stored user score, is added for sorting and
            // removed again below, so the final list holds friends only.
            RankingItem myitem = new RankingItem();
            myitem.UserId = ModelManager.Instance.UserDataStorage.UserId;
            myitem.Score = ModelManager.Instance.UserDataStorage.Score;
            myitem.ismine = true;
            rankingItems.Add (myitem);
            
            // Orders by score from high to low; equal scores are ordered by UserId, greater id
            // first.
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
            
            // Only one entry has ismine set, so removing inside the forward loop drops just that
            // one.
            for(int i = 0; i < rankingItems.Count; i++)
            {
                RankingItem item = rankingItems[i];
                if (item.ismine == true)
                {
                    rankingItems.RemoveAt(i);
                }
            }
        }
        
        public override int GetListItemCount()
        {
            return (this.rankingItems.Count);        //表示するアイテムコントローラの個数
        }
        
        /// <summary>
        /// Reuses the recycled transform when one is given, otherwise creates a new item. An id
        /// found in boastedlist makes the item disable its button. The item receives its list index
        /// as Count.
        /// </summary>
        public override Transform GetListItem(int idx, Transform recycle)
        {
            Transform item = recycle;
            bool b = false;
            
            if (item == null)
            {
                item = MakeItemToAdd();
            }
            
            FriendBoastListItemController listItemController = item.GetComponent<FriendBoastListItemController>();
            RankingItem rankingItem = rankingItems[idx];
            
            
            
            if(boastedlist.Contains(rankingItem.UserId) == true)
            {
                b = true;
            }
            
            listItemController.SetItemInfo(rankingItem.UserId, prvScore, b);
            listItemController.Count = idx;

            return item;
        }
        
        
    }

}
