/*
 * Shows one image in a popup, either from a texture already in memory via SetImageTexture or from
 * a URL passed to the lazyTexture wrapper via SetImageTextureUrl. The URL path shows a loading
 * message, and Update then checks lazyTexture.IsLoaded on every frame. The first time it reports
 * loaded, ShowImage runs and isLoaded stops any further runs. ShowImage either shows a failure
 * message when the UITexture has no texture or calls SetImagePopup, which hides the loading
 * visuals and sizes the click collider to the image.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// ImagePopupView
    /// </summary>
    public class ImagePopupView : PopupView
    {
        /// <summary> テクスチャ </summary>
        [SerializeField] private UITexture image;
        /// <summary> テクスチャラッパー </summary>
        [SerializeField] private LazyTexture lazyTexture;
        /// <summary> ロード完了済み </summary>
        [SerializeField] private bool isLoaded;
        /// <summary> ロードビュー </summary>
        [SerializeField] private GameObject loading;
        /// <summary> メッセージラベル </summary>
        [SerializeField] private UILabel2 label;
        /// <summary> 背景 </summary>
        [SerializeField] private GameObject background;
        /// <summary> 閉じるボタン </summary>
        [SerializeField] private GameObject closeButton;
        /// <summary> 画像クリックコライダ </summary>
        [SerializeField] private BoxCollider imageButtonCollider;
        /// <summary> ImageButtonを有効か否か </summary>
        [SerializeField] public bool ImageButtonEnabled;

        /// <summary>
        /// テクスチャー設定（キャッシュ済みテクスチャ）
        /// </summary>
        /// <param name="texture"></param>
        public void SetImageTexture(Texture texture)
        {
            this.image.mainTexture = texture;
            this.ShowImage();
        }

        /// <summary>
        /// テクスチャー設定（URL指定）
        /// </summary>
        /// <param name="url"></param>
        public void SetImageTextureUrl(string url)
        {
            this.lazyTexture.SetTexture(url);
            this.label.text = TextManager.Instance["Common.ImagePopup.Loading"];
        }

        public void Update()
        {
            if (!this.isLoaded && this.lazyTexture.IsLoaded)
            {
                this.ShowImage();
                this.isLoaded = true;
            }
        }

        private void ShowImage()
        {
            // The check reads the UITexture's mainTexture, so a null passed to SetImageTexture
            // also ends in the failure message.
            if (this.image.mainTexture == null)
            {
                this.label.text = TextManager.Instance["Common.ImagePopup.Failed"];
                this.loading.SetActive(false);
                return;
            }
            this.SetImagePopup();
        }

        /// <summary>
        /// 画像表示
        /// </summary>
        public void SetImagePopup()
        {
            this.loading.SetActive(false);
            this.label.gameObject.SetActive(false);
            background.SetActive(false);
            closeButton.GetComponent<UIAnchorByPixel>().enabled = true;
            // MakePixelPerfect runs before the collider is sized, so the collider takes the
            // image's scale as it is after that adjustment; the collider's z size keeps its
            // current value.
            this.image.MakePixelPerfect();
            var size = imageButtonCollider.size;
            size.x = image.transform.localScale.x;
            size.y = image.transform.localScale.y;
            imageButtonCollider.size = size;
            // The click collider is active only if ImageButtonEnabled was set before this call.
            imageButtonCollider.enabled = ImageButtonEnabled;
            
        }

    }
}
