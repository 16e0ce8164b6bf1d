/*
 * Sets up a training confirmation popup from metadata: an icon, a price, a name, and an optional
 * cancel action that runs when cancel closes the popup.
 */
using System;
using UnityEngine;
namespace Telreto.FxR.GUI
{
	public class TrainPopupController : PopupController
	{
		TrainPopupView trainPopupView;
		Action _cancelAction;

		public override void Init(EntityMetaData metadata)
		{
			base.Init (metadata);

			trainPopupView = view as TrainPopupView;
			if(trainPopupView != null) {
				if(metadata["price_type"] != null) {
					// The sprite name is "pop_icon_" plus the price type, for example
					// "pop_icon_ruby".
					trainPopupView.SetSprite(("pop_icon_"+metadata["price_type"]) as string);
				}
				if(metadata["price_value"] != null) {
					// price_value must be a boxed int for this cast.
					trainPopupView.SetPrice((int)metadata["price_value"]);
				}
				if(metadata["name"] != null) {
					trainPopupView.SetName(metadata["name"] as string);
				}
				_cancelAction = metadata["cancel_action"] as Action;
			}
		}
		protected override void OnDestroy()
		{
			base.OnDestroy ();
		}

		public virtual void OnCancelButton()
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			if(_cancelAction != null) {
				_cancelAction.Invoke();
			}
		}
	}
}
