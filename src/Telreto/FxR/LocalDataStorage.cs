/*
 * Decodes the game's JSON data into Hashtables and answers lookups on them. Init runs the base
 * setup and then Reset, which loads each table from the text resource named by its serialized
 * field, so every table is null until Init has run. Most getters check that their table is loaded
 * and walk one or two levels of keys, returning null, 0 or "0" when a table or key is missing. A
 * few index nested entries directly and throw when those are absent. Four tables are also exposed
 * as properties, and the rank getters read the base tables through
 * ModelManager.Instance.LocalDataStorage.
 */
using Telreto.FxR;
using System;
using System.Collections;
using UnityEngine;

namespace Telreto.FxR
{
    public class LocalDataStorage : StorageBase
    {
        /// <summary>
        /// Each serialized name picks the text resource that Reset decodes into the Hashtable
        /// declared under it.
        /// </summary>
        [SerializeField]
        private string actorJsonName;
        private Hashtable actorHashTable;

        [SerializeField]
        private string weaponJsonName;
        private Hashtable weaponHashTable;

        [SerializeField]
        private string partyJsonName;
        private Hashtable partyHashTable;

        [SerializeField]
        private string questJsonName;
        private Hashtable questHashTable;

        [SerializeField]
        private string achievementJsonName;
        private Hashtable achievementHashTable;

        [SerializeField]
        private string actorBaseJsonName;
        /// <summary>
        /// The actor base table keeps its entries one level down, under the key "actor", then keyed
        /// by actor ID. The dummy actor model and GetActerRank index it that way.
        /// </summary>
        private Hashtable actorBaseHashTable;
        public Hashtable ActorBaseHashTable
        {
            get { return actorBaseHashTable; }
        }

        [SerializeField]
        private string weaponBaseJsonName;
        /// <summary>
        /// Same layout as the actor base table, with entries under the key "weapon".
        /// </summary>
        private Hashtable weaponBaseHashTable;
        public Hashtable WeaponBaseHashTable
        {
            get { return weaponBaseHashTable; }
        }

        [SerializeField]
        private string itemInfoJsonName;
        private Hashtable itemInfoHashTable;

        [SerializeField]
        private string upgradeJsonName;
        private Hashtable upgradeHashTable;

        [SerializeField]
        private string dailyRewardJsonName;
        private Hashtable dailyRewardTable;
        public Hashtable DailyRewardTable
        {
            get { return dailyRewardTable; }
        }

        [SerializeField]
        private string preferPartyJsonName;
        private Hashtable preferPartyHashTable;

        [SerializeField]
        private string nickNamesJsonName;
        private Hashtable nickNamesHashTable;
        public Hashtable NickNamesHashTable
        {
            get { return nickNamesHashTable; }
        }

        /// <summary>
        /// Product numbers run from 1 to 68 without gaps. The product getters below build their
        /// keys as "Idx_" plus an int, so a value of 7 is found under Idx_7.
        /// </summary>
        public const int ProductTable_ruby_10 = 1;
        public const int ProductTable_ruby_20 = 2;
        public const int ProductTable_ruby_30 = 3;
        public const int ProductTable_cash_10 = 4;
        public const int ProductTable_cash_20 = 5;
        public const int ProductTable_cash_30 = 6;
        public const int ProductTable_ruby_gotcha = 7;
        public const int ProductTable_silver_gotcha = 8;
        public const int ProductTable_ticket_gotcha = 9;
        public const int ProductTable_gold_gotcha = 10;
        public const int ProductTable_ruby_re_gotcha = 11;
        public const int ProductTable_special_re_gotcha = 12;
        public const int ProductTable_ap_10 = 13;
        public const int ProductTable_ap_20 = 14;
        public const int ProductTable_ap_30 = 15;
        public const int ProductTable_init_friend_cooltime = 16;
        public const int ProductTable_weapon_inven_extend = 17;
        public const int ProductTable_character_inven_extend = 18;
        public const int ProductTable_change_option = 19;
        public const int ProductTable_init_Sfriend_cooltime = 20;
        public const int ProductTable_revival_crystal_1 = 21;
        public const int ProductTable_revival_crystal_2 = 22;
        public const int ProductTable_revival_crystal_3 = 23;
        public const int ProductTable_revival_crystal_4 = 24;
        public const int ProductTable_revival_crystal_5 = 25;
        public const int ProductTable_revival_money_1 = 26;
        public const int ProductTable_revival_money_2 = 27;
        public const int ProductTable_revival_money_3 = 28;
        public const int ProductTable_revival_money_4 = 29;
        public const int ProductTable_revival_money_5 = 30;
        public const int ProductTable_summon_stone_ruby_1 = 31;
        public const int ProductTable_summon_stone_ruby_2 = 32;
        public const int ProductTable_summon_stone_ruby_3 = 33;
        public const int ProductTable_summon_stone_ruby_4 = 34;
        public const int ProductTable_summon_stone_ruby_5 = 35;
        public const int ProductTable_summon_stone_ruby_6 = 36;
        public const int ProductTable_summon_stone_silver_1 = 37;
        public const int ProductTable_summon_stone_silver_2 = 38;
        public const int ProductTable_summon_stone_silver_3 = 39;
        public const int ProductTable_summon_stone_silver_4 = 40;
        public const int ProductTable_summon_stone_silver_5 = 41;
        public const int ProductTable_summon_stone_silver_6 = 42;
        public const int ProductTable_summon_stone_gold_1 = 43;
        public const int ProductTable_summon_stone_gold_2 = 44;
        public const int ProductTable_summon_stone_gold_3 = 45;
        public const int ProductTable_summon_stone_gold_4 = 46;
        public const int ProductTable_summon_stone_gold_5 = 47;
        public const int ProductTable_summon_stone_gold_6 = 48;
        public const int ProductTable_achievements_complete_1 = 49;
        public const int ProductTable_achievements_complete_2 = 50;
        public const int ProductTable_achievements_complete_3 = 51;
        public const int ProductTable_achievements_complete_4 = 52;
        public const int ProductTable_achievements_complete_5 = 53;
        public const int ProductTable_achievements_complete_6 = 54;
        public const int ProductTable_quest_renewal = 55;

        public const int ProductTable_ruby_40 = 56;
        public const int ProductTable_ruby_50 = 57;
        public const int ProductTable_ruby_60 = 58;
        public const int ProductTable_cash_40 = 59;
        public const int ProductTable_cash_50 = 60;
        public const int ProductTable_cash_60 = 61;

        public const int ProductTable_best_teleport_jump_1 = 62;
        public const int ProductTable_best_teleport_jump_2 = 63;
        public const int ProductTable_best_teleport_jump_3 = 64;
        public const int ProductTable_best_teleport_jump_4 = 65;
        public const int ProductTable_best_teleport_jump_5 = 66;

        public const int ProductTable_special_re_gotcha_cash = 67;
        public const int ProductTable_init_Sfriend_cooltime_cash = 68;

        /// <summary>
        /// Reset must run after the base setup. Until Init has run, every table is null and most
        /// getters fall back to their null or zero results.
        /// </summary>
        public override void Init()
        {
            base.Init();
            Reset();
        }

        /// <summary>
        /// Decodes every table again from its resource, so a later call reloads all data and
        /// replaces each Hashtable reference. Anything that kept an old table keeps the old
        /// contents. If a resource's JSON root is not an object, the as cast leaves that table
        /// null.
        /// </summary>
        public void Reset()
        {
            actorHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(actorJsonName)) as Hashtable;
            weaponHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(weaponJsonName)) as Hashtable;
            // Party, quest and achievement tables come from the contents text resources, while the
            // other tables come from the data text resources.
            partyHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadContentsTextResource(partyJsonName)) as Hashtable;
            questHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadContentsTextResource(questJsonName)) as Hashtable;
            achievementHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadContentsTextResource(achievementJsonName)) as Hashtable;
            actorBaseHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(actorBaseJsonName)) as Hashtable;
            weaponBaseHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(weaponBaseJsonName)) as Hashtable;
            itemInfoHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(itemInfoJsonName)) as Hashtable;
            upgradeHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(upgradeJsonName)) as Hashtable;
            dailyRewardTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(dailyRewardJsonName)) as Hashtable;
            preferPartyHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(preferPartyJsonName)) as Hashtable;
            nickNamesHashTable = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(nickNamesJsonName)) as Hashtable;
        }

        /// <summary>
        /// Two-level lookup: first the "actor" section, then the ID inside it. Null comes back when
        /// the table was not loaded, the section is missing or the ID is unknown. A null id makes
        /// Hashtable.Contains throw ArgumentNullException.
        /// </summary>
        public Hashtable GetActorBaseInfo(string id)
        {
            string keyActor = "actor";

            if (actorBaseHashTable == null)
                return null;

            if (actorBaseHashTable.Contains(keyActor))
            {
                Hashtable actorInfo = actorBaseHashTable[keyActor] as Hashtable;

                if (actorInfo.Contains(id))
                {
                    return actorInfo[id] as Hashtable;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same two-level lookup as GetActorBaseInfo, under the "weapon" section.
        /// </summary>
        public Hashtable GetWeaponBaseInfo(string id)
        {
            string keyWeapon = "weapon";

            if (weaponBaseHashTable == null)
                return null;

            if (weaponBaseHashTable.Contains(keyWeapon))
            {
                Hashtable actorInfo = weaponBaseHashTable[keyWeapon] as Hashtable;

                if (actorInfo.Contains(id))
                {
                    return actorInfo[id] as Hashtable;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the price of one product from the ProductTable section, so idx 3 looks under
        /// Idx_3. A missing table, section or product all give 0, so a result of 0 cannot tell a
        /// missing product from one priced at 0.
        /// </summary>
        public float GetPruductItemPrice(int idx)
        {
            string keyItem = "Idx_" + idx;

            if (itemInfoHashTable == null)
                return 0;

            if (itemInfoHashTable.Contains("ProductTable"))
            {
                Hashtable actorInfo = itemInfoHashTable["ProductTable"] as Hashtable;

                if (actorInfo.Contains(keyItem))
                {
                    return Convert.ToSingle((actorInfo[keyItem] as Hashtable)["price"]);
                }
                else
                {
                    return 0;
                }
            }
            else
            {

                return 0;
            }
        }

        /// <summary>
        /// String form of the same price, taken from the stored value's own ToString, so its format
        /// follows whatever type the decoder produced. The missing cases give "0".
        /// </summary>
        public string GetPruductItemPriceToStirng(int idx)
        {
            string keyItem = "Idx_" + idx;

            if (itemInfoHashTable == null)
                return "0";

            if (itemInfoHashTable.Contains("ProductTable"))
            {
                Hashtable actorInfo = itemInfoHashTable["ProductTable"] as Hashtable;

                if (actorInfo.Contains(keyItem))
                {
                    return (actorInfo[keyItem] as Hashtable)["price"].ToString();
                }
                else
                {
                    return "0";
                }
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Whole entry of one product, keyed the same way as the price getters, or null when any
        /// level is missing.
        /// </summary>
        public Hashtable GetPruductItem(int idx)
        {
            string keyItem = "Idx_" + idx;

            if (itemInfoHashTable == null)
                return null;

            if (itemInfoHashTable.Contains("ProductTable"))
            {
                Hashtable actorInfo = itemInfoHashTable["ProductTable"] as Hashtable;

                if (actorInfo.Contains(keyItem))
                {
                    return actorInfo[keyItem] as Hashtable;
                }
                else
                {
                    return null;
                }
            }
            else
            {

                return null;
            }
        }
        /// <summary>
        /// Returns the ProductTable section itself rather than a copy, so changes made through the
        /// result change the loaded table.
        /// </summary>
        public Hashtable GetPruductItemList()
        {
            if (itemInfoHashTable == null)
                return null;

            if (itemInfoHashTable.Contains("ProductTable"))
            {
                Hashtable actorInfo = itemInfoHashTable["ProductTable"] as Hashtable;

                if (actorInfo != null)
                {
                    return actorInfo;
                }
                else
                {
                    return null;
                }
            }
            else
            {

                return null;
            }
        }

        /// <summary>
        /// Level-up cost entries form a list where level 1 is at index 0, so lv 4 reads
        /// itemInfo[3].
        /// </summary>
        public Hashtable GetItemLvUpCost(int lv)
        {
            if (itemInfoHashTable == null)
                return null;

            if (itemInfoHashTable.Contains("ItemUpCost"))
            {
                ArrayList itemInfo = itemInfoHashTable["ItemUpCost"] as ArrayList;

                // Levels past the end give null. A level below 1 is not caught here and reaches
                // the ArrayList indexer with a negative index, which throws
                // ArgumentOutOfRangeException.
                if (itemInfo.Count < lv)
                {
                    return null;
                }

                return itemInfo[lv - 1] as Hashtable;
            }
            else
            {

                return null;
            }
        }

        /// <summary>
        /// Sell cost by rank string from the ItemSellCost section, or 0 when the table, section or
        /// rank is missing.
        /// </summary>
        public int GetItemSellCost(string rank)
        {
            if (itemInfoHashTable == null)
                return 0;

            if (itemInfoHashTable.Contains("ItemSellCost"))
            {
                Hashtable itemInfo = itemInfoHashTable["ItemSellCost"] as Hashtable;

                if (itemInfo.Contains(rank))
                {
                    // The stored value must be a boxed double, or the unboxing cast throws
                    // InvalidCastException. The int cast then drops any fraction, so 120.7 gives
                    // 120.
                    return (int)((double)itemInfo[rank]);
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// The actor, weapon, quest and achievement info tables are keyed directly by ID, with no
        /// section level, unlike the base tables.
        /// </summary>
        public Hashtable GetActorInfo(string id)
        {
            if (actorHashTable == null)
                return null;

            if (actorHashTable.Contains(id))
            {
                return actorHashTable[id] as Hashtable;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Null comes back for an unknown actor, for an entry with no SkinName and, through the as
        /// cast, for a SkinName that is not a string.
        /// </summary>
        public string GetActorSkinName(string id)
        {
            if (actorHashTable == null)
                return null;

            if (actorHashTable.Contains(id))
            {
                Hashtable hashTable = actorHashTable[id] as Hashtable;
                if (hashTable.ContainsKey("SkinName"))
                {
                    return hashTable["SkinName"] as string;
                }
                else
                {
                    return null;
                }
                
            }
            else
            {
                return null;
            }
        }

        public Hashtable GetWeaponInfo(string id)
        {
            if (weaponHashTable == null)
                return null;

            if (weaponHashTable.Contains(id))
            {
                return weaponHashTable[id] as Hashtable;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The party table is keyed by a number given as a string. This overload expects the entry
        /// to be a list, and the as cast gives null when it is a table.
        /// </summary>
        public ArrayList GetPartyBonusInfo(string number)
        {
            if (partyHashTable == null)
                return null;

            if (partyHashTable.Contains(number))
            {
                return partyHashTable[number] as ArrayList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same key as GetPartyBonusInfo but for entries stored as tables; an entry shaped as a
        /// list gives null here.
        /// </summary>
        public Hashtable GetPartyBonusInfo2(string number)
        {
            if (partyHashTable == null)
                return null;

            if (partyHashTable.Contains(number))
            {
                return partyHashTable[number] as Hashtable;
            }
            else
            {
                return null;
            }
        }

        public Hashtable GetQuestInfo(string id)
        {
            if (questHashTable == null)
                return null;

            if (questHashTable.Contains(id))
            {
                return questHashTable[id] as Hashtable;
            }
            else
            {
                return null;
            }
        }

        public Hashtable GetAchievementInfo(string id)
        {
            if (achievementHashTable == null)
                return null;

            if (achievementHashTable.Contains(id))
            {
                return achievementHashTable[id] as Hashtable;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Upgrade entries are keyed by upgrade name and hold Base and Increase values. The value
        /// is turned into text and parsed back, so a missing Base field throws on ToString while a
        /// missing key gives 0.
        /// </summary>
        public double GetUpgradeBase(string key)
        {
            if (upgradeHashTable == null)
                return 0;

            if (upgradeHashTable.ContainsKey(key))
            {
                double value = Convert.ToDouble((upgradeHashTable[key] as Hashtable)["Base"].ToString());
                return value;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads an upgrade's per-level Increase the same way GetUpgradeBase reads Base, with 0 for
        /// a missing table or key.
        /// </summary>
        public double GetUpgradeIncrease(string key)
        {
            if (upgradeHashTable == null)
                return 0;

            if (upgradeHashTable.ContainsKey(key))
            {
                double value = Convert.ToDouble((upgradeHashTable[key] as Hashtable)["Increase"].ToString());
                return value;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Level 1 adds nothing and each level above it adds one Increase: with Increase 0.5, level
        /// 3 gives 0.5 * 2 = 1.0. Level 0 gives a negative result.
        /// </summary>
        public double GetUpgradeIncreaseByLevel(string key, int upgradeLevel)
        {
            return (GetUpgradeIncrease(key) * (upgradeLevel - 1));
        }


        /// <summary>
        /// Prices live in a separate Price section, with one list per upgrade key. A missing
        /// section gives 0, while a key absent from it leaves arr null and throws on arr.Count.
        /// </summary>
        public int GetUpgradePrice(string key, int nextLevel)
        {
            if (upgradeHashTable == null)
                return 0;

            if (upgradeHashTable.ContainsKey("Price"))
            {
                ArrayList arr = (upgradeHashTable["Price"] as Hashtable)[key] as ArrayList;

                // 가격 데이타는 1 base
                if (nextLevel == arr.Count)
                {
                    // With a 5-entry list, nextLevel 5 reads arr[4], the last entry, nextLevel 6
                    // or more gives -1, and nextLevel 2 reads arr[2].
                    return Convert.ToInt32(arr[arr.Count - 1]);
                }
                else if (nextLevel > arr.Count)
                {
                    return -1;
                }
                else
                {
                    return Convert.ToInt32(arr[nextLevel]);
                }
            }
            else
            {
                return 0;
            }
        }

        public float GetUpgradeIncreaseByAchievement(string key)
        {
            if (upgradeHashTable == null)
                return 0;

            if (upgradeHashTable.ContainsKey("Attribute"))
            {
                double value = Convert.ToDouble((upgradeHashTable["Attribute"] as Hashtable)[key]);

                value *= ModelManager.Instance.QuestStorage.GetRewardCount(QuestType.Unique);

                return (float)value;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Goes through ModelManager.Instance.LocalDataStorage rather than this instance's field,
        /// so it reads whichever storage the manager holds. A key not in the actor section makes t2
        /// null, and the Rank read then throws NullReferenceException. A Rank that is not a string
        /// comes back as null.
        /// </summary>
        public string GetActerRank(string key)
        {
            Hashtable BaseTable = ModelManager.Instance.LocalDataStorage.ActorBaseHashTable;
            string findrank = string.Empty;

            if (BaseTable.ContainsKey("actor"))
            {
                Hashtable t = BaseTable["actor"] as Hashtable;
                Hashtable t2 = t[key] as Hashtable;
                findrank = t2["Rank"] as string;
                return findrank;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Weapon counterpart of GetActerRank, with the same lookup path and the same behaviour for
        /// unknown keys.
        /// </summary>
        public string GetWeaponRank(string key)
        {
            Hashtable BaseTable = ModelManager.Instance.LocalDataStorage.WeaponBaseHashTable;
            string findrank = string.Empty;

            if (BaseTable.ContainsKey("weapon"))
            {
                Hashtable t = BaseTable["weapon"] as Hashtable;
                Hashtable t2 = t[key] as Hashtable;
                findrank = t2["Rank"] as string;
                return findrank;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Keys in the prefer-party table are case-sensitive: Skill is capitalised, while attack,
        /// speed and weapon, read by the getters below, are lower case.
        /// </summary>
        public Hashtable GetSkillPoint()
        {
            if (preferPartyHashTable == null)
                return null;

            if (preferPartyHashTable.Contains("Skill"))
            {
                return preferPartyHashTable["Skill"] as Hashtable;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads attack, then AttackPoint, then value. The value must be a boxed double, and the
        /// int cast drops the fraction, so 12.9 gives 12. An attack section without AttackPoint
        /// throws NullReferenceException.
        /// </summary>
        public int GetAttackPoint()
        {
            if (preferPartyHashTable == null)
                return 0;

            if (preferPartyHashTable.Contains("attack"))
            {
                Hashtable table = preferPartyHashTable["attack"] as Hashtable;
                Hashtable data = table["AttackPoint"] as Hashtable;

                return (int)((double)data["value"]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same path shape as GetAttackPoint, through speed, SpeedPoint and value.
        /// </summary>
        public int GetSpeedPoint()
        {
            if (preferPartyHashTable == null)
                return 0;

            if (preferPartyHashTable.Contains("speed"))
            {
                Hashtable table = preferPartyHashTable["speed"] as Hashtable;
                Hashtable data = table["SpeedPoint"] as Hashtable;

                return (int)((double)data["value"]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the weapon section of the prefer-party table as it is, or null when that section
        /// or the table is missing.
        /// </summary>
        public Hashtable GetWeaponPoint()
        {
            if (preferPartyHashTable == null)
                return null;

            if (preferPartyHashTable.Contains("weapon"))
            {
                return preferPartyHashTable["weapon"] as Hashtable;
            }
            else
            {
                return null;
            }
        }

    }
}
