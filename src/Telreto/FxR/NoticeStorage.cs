/*
 * Keeps the list of notices shown to the player and the one currently selected. Init creates both
 * and subscribes to the API cache for the NoticeList key, and OnDestroy drops that subscription.
 * When the cache reports a change, the list is cleared if the cache holds a NoticeList array.
 * tempNoticeInit fills the list with sample entries instead.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class NoticeStorage : StorageBase
    {
        /// <summary>
        /// One notice: its index, title, short text, time text and a list of URLs. All strings
        /// start empty, and the URL list starts empty rather than null.
        /// </summary>
        public class NoticeData
        {
            public int NoticeIdx;
            public string Title;
            public string ShortMsg;
            public string MsgTime;
            public List<string> noticeUrl;

            public NoticeData()
            {
                Title = string.Empty;
                ShortMsg = string.Empty;
                MsgTime = string.Empty;
                noticeUrl = new List<string>();

            }
        }

        public List<NoticeData> NoticeDataList;
        public NoticeData selectNotice;

        public override void Init()
        {
            base.Init();
            NoticeDataList = new List<NoticeData>();
            selectNotice = new NoticeData();

            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Register(OnApiDataChanged, "NoticeList");
        }

        public void OnDestroy()
        {
            ApiManager apiManager = ApiManager.Instance;

            // The manager or its cache can already be gone during teardown, so unregistering is
            // skipped instead of throwing.
            if (apiManager != null && apiManager.Cache != null)
            {
                apiManager.Cache.Unregister(OnApiDataChanged);
            }
        }

        void OnApiDataChanged(Hashtable prev, Hashtable changed)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;

            var tableList = cache["NoticeList"] as ArrayList;

            // When the cache has no NoticeList array, the current list is left as it was.
            if (tableList != null)
            {
                NoticeDataList.Clear();
                foreach (Hashtable value in tableList)
                {
                    NoticeData noticeData = new NoticeData();
                }
            }
        }

        /// <summary>
        /// Replaces whatever the list holds with ten numbered sample notices, each with three
        /// placeholder URLs.
        /// </summary>
        public void tempNoticeInit()
        {
            NoticeDataList.Clear();
            for (int i = 0; i < 10; i++)
            {
                NoticeData noticeData = new NoticeData();
                noticeData.Title = "[TITLE] NOTICE MSG " + i;
                noticeData.ShortMsg = "SHORT MSG " + i;
                noticeData.MsgTime = "2013.11.06";

                for (int j = 0; j < 3; j++)
                {
                    noticeData.noticeUrl.Add("tempUrl");
                }

                NoticeDataList.Add(noticeData);
            }
        }
    }
}
