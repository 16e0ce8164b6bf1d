/*
 * Shows a vote confirmation popup for one team, taking the team name from the msg metadata. The
 * label is built from a localized format string with the team upper-cased, and the banner URL is
 * looked up per team in the cached special-vote config. Pressing vote hands the team back through
 * the string callback.
 */
using Telreto.FxR;
using System;
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class EventVoteController : PopupController
    {
        EventVoteView eventVoteView;
        System.Action<string> okayAction;
        string team;


        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            eventVoteView = view as EventVoteView;

            if (metaData["msg"] != null)
            {
                // SetText and SetGotchaBanner both read this value, so it has to be set before
                // they run.
                team = metaData["msg"] as string;
            }

            if (metaData["okay_action_type_string"] != null)
            {
                okayAction = metaData["okay_action_type_string"] as System.Action<string>;
            }

            SetGotchaBanner();
            SetText();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void SetText()
        {
            eventVoteView.SetLabel(string.Format(TextManager.Instance["WinVote.Select"], team.ToUpper()));
        }


        void SetGotchaBanner()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            if (cache["config_special_vote"] != null)
            {
                Hashtable spEventHashSet = cache["config_special_vote"] as Hashtable;
                string str = "special_vote_url_team";
                // The key uses the team exactly as given, not upper-cased. For example, team "A"
                // gives "special_vote_url_teamA".
                str += team;

                if (spEventHashSet[str] != null)
                {
                    string url = spEventHashSet[str] as string;
                    eventVoteView.SetBannerImage(url);
                }
            }
        }


        // 팀선택
        private void OnVoteButtonPressed()
        {
            // Passes the team name as read from msg, unchanged by the label's upper-casing.
            okayAction(team);
        }


    }

}
