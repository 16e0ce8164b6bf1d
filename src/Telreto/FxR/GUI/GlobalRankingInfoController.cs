/*
 * Fills the global ranking info popup with a banner image from the cached ranking info config and
 * a status that depends on the user's privacy setting. Init runs both steps once, after the view
 * is resolved.
 */
using Telreto.FxR;
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class GlobalRankingInfoController : PopupController
    {

        GlobalRankingInfoView globalRnkingInfoView;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            globalRnkingInfoView = view as GlobalRankingInfoView;

            SetGotchaBanner();

            SettingInfo();
        }

        void SetGotchaBanner()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // Nothing is shown if either the config or its URL key is absent.
            if (cache["config_global_ranking_info"] != null)
            {
                Hashtable gRankInfoSet = cache["config_global_ranking_info"] as Hashtable;

                if (gRankInfoSet["global_ranking_info_url"] != null)
                {
                    string url = gRankInfoSet["global_ranking_info_url"] as string;
                    globalRnkingInfoView.SetBannerImage(url);
                }
            }
        }

        void SettingInfo()
        {
            // These defaults (no problem, no reason string) are what the view receives when the
            // privacy type is anything other than Self.
            bool mistake = false;
            string mistakeStr = null;

            if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self)
            {
                // With privacy type Self, the view is told there is a problem, with the reason
                // "NotAgree".
                mistake = true;

                if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self)
                {
                    mistakeStr = "NotAgree";
                }

                else
                {
                    mistakeStr = "NotPlay";
                }
            }
            globalRnkingInfoView.SetMyStat(mistake, mistakeStr);
        }

    }
}
