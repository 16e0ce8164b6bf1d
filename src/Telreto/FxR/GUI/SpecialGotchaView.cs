/*
 * Sets the mileage gotcha popup's bottom label from TextManager when the popup initialises.
 */
using UnityEngine;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
	public class SpecialGotchaView : PopupView
	{
		[SerializeField] UILabel2 btmText;

		public override void Init ()
		{
			base.Init ();
			btmText.text = TextManager.Instance ["Gotcha.StableLabels.Gotcha.MileageGotchaMax"];
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
