/*
 * Pairs an actor with a weapon and derives combat values from how well they match: a bonus attack,
 * the weapon options that take effect, and whether attacks are melee.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class SlotModel : ModelBase
    {
        public string Id;

        public ActorModel ActorModel;
        public WeaponModel WeaponModel;

        #region Property
        /// <summary>
        /// The bonus is a share of the combined actor and weapon attack. It is 75% when the weapon
        /// type is the actor's preferred type and the weapon is also the actor's best weapon, 50%
        /// for a type match alone, and 25% for a best-weapon match alone. Otherwise, or when either
        /// model is missing, it is 0. Example: attacks of 40 + 60 = 100 with a type match alone
        /// give 50.
        /// </summary>
        public float BonusAttack
        {
            get
            {
                if (WeaponModel != null && ActorModel != null)
                {
                    bool bCorrespondType = false;
                    bool bCorrespondWeapon = false;

                    if (ActorModel.prefer == WeaponModel.type)
                        bCorrespondType = true;

                    // A null or empty best never matches, not even a weapon whose Id is empty.
                    if (ActorModel.best != string.Empty && ActorModel.best != null && WeaponModel.Id == ActorModel.best)
                        bCorrespondWeapon = true;

                    if (bCorrespondType && bCorrespondWeapon)
                        return (ActorModel.Attack + WeaponModel.Attack) * 0.75f;
                    else if (bCorrespondType && !bCorrespondWeapon)
                        return (ActorModel.Attack + WeaponModel.Attack) * 0.50f;
                    else if (!bCorrespondType && bCorrespondWeapon)
                        return (ActorModel.Attack + WeaponModel.Attack) * 0.25f;
                    else
                        return 0.00f;
                }
                else
                    return 0.00f;
            }
        }
        /// <summary>
        /// Null when either model is missing, and a new empty list when the types differ. Otherwise
        /// it is the weapon's own OptionList object, so changing the returned list changes the
        /// weapon.
        /// </summary>
        public List<string> ActiveOptionList
        {
            get
            {
                if (WeaponModel != null && ActorModel != null)
                {
                    bool bCorrespondType = false;

                    if (ActorModel.prefer == WeaponModel.type)
                        bCorrespondType = true;

                    if (bCorrespondType)
                        return WeaponModel.OptionList;
                    else
                        return new List<string>();
                }
                else
                    return null;
            }
        }
        public bool IsMeleeAttack
        {
            get
            {
                if (WeaponModel != null && ActorModel != null)
                {
                    return WeaponModel.IsMeleeAttack;
                }
                else
                {
                    // Without both models the slot counts as melee.
                    return true;
                }
            }
        }

        #endregion
    }
}
