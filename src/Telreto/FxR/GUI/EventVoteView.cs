/*
 * Event vote popup that loads a banner image through LazyTexture and shows a caller-supplied label
 * text.
 */
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class EventVoteView : PopupView
		{
				[SerializeField] LazyTexture lazyTexture;
				[SerializeField] UILabel2 label;
				public EventVoteView ()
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
				public void SetBannerImage(string url)
				{
						// Only "N" skips loading; empty or null urls are still passed to
						// SetTexture.
						if(url != "N")
						{
								lazyTexture.SetTexture(url);
						}
				}
				public void SetLabel(string text)
				{
						label.text = text;
				}
		}

}
