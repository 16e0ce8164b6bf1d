/*
 * Shows an event notice popup whose banner URL comes from the cached special-vote config. On close
 * it clears the storage's VoteItem flag, closes every popup and runs the optional okay callback.
 */
using Telreto.FxR;
using System;
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class EventNotyController : PopupController
    {
        EventNotyView eventNotyView;
        System.Action FromMainController;


        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            if (metaData["okay_action"] != null)
            {
                FromMainController = metaData["okay_action"] as System.Action;
            }

            // This must come before SetGotchaBanner, which calls into this view.
            eventNotyView = view as EventNotyView;
            SetGotchaBanner();
        }

        public void OnCloseButton()
        {
            // The flag is cleared before the popups close and before the callback runs, so the
            // callback already sees VoteItem as false.
            ModelManager.Instance.PresentStorage.VoteItem = false;
            GUIController.Instance.CloseEntityAllPopups();

            if (FromMainController != null)
            {
                FromMainController();
            }
        }

        void SetGotchaBanner()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // Both the config entry and its URL key are optional; if either is missing, the banner
            // is left unchanged.
            if (cache["config_special_vote"] != null)
            {
                Hashtable spEventHashSet = cache["config_special_vote"] as Hashtable;

                if (spEventHashSet["special_vote_url_noty"] != null)
                {
                    string url = spEventHashSet["special_vote_url_noty"] as string;
                    eventNotyView.SetBannerImage(url);
                }

            }
        }

    }
}
