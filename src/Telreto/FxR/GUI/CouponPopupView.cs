/*
 * Popup view with no behavior of its own; its Init and OnDestroy just forward to PopupView.
 */
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class CouponPopupView : PopupView
		{
				public CouponPopupView ()
				{
				}

				public override void Init ()
				{
						base.Init ();
				}

				protected override void OnDestroy ()
				{
						base.OnDestroy ();
				}
		}

}
