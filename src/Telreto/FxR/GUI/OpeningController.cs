/*
 * Shows the serialized textures as an image popup when initialized, and starts the game through
 * GamePlayController once the GUI reports that "ImagePopupPanel" has closed. The close handler is
 * added in Init and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class OpeningController : ControllerBase
    {
        [SerializeField] private List<Texture> textureList;

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
            // Without a GUIController, closing the popup never starts the game.
            if (GUIController.Instance != null)
                GUIController.Instance.EntityClosedEvent += CheckDestuctionOfOpening;
            ShowOpening();
        }

        public void ShowOpening()
        {
            // With an empty list no popup opens, so nothing here starts the game.
            if (textureList.Count > 0)
            {
                PopupUtil.ShowImagePopup(textureList);
            }
        }

        protected override void OnDestroy()
        {
            if (GUIController.Instance != null)
                GUIController.Instance.EntityClosedEvent -= CheckDestuctionOfOpening;
            base.OnDestroy();
        }

        private void CheckDestuctionOfOpening(string toCheck)
        {
            // Ordinal, case-sensitive match on the closed entity's name.
            if (toCheck.Equals("ImagePopupPanel"))
            {
                OnProgressButtonPressed();
            }
        }

        public void OnProgressButtonPressed()
        {
            GamePlayController.Instance.CallGameStartApi("T3_1", 3, null, null);
        }
    }
}
