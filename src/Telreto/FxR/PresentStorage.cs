/*
 * Mirrors the player's mailbox of gifts as PresentModel components on new GameObjects parented
 * under presentsParent. Init subscribes to the API cache. A "PostList" change rebuilds all models,
 * a "PostIdxList" change sends an offline take-all request and removes the listed ids, and
 * "DeletePost" removes one id. After each handler, the settings' message count is updated and
 * PresentListChanged is raised. Outside the in-game scene, Update advances each gift's expire
 * timer roughly once a second and asks for a fresh message list when any has expired.
 */
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class PresentStorage : StorageBase
    {
        [SerializeField]
        private readonly List<PresentModel> presents = new List<PresentModel>();

        [SerializeField]
        private GameObject presentsParent;

        public event Action PresentListChanged;

        /// <summary>
        /// Wall-clock Unix time of the last counted Update; -1 until the first one, so the first
        /// delta is 0.
        /// </summary>
        private double _lastUpdatedTime = -1;
        /// <summary>
        /// Seconds gathered since the timers were last advanced.
        /// </summary>
        private double _accTime = 0;

        public List<PresentModel> Presents
        {
            get
            {
                return presents;
            }
        }

        /// <summary>
        /// Keeps a second message reload from starting while one is pending; cleared only in the
        /// load's completion callback.
        /// </summary>
        bool isOnApi = false;
        /// <summary>
        /// Starts at 1 and is set to 100 at the end of each OnPresentDataChanged call.
        /// </summary>
        int max_present = 1;
        int present_count = 0;
        bool voteItem = false;

        public int Max_present{get{return max_present;} set {max_present = value;}}
        public int Present_count{get{return present_count;}}

        public bool VoteItem {
            get {
                return this.voteItem;
            }
            set {
                voteItem = value;
            }
        }


        /// <summary>
        /// 받을 수 있는 보상이 있는지
        /// </summary>
        public bool Receivable
        {
            get
            {
                int count = 0;

                // True exactly when the list holds at least one gift.
                for (int i = 0; i < presents.Count; i++)
                {
                    count ++;
                }

                return count == 0 ? false : true;
            }
        }
        


        public override void Init()
        {
            base.Init();

            Telreto.FxR.Common.MemoryKeyValueCache cache = Telreto.FxR.Api.ApiManager.Instance.Cache;
            cache.Register(OnPresentDataChanged, new string[] { "PostList", "PostIdxList" });
            cache.Register(OnDeletePresentDataChanged, new string[]{ "DeletePost"} );
        }

        public void Update()
        {
            // While the in-game scene is loaded, _lastUpdatedTime isn't advanced either, so the
            // first Update afterward adds the whole skipped interval.
            if (SceneLoadManager.Instance.IsInGameLoaded) return;

            double unixNow = TimeUtil.UnixTimeNow();
            if (_lastUpdatedTime < 0)
                _lastUpdatedTime = unixNow;
            double deltaTime = unixNow - _lastUpdatedTime;
            _lastUpdatedTime = unixNow;

            _accTime += deltaTime;
            
            // Timers receive the accumulated time at once: three frames of 0.4 s pass 1.2 s, then
            // the total resets to 0.
            if (_accTime > 1)
            {
                bool refreshFromList = false;
                foreach (var present in presents)
                {
                    present.UpdateExpireTimer(_accTime);
                    if (present.ExpireTimer < 0)
                    {
                       refreshFromList = true;
                    }
                }
                if (refreshFromList)
                {
                    RefreshMessage();
                }
                _accTime = 0;
            }
        }

        public void RefreshMessage()
        {
            if (isOnApi == false)
            {
                isOnApi = true;

                PageInfoUtil.LoadMessageInfo(() =>
                {
                    isOnApi = false;
                });
            }
        }
        
        private void OnPresentDataChanged(Hashtable previous, Hashtable changed)
        {
            // PostList takes priority, so a change carrying both keys is handled only as a full
            // rebuild.
            if (changed.ContainsKey("PostList"))
            {
                ClearPresentsModels();
                ArrayList presentList = changed["PostList"] as ArrayList;

                foreach (Hashtable item in presentList)
                {
                    // Keys arrive as JSON numbers, so they are unboxed as double before the int
                    // cast.
                    int id = (int)((double)item["Key"]);
                    Hashtable content = item["Value"] as Hashtable;

                    if (content != null)
                    {
                        GameObject gameObject = new GameObject("present-" + id.ToString());
                        PresentModel present = gameObject.AddComponent<PresentModel>();
                        present.transform.parent = presentsParent.transform;
                        present.Init(content, id);

                        presents.Add(present);
                    }
                }
                // The count compared and stored here is the raw list size, including entries
                // skipped for having no content.
                if (ModelManager.Instance.SettingStorage.PrevMessageBoxCount < presentList.Count)
                {
                    ModelManager.Instance.SettingStorage.messageBoxAni = true;
                }
                else
                {
                    ModelManager.Instance.SettingStorage.messageBoxAni = false;
                }
                ModelManager.Instance.SettingStorage.PrevMessageBoxCount = presentList.Count;
                present_count = presentList.Count;
            }
            else if (changed.ContainsKey("PostIdxList"))
            {
                ArrayList presentList = changed["PostIdxList"] as ArrayList;
                
                Hashtable t;
                Hashtable total = new Hashtable();
                total.Add("Ruby", OfflineManager.Instance.Ruby);
                t = total;
                // The request is sent first, and the local removal below runs without waiting for
                // its result.
                Telreto.FxR.Api.ApiManager.Instance.CallApi(
                    "ReqPostTakeAllProcessorOffline",
                    t,
                    (Hashtable offDatas) =>
                    {
                        OfflineManager.Instance.SummonStoneToMoney();
                    },
                    (int code, string message, Hashtable param) =>
                    {
                        Telreto.FxR.GUI.GUIController.Instance.CloseEntityAllOverlayPanels();
                        ErrorHandleUtil.ApiErrorHandler(code, message, param);
                    }
                );

                for(int i = 0; i < presentList.Count; i++)
                {
                    int idx = Convert.ToInt32(presentList[i]);
                    // An id with no matching model gives null, and removing null from the list
                    // changes nothing.
                    PresentModel pModel = ModelManager.Instance.PresentStorage.Presents.Find(delegate(PresentModel param){
                        return param.Id == idx;
                    });
                    ModelManager.Instance.PresentStorage.Presents.Remove(pModel);
                    if (pModel != null)
                    {
                        UnityEngine.Object.DestroyImmediate(pModel);
                    }
                }
                ModelManager.Instance.SettingStorage.PrevMessageBoxCount = ModelManager.Instance.PresentStorage.Presents.Count;
                present_count = ModelManager.Instance.SettingStorage.PrevMessageBoxCount;
            }
            // Set to 100 whichever branch ran, including when neither key was present.
            max_present = 100;
            if ( PresentListChanged != null)
                PresentListChanged();
        }

        private void OnDeletePresentDataChanged(Hashtable previous, Hashtable changed)
        {
            // The id is read from the cache itself rather than from the changed table.
            int idx = Convert.ToInt32(ApiManager.Instance.Cache["DeletePost"]);
            PresentModel pModel = ModelManager.Instance.PresentStorage.Presents.Find(delegate(PresentModel param){
                return param.Id == idx;
            });
            ModelManager.Instance.PresentStorage.Presents.Remove(pModel);
            if (pModel != null)
            {
                UnityEngine.Object.DestroyImmediate(pModel);
            }
            ModelManager.Instance.SettingStorage.PrevMessageBoxCount = ModelManager.Instance.PresentStorage.Presents.Count;
            present_count = ModelManager.Instance.PresentStorage.Presents.Count;

            if (PresentListChanged != null)
                PresentListChanged();
        }

        /// <summary>
        /// Destroys each gift's GameObject under presentsParent together with its component.
        /// </summary>
        private void ClearPresentsModels()
        {
            // Destroys each gift's GameObject, then empties the list.
            foreach (PresentModel present in presents)
            {
                UnityEngine.Object.DestroyImmediate(present.gameObject);
            }
            presents.Clear();
        }
    }
}
