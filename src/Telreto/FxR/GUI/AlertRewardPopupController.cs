/*
 * Extends the popup controller to show a reward line. After base initialisation it casts the view
 * and passes the optional reward_msg text to it.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class AlertRewardPopupController : PopupController
    {
        protected AlertRewardPopupView alertRewardPopupView;
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // base.Init has already received the null metadata; only the reward part is skipped.
            if(metaData == null)
            {
                return;
            }

            alertRewardPopupView = view as AlertRewardPopupView;

            if(metaData["reward_msg"] != null) 
            {
                alertRewardPopupView.SetRewardMessage(metaData["reward_msg"] as string);
            }
        }
    }
}
