/*
 * Event notice popup: Init fills the description from the localized WinVote.Noty text, and
 * SetBannerImage loads a banner through LazyTexture.
 */
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class EventNotyView : PopupView
		{
				[SerializeField] UILabel2 description;
				[SerializeField] LazyTexture lazyTexture;
				public EventNotyView ()
				{
				}

				public override void Init ()
				{
						base.Init ();
						description.text = TextManager.Instance ["WinVote.Noty"];

				}

				protected override void OnDestroy ()
				{
						base.OnDestroy ();
				}

				public void SetBannerImage(string url)
				{
						// A url of "N" leaves the current banner untouched; empty or null urls
						// still reach SetTexture.
						if(url != "N")
						{
								lazyTexture.SetTexture(url);
						}
				}

		}

}
