/*
 * Boast popup controller. Init passes the prv_score metadata value to the friend list in its
 * children, and OnCloseButton closes every popup and returns to the main page.
 */
using UnityEngine;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
    public class BoastToFriendController : PopupController
    {
        private BoastFriendListController friendListController;
        
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            friendListController = this.GetComponentInChildren<BoastFriendListController>();
            // prv_score must hold a boxed int, otherwise the cast throws.
            friendListController.prvScore = (int)metaData["prv_score"];
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        
        public void OnCloseButton()
        {
            GUIController.Instance.CloseEntityAllPopups();
            GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", null);
        }
    }
}
