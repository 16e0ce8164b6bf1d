/*
 * Popup that shows a vote-result label and an optional banner. Init reads the team text from msg
 * and two cache keys from config_data and image_url. SetText then formats WinVote.VoteSucceed with
 * the team, and SetGotchaBanner resolves the banner URL through the API cache.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;



namespace Telreto.FxR.GUI
{
    public class ImageButtonPopupController : PopupController
    {
        private string team;
        private string configData;
        private string imageUrl;
        
        private ImageButtonPopupView imageButtonPopupView;


        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            imageButtonPopupView = view as ImageButtonPopupView;


            if(metaData["msg"] != null)
            {
                team = metaData["msg"] as string;
            }

            if (metaData["config_data"] != null)
            {
                configData = metaData["config_data"] as string;
            }

            if (metaData["image_url"] != null)
            {
                imageUrl = metaData["image_url"] as string;
            }

            SetText ();
            SetGotchaBanner ();
        }


        void SetText()
        {
            imageButtonPopupView.SetLabel (string.Format(TextManager.Instance["WinVote.VoteSucceed"], team));
        }


        /// <summary>
        /// Two-step lookup: the cache entry under configData must be a Hashtable, and its value
        /// under imageUrl is the URL. If either is missing, no banner is set.
        /// </summary>
        void SetGotchaBanner()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;

            if (cache [configData] != null) {
                Hashtable htConfig = cache[configData] as Hashtable;
                if (imageUrl != null && htConfig [imageUrl] != null) {
                    string url = htConfig [imageUrl] as string;
                    imageButtonPopupView.SetBannerImage (url);
                }

            }
        }

    }

}
