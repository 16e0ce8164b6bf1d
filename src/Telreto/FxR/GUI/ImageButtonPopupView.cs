/*
 * Popup view that shows a text label and a banner texture loaded through LazyTexture from a URL.
 */
namespace Telreto.FxR.GUI {
	public class ImageButtonPopupView : PopupView {

		[UnityEngine.SerializeField]
		UILabel2 label;
		public override void Init() {
			base.Init();
		}
		protected override void OnDestroy() {
			base.OnDestroy();
		}

		public void SetLabel(string text) {
			label.text = text;
		}
		[UnityEngine.SerializeField]
		LazyTexture lazyTexture;
		public void SetBannerImage(string url) {
			// A url equal to "N" leaves the banner untouched.
			if(url != "N") {
				lazyTexture.SetTexture(url);
			}
		}
	}
}
