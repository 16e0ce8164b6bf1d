/*
 * Typed metadata for an option change popup. The constructor sets a fixed title icon and fills the
 * title and message from TextManager keys. Each property reads or writes one key of the underlying
 * EntityMetaData, such as option, price_type and price_value. A controller later reads these back
 * by the same key strings.
 */
using System;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class OpChangePopupEntityMetaData : PopupEntityMetaData
    {
        public enum OpChangeResultType
        {
            RECHANGE,
            OK
        }

        /// <summary>
        /// base() has already set both button flags to true before the icon and texts are set here.
        /// </summary>
        public OpChangePopupEntityMetaData() : base()
        {
            TitleIconPath = "pop_icon_train";
            Title = TextManager.Instance["Inventory.SkillResetPopup.Title"];
            Message = TextManager.Instance["Inventory.SkillResetPopup.Contents"];
        }

        public List<string> Option
        {
            get { return (this["option"]) as List<string>; }
            set { this["option"] = value; }
        }

        public string PriceType
        {
            get { return this["price_type"] as string; }
            set { this["price_type"] = value; }
        }

        /// <summary>
        /// The getter unboxes directly to float. It throws if price_value was never set or holds
        /// another numeric type, such as a double.
        /// </summary>
        public float PriceValue
        {
            get { return (float)this["price_value"]; }
            set { this["price_value"] = value; }
        }

        public TemporalActorInfo PrevActor
        {
            get { return this["prev_actor"] as TemporalActorInfo; }
            set { this["prev_actor"] = value; }
        }

        public ActorModel RealActor
        {
            get { return this["actor_to_use"] as ActorModel; }
            set { this["actor_to_use"] = value; }
        }

        public string OpChangePopupType
        {
            get { return this["opChange_type"] as string; }
            // The value is stored upper-cased, so "reset" is kept as "RESET". Assigning null
            // throws, because ToUpper is called on it.
            set { this["opChange_type"] = value.ToUpper(); }
        }

        public Action ReChange
        {
            get { return this["reChange"] as Action; }
            set { this["reChange"] = value; }
        }
    }
}
