/*
 * Thin view for a generic popup whose setters write caller-supplied text straight into the title,
 * message and cost labels and swap the title icon by sprite name; it keeps no state, so after Init
 * the setters may be called in any order.
 */
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class CustomPopupView : ViewBase
		{
				[SerializeField] protected UILabel2		titleLabel;
		[SerializeField] protected UISprite titleIconSprite;
		[SerializeField] protected UILabel2		messageLabel;
				[SerializeField] protected UILabel2		costLabel;
		
				public CustomPopupView ()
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

				public void setTitle( string _title )
				{
						titleLabel.text = _title;
						
				}

		public void setTitleIconSprite(string _spriteName)
		{
			titleIconSprite.spriteName = _spriteName;
		}

				public void setMessage( string _msg )
				{
						messageLabel.text = _msg;
				}
		public void setCost( string _msg )
		{
						costLabel.text = _msg;
		}

}

}
