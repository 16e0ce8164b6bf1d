/*
 * Gives named, typed access to inventory popup settings stored under string keys in the popup
 * metadata. Setting InventoryType also picks the title icon, actor or weapon. The constructor
 * fills in the default cancel text, title and actor icon.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class InventoryEntityMetaData : PopupEntityMetaData {
        public string InventoryKey {
            get {
                return this[ "target_id" ] as string;
            }
            set {
                this[ "target_id" ] = value;
            }
        }

        public string InventoryType {
            get {
            return this[ "target_type" ] as string;
            }
            set {
                this[ "target_type" ] = value;
                // Any value other than the ACTOR name, including null, selects the weapon icon.
                if(value == InventoryItemType.ACTOR.ToString())
                    TitleIconPath = "inven_list_icon_character";
                else
                    TitleIconPath = "inven_list_icon_weapon";
            }
        }

        public string PopupType
        {
            get {
            return this[ "inventory_popup_type"] as string;
            }
            set {
                this["inventory_popup_type"] = value;
        }
    }

        public int TargetSlot {
            get {
                // The int unboxing cast throws if the stored value is not a boxed int; MercSelect
                // and SlotNum have the same rule for bool and int.
                return (int)this[ "target_slot" ];
            }
            set {
                this[ "target_slot" ] = value;
            }
        }

        public bool MercSelect {
            get {
                return (bool)this[ "merc_select" ];
            }
            set {
                this[ "merc_select" ] = value;
            }
        }

        public enum InventoryPopupType {
            Normal,
            For_sell,
        }


    public string InvenType {
        get {
            return this[ "InvenType" ] as string;
        }
        set {
            this[ "InvenType" ] = value;
        }
    }


    public int SlotNum {
        get {
            return (int)this[ "SlotNum" ];
        }
        set {
            this[ "SlotNum" ] = value;
        }
    }

        public InventoryEntityMetaData()
            : base()
        {
            // These defaults assume an actor inventory; a later InventoryType assignment can
            // replace the icon.
            CancelButtonText = TextManager.Instance[ "Inventory.InventoryAdd" ];
            Title = TextManager.Instance[ "Inventory.ActorTitle" ];
            TitleIconPath = "inven_list_icon_character";
        }
    }
}
