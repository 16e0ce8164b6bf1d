/*
 * Gives typed properties over the string-keyed metadata of a training popup; the constructor sets
 * the icon, title and message text. TrainPopupController and TrainResultController read these same
 * keys.
 */
using System;
using UnityEngine;
namespace Telreto.FxR.GUI
{
	public class TrainPopupEntityMetaData : PopupEntityMetaData
	{
		public enum TrainResultType {
			RETRAIN = 0,
			OK = 1
		}

		public TrainPopupEntityMetaData()
		{
			TitleIconPath = "pop_icon_train";
			Title = TextManager.Instance["Inventory.TrainPopup.Title"];
			Message = TextManager.Instance["Inventory.TrainPopup.Contents"];
		}

		public string PriceType {
			get {
				return this["price_type"] as string;
			}
			set {
				this["price_type"] = value;
			}
		}
		public int PriceValue {
			get {
				// Unboxing throws if price_value is unset or not an int.
				return (int)this["price_value"];
			}
			set {
				this["price_value"] = value;
			}
		}
		public string Name {
			get {
				return this["name"] as string;
			}
			set {
				this["name"] = value;
			}
		}
		public TemporalActorInfo PrevActor {
			get {
				return this["prev_actor"] as TemporalActorInfo;
			}
			set {
				this["prev_actor"] = value;
			}
		}
		public ActorModel RealActor {
			get {
				return this["actor_to_use"] as ActorModel;
			}
			set {
				this["actor_to_use"] = value;
			}
		}
		public string TrainPopupType {
			get {
				return this["train_type"] as string;
			}
			set {
				// Upper-casing lets the stored value match TrainResultType names, for example
				// "retrain" becomes "RETRAIN"; a null value throws here.
				this["train_type"] = value.ToUpper();
			}
		}
		public Action Retrain {
			get {
				return this["retrain"] as Action;
			}
			set {
				this["retrain"] = value;
			}
		}
	}
}
