/*
 * Opens the image popup with the content named in metadata: a single texture, a URL or a texture
 * list. The keys are checked in that order, so the first one present wins. An "okay_action" key
 * enables the image button. The skip button closes the popup through the cancel path.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class ImagePopupController : PopupController
    {
        [SerializeField]
        ImageListController imageListController;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            ImagePopupView imageView = view as ImagePopupView;
            // Only one source is used; if "texture" is present, "url" and "texture_list" are
            // ignored.
            if(metaData.Dictionary.ContainsKey("texture")) {
                imageView.SetImageTexture(metaData["texture"] as Texture);
            }
            else if(metaData.Dictionary.ContainsKey("url")) {
                imageView.SetImageTextureUrl(metaData["url"] as string);
            }
            else if(metaData.Dictionary.ContainsKey("texture_list")) {
                imageListController.SetImageTexture(metaData["texture_list"] as List<Texture>);
            }

            if(metaData.Dictionary.ContainsKey("okay_action")) {
                imageView.ImageButtonEnabled = true;
            }
        }

        /// <summary>
        /// image list일 때 버튼 누르면 호출
        /// </summary>
        public void OnSkipButtonPressed()
        {
            // Skipping closes the popup the same way as cancel.
            OnCancelPressed();
        }

    }
}
