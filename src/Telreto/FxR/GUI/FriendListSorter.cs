/*
 * Sorts the friends list by the option picked in a dropdown. Init subscribes SortList to the
 * storage's FriendsSort event and makes the popup flip an arrow sprite on open and fold, and
 * OnDestroy removes both. Start fills the popup with localized entries. When the selection
 * changes, the chosen id is kept in savedId, SortList reorders the storage's Friends list, and
 * then ForceSort is called on the storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class FriendListSorter : ControllerBase
    {
        [SerializeField]
        private UIPopupList2 popup;
        [SerializeField]
        private UILabel2 selectedLabel;
        [SerializeField]
        private UISprite downMark;

        /// <summary>
        /// Last popup selectedId. It starts at 0, which is CharacterRankUp, so sorts triggered by
        /// the event before any selection sort by rank.
        /// </summary>
        private int savedId;

        /// <summary>
        /// 初期化イベント
        /// </summary>
        /// <param name="metadata">初期化時のパラメータ</param>
        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
            // モデルのイベントを登録
            if(ModelManager.Instance.FriendsStorage != null)
            {
                ModelManager.Instance.FriendsStorage.FriendsSort += this.SortList;
                ModelManager.Instance.FriendsStorage.Countable = false;
            }
            if(popup != null)
            {
                popup.onDropdownClicked = () =>
                {
                    // Both callbacks add the same 180-degree turn, so one open followed by one
                    // fold returns the arrow to where it started.
                    downMark.transform.Rotate(new Vector3(0, 0, 180));
                };
                popup.onDropdownFolded = () =>
                {
                    downMark.transform.Rotate(new Vector3(0, 0, 180));
                };
            }
        }

        protected override void OnDestroy()
        {
            if(ModelManager.Instance.FriendsStorage != null)
            {
                ModelManager.Instance.FriendsStorage.FriendsSort -= this.SortList;
            }
            if(popup != null)
            {
                popup.onDropdownClicked = null;
                popup.onDropdownFolded = null;
            }
        }

        public void OnSelectionChange()
        {
            this.savedId = popup.selectedId;
            this.SortList();
            if(ModelManager.Instance.FriendsStorage != null)
            {
                ModelManager.Instance.FriendsStorage.ForceSort();
            }
        }

        public void SortList()
        {
            FriendsStorage friendsStorage = ModelManager.Instance.FriendsStorage;
            // List.Sort reorders the list object returned by Friends in place, using the
            // comparison delegates from FriendSorters.
            List<FriendModel> friends = friendsStorage.Friends;

            // An id outside 0 to 2 matches no case, so the list and Countable are left unchanged.
            switch(this.savedId)
            {
                case (int)(SortBy.AttackUp):
                    friends.Sort(Sorters.FriendSorters.SortByAttack);
                    friendsStorage.Countable = false;
                    break;
                case (int)(SortBy.CooltimeUp):
                    friends.Sort(Sorters.FriendSorters.SortBySpeed);
                    friendsStorage.Countable = false;
                    break;
                case (int)(SortBy.CharacterRankUp):
                    friends.Sort(Sorters.FriendSorters.SortByRank);
                    friendsStorage.Countable = false;
                    break;
            }
        }

        public void Start()
        {
            this.selectedLabel.text = TextManager.Instance["Party.ListOverlayPanel.DropdownDefault"];
            // The popup is cleared before filling, so items set in the inspector are dropped. Item
            // positions must follow the SortBy order for ids to map correctly.
            this.popup.items.Clear();
            foreach(var item in TextManager.Instance.GetValue<ArrayList>("Party.ListOverlayPanel.DropdownList"))
            {
                popup.items.Add(item as String);
            }
        }

        /// <summary>
        /// The implicit values are CharacterRankUp 0, AttackUp 1 and CooltimeUp 2. These are
        /// compared with the popup's selectedId.
        /// </summary>
        enum SortBy
        {
            CharacterRankUp,
            AttackUp,
            CooltimeUp
        }
    }
}
