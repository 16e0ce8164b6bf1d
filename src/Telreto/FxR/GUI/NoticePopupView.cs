/*
 * Sets the title from the notice currently selected in NoticeStorage, which must be set before
 * Init.
 */
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI {
	public class NoticePopupView : ViewBase
	{
		[SerializeField]
		protected UILabel2 titleLabel;
				
		public override void Init ()
		{
			base.Init ();
			titleLabel.text = ModelManager.Instance.NoticeStorage.selectNotice.Title;
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
