/*
 * Shows a training result from metadata: the result type, the actor before training and the actor
 * now. A close button and a retrain button are provided, and the retrain button runs the supplied
 * action.
 */
using System;
using UnityEngine;
namespace Telreto.FxR.GUI
{
	public class TrainResultController : PopupController
	{
		TrainResultView trainResultView;
        TemporalActorInfo prevActor;
        ActorModel realActor;
        Action Retrain;

		public override void Init(EntityMetaData metadata)
		{
			base.Init (metadata);
            
			this.trainResultView = view as TrainResultView;

			if(metadata["train_type"] != null) {
				// Parses train_type into TrainResultType with OK passed as the default;
				// TrainPopupEntityMetaData stores this value upper-cased.
				trainResultView.SetType(EnumParser.Parse<TrainPopupEntityMetaData.TrainResultType>(metadata["train_type"] as string,TrainPopupEntityMetaData.TrainResultType.OK));
			}
			if(metadata["prev_actor"] != null) {
				this.prevActor = metadata["prev_actor"] as TemporalActorInfo;
				trainResultView.SetPrevActor(this.prevActor);
			}
			if(metadata["actor_to_use"] != null) {
				this.realActor = metadata["actor_to_use"] as ActorModel;
				trainResultView.SetNowActor(this.realActor);
			}
			if(metadata["retrain"] != null) {
				this.Retrain = metadata["retrain"] as Action;
			}
		}
		protected override void OnDestroy()
		{
			base.OnDestroy ();
		}

        public void OnCloseButtonPressed()
        {
            UnityEngine.Debug.Log("OnCloseButtonPressed");
            GUIController.Instance.CloseEntityPopupExceptTooltip();
        }
		public void OnRetrainButtonPressed()
		{
			// Closes this popup first; Retrain runs afterwards when present.
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			if(this.Retrain != null) {
				Retrain.Invoke();
			}

		}
	}
}
