/*
 * Fills one inventory cell for either a weapon or an actor: rank colour and icon, equipped-slot
 * number, attack and speed figures, a levelled name with an optional reinforce suffix, thumbnail,
 * option icons and a best-item marker. Both SetItemInfo overloads share SetRank and SetSlot and
 * run the same sequence of steps on their model. The slot and best-item checks read
 * ModelManager.Instance.InventoryStorage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class InventoryItemView : ViewBase
    {
        #region InspectorMember
        [SerializeField]
        UISprite background;

        [SerializeField]
        UILabel2 attack;
        [SerializeField]
        UILabel2 itemname;
        [SerializeField]
        UILabel2 speed;
        [SerializeField]
        UILabel2 slotNumber;

        [SerializeField]
        GameObject slot;
        [SerializeField]
        UISprite rankIcon;
        
        [SerializeField]
        UITexture face;

        /// <summary>
        /// Option icon sprites; only the first OptionList.Count of them are shown for an item.
        /// </summary>
        [SerializeField]
        List<UISprite> skillIcon;

        [SerializeField]
        UIButton lockButton;

        /// <summary>
        /// Indexed by ModelUtil.ToIntRank, so it needs an entry for every index that function
        /// returns for a shown rank.
        /// </summary>
        [SerializeField]
        List<Color> rankColors;

        [SerializeField]
        UILabel2 type;

        [SerializeField]
        GameObject BestItem;
        #endregion

        public override void Init()
        {
            base.Init();
        }

        public void SetItemInfo(WeaponModel weaponModel)
        {
            SetRank(weaponModel.Rank);
            SetSlot(InventoryItemType.WEAPON, weaponModel.InventoryKey);

            UiUtil.SetLabelInt(attack, Convert.ToInt32(weaponModel.Attack));
            // Weapons show Cooltime as a float in the speed label, while actors show Speed
            // converted to an int.
            UiUtil.SetLabelFloat(speed, weaponModel.Cooltime);
            // A positive ReinforceVal appends "+n": level 3 with reinforce 2 gives "Lv.3 <name>
            // +2"; zero or less omits the suffix.
            if (weaponModel.ReinforceVal > 0)
            {
                itemname.text = string.Format("Lv.{0} {1} +{2}", weaponModel.Level, TextManager.Instance["Weapon." + weaponModel.Id + ".Name"], weaponModel.ReinforceVal);
            }
            else
            {
                itemname.text = string.Format("Lv.{0} {1}", weaponModel.Level, TextManager.Instance["Weapon." + weaponModel.Id + ".Name"]);
            }
            type.text = EnumToText.WeaponTypeToString(weaponModel.type);

            face.mainTexture = ResourceManager.Instance.LoadThumbResource(weaponModel.keyImageValue);
            // All icons are hidden first so icons from a previous item with more options don't
            // stay visible; then one sprite is named per option and only those are shown.
            // OptionList must not hold more entries than skillIcon, or the List indexer throws
            // ArgumentOutOfRangeException.
            for (int i = 0; i < skillIcon.Count; i++)
            {
                skillIcon[i].gameObject.SetActive(false);
            }
            var unexistIcon = 0;
            foreach (var item in weaponModel.OptionList)
            {
                // Option text is lowercased into the sprite name, so "Fire" would give
                // "pop_gotcha_icon_option_fire".
                skillIcon[unexistIcon].spriteName = "pop_gotcha_icon_option_" + item.ToLower();
                unexistIcon++;
            }
            for (int i = 0; i < unexistIcon; i++)
            {
                skillIcon[i].gameObject.SetActive(true);
            }

            if (weaponModel.Id == ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey)
            {
                BestItem.SetActive(true);
            }
            else
            {
                BestItem.SetActive(false);
            }
        }

        public void SetItemInfo(ActorModel actorModel)
        {
            SetRank(actorModel.Rank);
            SetSlot(InventoryItemType.ACTOR, actorModel.InventoryKey);

            UiUtil.SetLabelInt(attack, Convert.ToInt32(actorModel.Attack));
            UiUtil.SetLabelInt(speed, Convert.ToInt32(actorModel.Speed));

            if (actorModel.ReinforceVal > 0)
            {
                itemname.text = string.Format("Lv.{0} {1} +{2}", actorModel.Level, TextManager.Instance["Hero." + actorModel.Id + ".Name"], actorModel.ReinforceVal);
            }
            else
            {
                itemname.text = string.Format("Lv.{0} {1}", actorModel.Level, TextManager.Instance["Hero." + actorModel.Id + ".Name"]);
            }

            // Actors have no type text, so the label is cleared instead of keeping a previous
            // weapon's type.
            type.text = string.Empty;

            face.mainTexture = ResourceManager.Instance.LoadThumbResource(actorModel.skinName);
            for (int i = 0; i < skillIcon.Count; i++)
            {
                skillIcon[i].gameObject.SetActive(false);
            }
            var unexistIcon = 0;
            foreach (var item in actorModel.OptionList)
            {
                skillIcon[unexistIcon].spriteName = "pop_gotcha_icon_option_" + item.ToLower();
                unexistIcon++;
            }
            for (int i = 0; i < unexistIcon; i++)
            {
                skillIcon[i].gameObject.SetActive(true);
            }

            if (actorModel.best == ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey)
            {
                BestItem.SetActive(true);
            }
            else
            {
                BestItem.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the slot marker, then scans every equipped slot for the item's InventoryKey and
        /// shows the 1-based slot number, so a match at index 2 shows "3". The loop has no break,
        /// so if the key sits in several slots the last one wins. Slots with no weapon or actor of
        /// the given type are skipped.
        /// </summary>
        private void SetSlot(InventoryItemType itemType, string inventoryKey)
        {
            slot.SetActive(false);
            InventoryStorage inventory = ModelManager.Instance.InventoryStorage;
            List<SlotModel> equipedSlots = inventory.SlotList;
            for (int i = 0; i < equipedSlots.Count; i++)
            {
                if (itemType == InventoryItemType.WEAPON)
                {
                    WeaponModel weaponModel = equipedSlots[i].WeaponModel;
                    if (weaponModel != null)
                    {
                        if (weaponModel.InventoryKey == inventoryKey)
                        {
                            slot.SetActive(true);
                            UiUtil.SetLabelInt(slotNumber, i + 1);
                        }
                    }
                }
                else if (itemType == InventoryItemType.ACTOR)
                {
                    ActorModel actorModel = equipedSlots[i].ActorModel;
                    if (actorModel != null)
                    {
                        if (actorModel.InventoryKey == inventoryKey)
                        {
                            slot.SetActive(true);
                            UiUtil.SetLabelInt(slotNumber, i + 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The colour's alpha is dropped, since new Color(r, g, b) sets alpha to 1. The icon name
        /// lowercases the rank string, so a rank "A" gives "common_rank_a".
        /// </summary>
        private void SetRank(string rank)
        {
            int rankIndex = ModelUtil.ToIntRank(rank);

            Color rankColor = rankColors[rankIndex];
            itemname.color = new Color(rankColor.r, rankColor.g, rankColor.b);

            string rankIconName = "common_rank_" + rank.ToLower();
            rankIcon.spriteName = rankIconName;
        }
    }
}
