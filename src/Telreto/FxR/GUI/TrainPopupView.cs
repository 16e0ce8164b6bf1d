/*
 * Popup for a training offer; each setter writes a currency sprite name, a price or an item name
 * straight into its widget.
 */
using UnityEngine;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
	public class TrainPopupView : PopupView
	{
		[SerializeField]
		private UISprite valuable;

		[SerializeField]
		private UILabel2 price;

		[SerializeField]
		private UILabel2 name;

		public override void Init()
		{
			base.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetSprite(string spriteName)
		{
			valuable.spriteName = spriteName;
		}

		public void SetPrice(int price)
		{
			// A price of 300 is displayed as "x 300".
			this.price.text = string.Format("x {0}", price);
		}

		public void SetName(string itmeName)
		{
			this.name.text = itmeName;
		}
	}
}
