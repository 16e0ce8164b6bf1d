/*
 * Models one received present. Init fills the fields from a Hashtable row and an integer id.
 * UpdateExpireTimer counts the remaining time down and notifies a single listener.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Telreto.FxR
{
    public class PresentModel : ModelBase
    {
        public delegate void PresentExpireTimerChanged();

        public enum SenderTypeEnum
        {
            Friend,
            Telreto
        }

        public PresentExpireTimerChanged OnTimerChanged;

        public int Id;

        public string Item_id;
        public SenderTypeEnum SenderType;
        public string Sender;

        public RewardType RewardType;
        public UseableItemType UseableItemType;
        public InventoryType InventoryType;
        public int Amount;
        public double ExpireTimer;
        public string Message;

        /// <summary>
        /// Subtracts deltaTime with no floor, so ExpireTimer can go below zero. OnTimerChanged
        /// fires on every call, even when deltaTime is zero.
        /// </summary>
        public void UpdateExpireTimer(double deltaTime)
        {
            ExpireTimer = ExpireTimer - deltaTime;
            if (OnTimerChanged != null)
            {
                OnTimerChanged();
            }
        }

        public override void Init(Hashtable table, int key)
        {
            Id = key;
            Item_id = table["ItemName"] as string;
            Sender = table["SenderName"] as string;
            // Numbers in the table arrive boxed as double, so each is unboxed to double before the
            // int cast; unboxing straight to int would throw. A SenderType other than 0 or 1
            // leaves SenderType at its previous value.
            switch ((int)(double)table["SenderType"])
            {
                case 0:
                    SenderType = SenderTypeEnum.Friend;
                    break;
                case 1:
                    SenderType = SenderTypeEnum.Telreto;
                    break;
            }
            RewardType = (RewardType)(int)(double)table["RewardType"];
            InventoryType = (InventoryType)(int)(double)table["ItemType"];
            // Derived from the item name rather than read from the table; Item_id must be non-null
            // here, because ToUseableItemTypeEnum calls Equals on it.
            UseableItemType = ToUseableItemTypeEnum(Item_id);
            Amount = (int)(double)table["Amount"];
            ExpireTimer = (double)table["ExpireTimer"];
            Message = table["Text"] as string;
        }

        /// <summary>
        /// Adjusts the string with StringUtil.ToUpperStart, then parses it into AwardTypeEnum with
        /// None as the fallback.
        /// </summary>
        public AwardTypeEnum ToAwardTypeEnum(string awardType)
        {
            return EnumParser.Parse(StringUtil.ToUpperStart(awardType), AwardTypeEnum.None);
        }

        public UseableItemType ToUseableItemTypeEnum(string itemId)
        {
            // Exact, case-sensitive match against five names; for example "Magnet" or any other id
            // gives none.
            UseableItemType useableType = UseableItemType.none;
            if (itemId.Equals("berserk"))
            {
                useableType = UseableItemType.berserk;
            }
            else if (itemId.Equals("revival"))
            {
                useableType = UseableItemType.revival;
            }
            else if (itemId.Equals("shield"))
            {
                useableType = UseableItemType.shield;
            }
            else if (itemId.Equals("rubyplus"))
            {
                useableType = UseableItemType.rubyplus;
            }
            else if (itemId.Equals("magnet"))
            {
                useableType = UseableItemType.magnet;
            }
            return useableType;
        }
    }
}
