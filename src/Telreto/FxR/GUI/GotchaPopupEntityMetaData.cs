/*
 * Typed access to the metadata dictionary that GotchaPopupController.Init reads. Each property
 * gets and sets one string key, such as popup, gotcha, slot, weapon, world_award and close_type,
 * plus the gotcha_action, world_action and retrain callbacks. Getters use as, so a value of
 * another type reads as null.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class GotchaPopupEntityMetaData : PopupEntityMetaData
    {
        public GotchaPopupEntityMetaData() : base()
        {
            // gotcha_type defaults to the text of GotchaPopupType.INFO. Init passes this string to
            // the next and re-draw callbacks, and the ticket fallback compares it with
            // ticket_gotcha.
            this["gotcha_type"] = GotchaPopupType.INFO.ToString();
        }

        public string Type
        {
            get { return this["type"] as string; }
            set { this["type"] = value; }
        }

        public string Popup
        {
            get { return this["popup"] as string; }
            set { this["popup"] = value; }
        }

        public GotchaModel Gotcha
        {
            get { return this["gotcha"] as GotchaModel; }
            set { this["gotcha"] = value; }
        }

        public SlotModel Slot
        {
            get { return this["slot"] as SlotModel; }
            set { this["slot"] = value; }
        }

        public WeaponModel Weapon
        {
            get { return this["weapon"] as WeaponModel; }
            set { this["weapon"] = value; }
        }

        /// <summary>
        /// Uses the same key as the constructor default, so setting it replaces that default.
        /// </summary>
        public string GotchaType
        {
            get { return this["gotcha_type"] as string; }
            set { this["gotcha_type"] = value; }
        }
        public WorldAwardModel World
        {
            get {return this["world_award"] as WorldAwardModel; }
            set {this["world_award"] = value; }
        }
        public System.Action<string> GotchaSomething
        {
            get { return this["gotcha_action"] as System.Action<string>; }
            set { this["gotcha_action"] = value; }
        }
        public System.Action ActionInWorld
        {
            get { return this["world_action"] as System.Action; }
            set { this["world_action"] = value; }
        }

        public System.Action Retrain
        {
            get { return this["retrain"] as System.Action; }
            set { this["retrain"] = value; }
        }

        public string CloseType
        {
            get { return this["close_type"] as string; }
            set { this["close_type"] = value; }
        }
    }
}
