/*
 * Turns one award entry from a Hashtable into a typed reward. Init matches product_type without
 * regard to case. For characters it builds a SlotModel under this object's transform, and for
 * weapons a WeaponModel; for currency and item rewards it records only an amount. The properties
 * then expose the kind, the amount and any generated models, and IsActor picks out character
 * awards.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR
{
    public class WorldAwardModel : ModelBase
    {
        public enum AwardType
        {
            Ap,
            Money,
            Cash,
            Weapon,
            Character,
            Gotcha_ticket,
            Berserk,
            Revival,
            None
        }

        [SerializeField]
        SlotModel slot;
        [SerializeField]
        WeaponModel weapon;
        [SerializeField]
        int amount;
        [SerializeField]
        AwardType awardType;

        [SerializeField]
        Transform modelParent;

        public SlotModel Slot
        {
            get
            {
                return slot;
            }
        }
        public WeaponModel Weapon
        {
            get
            {
                return weapon;
            }
        }
        public int Amount
        {
            get
            {
                return amount;
            }
        }
        public AwardType Type
        {
            get
            {
                return awardType;
            }
        }

        public override void Init(Hashtable info)
        {
            base.Init(info);

            // Set before the null check, so the parent is recorded even when info is null.
            modelParent = transform;

            if (info == null)
            {
                return;
            }

            if (info.ContainsKey("product_type"))
            {
                // ToLower makes the match case-insensitive, so "Weapon" and "WEAPON" both take the
                // weapon case.
                switch ((info["product_type"] as string).ToLower())
                {
                    case "character":
                        {
                            awardType = AwardType.Character;
                            if (info.ContainsKey("product_info"))
                            {
                                slot = GenerateSlotModel(info["product_info"] as Hashtable);
                                // Parenting the slot under this award's transform means Unity
                                // destroys it along with the award.
                                slot.transform.parent = modelParent;
                                slot.name = "SlotModel";
                            }
                            // slot is created only when product_info is present, so assigning
                            // inven_id depends on that key.
                            if (info.ContainsKey("inven_id"))
                                slot.ActorModel.InventoryKey = info["inven_id"] as string;
                            // amount must be a boxed double; 3.0 becomes 3.
                            if (info.ContainsKey("amount"))
                                amount = (int)((double)info["amount"]);
                            break;
                        }
                    case "weapon":
                        {
                            awardType = AwardType.Weapon;
                            if (info.ContainsKey("product_info"))
                            {
                                // Weapon awards get a bare WeaponModel initialised directly from
                                // product_info, which also runs its local data lookup.
                                WeaponModel weaponModel = new GameObject().AddComponent<WeaponModel>();
                                weaponModel.transform.parent = modelParent;
                                weaponModel.name = "WeaponModel";
                                weapon = weaponModel;
                                weapon.Init(info["product_info"] as Hashtable);
                            }
                            if (info.ContainsKey("inven_id"))
                                weapon.InventoryKey = info["inven_id"] as string;
                            if (info.ContainsKey("amount"))
                                amount = (int)((double)info["amount"]);
                            break;
                        }
                    case "money":
                        {
                            awardType = AwardType.Money;
                            // Currency and consumable awards carry only a count, read as a boxed
                            // double.
                            amount = (int)((double)info["amount"]);
                            break;
                        }
                    case "cash":
                        {
                            awardType = AwardType.Cash;
                            amount = (int)((double)info["amount"]);
                            break;
                        }
                    case "gotcha_ticket":
                        {
                            awardType = AwardType.Gotcha_ticket;
                            amount = (int)((double)info["amount"]);
                            break;
                        }
                    case "revival":
                        {
                            awardType = AwardType.Revival;
                            amount = (int)((double)info["amount"]);
                            break;
                        }
                    case "berserk":
                        {
                            awardType = AwardType.Berserk;
                            amount = (int)((double)info["amount"]);
                            break;
                        }
                    // Unrecognised types leave awardType and amount as they were.
                    default:
                        {
                            break;
                        }
                }
            }
        }

        // SlotModel 생성 
        SlotModel GenerateSlotModel(Hashtable infoForModel)
        {
            // The actor takes its data from the product info.
            var actorModelGO = new GameObject("ActorModel");
            var actorModel = actorModelGO.AddComponent<ActorModel>();
            if (actorModel != null)
            {
                actorModel.Init(infoForModel);
            }

            var weaponModelGO = new GameObject("WeaponModel");
            var weaponModel = weaponModelGO.AddComponent<WeaponModel>();
            if (weaponModel != null)
            {
                // Init(null) skips all parsing, and LoadClientData returns at once for the null or
                // empty Id, so this weapon keeps its field defaults.
                weaponModel.Init(null);
            }

            var slotModelGO = new GameObject("SlotModel");
            var slotModel = slotModelGO.AddComponent<SlotModel>();
            slotModel.ActorModel = actorModel;
            slotModel.WeaponModel = weaponModel;
            // Actor and weapon become children of the slot, which Init then parents under the
            // award.
            slotModel.ActorModel.transform.parent = slotModel.transform;
            slotModel.WeaponModel.transform.parent = slotModel.transform;
            return slotModel;
        }

        public bool IsActor()
        {
            // True only for character awards.
            return awardType == AwardType.Character;
        }
    }
}
