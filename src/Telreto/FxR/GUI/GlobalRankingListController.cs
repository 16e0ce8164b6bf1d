/*
 * Feeds a lazily loaded list: the base class asks for the item count and then for one row at a
 * time. Each row is filled from rankingItems by index, given its rank, and crowned if it is in the
 * top three. A separate pass finds the player's own entry and reports its position to the
 * GlobalRankingController under the same root transform.
 */
using Telreto.FxR;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telreto.FxR.Api;


namespace Telreto.FxR.GUI
{

    public class GlobalRankingListController : ListControllerBase2
    {
        /// <summary>
        /// One row of the ranking. IsMine marks the current user's entry, which setMyRanking
        /// searches for.
        /// </summary>
        private struct RankingItem
        {
            public string UserId;
            public long Score;
            public bool IsMine;
            public string ProfileUrl;
        }

        private List<RankingItem> rankingItems = new List<RankingItem>();

        ArrayList GlobalRankingList = new ArrayList();


        public override void Init(EntityMetaData metaData)
        {

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        void MakeRivalList()
        {
        }

        void setMyRanking()               // 내 유저 랭킹 찾기
        {
            // idx is incremented before the check, so the first entry reports 1, matching the
            // 1-based rank shown on the rows.
            int idx = 0;
            foreach (RankingItem item in rankingItems)      // 등록되있는 랭킹 항목들을 하나씩 돌려봄
            {
                idx++;                                      // 찾는중
                if (item.IsMine)
                {
                    // The popup is found from the root transform, so the list only has to share a
                    // hierarchy with it. Because of the break, only the first IsMine entry is
                    // reported.
                    GlobalRankingController popup = transform.root.GetComponentInChildren<GlobalRankingController>();
                    popup.SetMyRanking(idx);                // 찾으면 넘긴다.
                    break;
                }
            }
        }
        // Use below functions for lazy loading system
        // -------------------------------

        public override int GetListItemCount()
        {
            return rankingItems.Count;
        }

        public override Transform GetListItem(int idx, Transform recycle)
        {
            // The base passes either an earlier row to reuse or null, in which case a new row is
            // made. In both cases the info, rank, Count and crown are all set again, so a reused
            // row shows the new entry.
            Transform list = recycle;
            if (list == null)
            {
                list = MakeItemToAdd();
            }
            GlobalRankingListItemController controller = list.GetComponent<GlobalRankingListItemController>();
            RankingItem item = rankingItems[idx];
            controller.SetItemInfo(item.UserId, item.Score, item.IsMine, item.ProfileUrl);
            controller.SetRank(idx);
            controller.Count = idx;

            // Indexes 0 to 2 get a crown with the index as the standing; for example, the second
            // row gets SetCrown(true, 1). Every other row has the crown turned off, which clears
            // crowns left on recycled rows.
            if (idx < 3)
            {
                controller.SetCrown(true, idx);
            }
            else
            {
                controller.SetCrown(false);
            }
            return list;
        }

        // -------------------------------
        // Lazy loading system End
    }

}
