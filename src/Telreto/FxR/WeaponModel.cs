/*
 * Holds one weapon's stats and presentation data, filled in two steps. Init reads server-style
 * fields (name, level, attack, cooltime, critical, rank, sell price, training prices, options and
 * reinforce value) from a Hashtable and then calls LoadClientData. LoadClientData looks up the
 * weapon Id in the local data storage for hand skin names, prefab, animation, effect and sound
 * names, range and type. The static GetKeyImageFromID repeats the key-image lookup without needing
 * an instance. Fields marked NonSerialized are left out of serialization.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class WeaponModel : ModelBase
    {
        public string Id;
        public float Attack;
        public float Critical;

        public int ReinforceVal = 0;
        private int level = 0;
        /// <summary>
        /// The level-change flag and the previous weapon info are only stored and returned by this
        /// class; Init does not touch them.
        /// </summary>
        private bool weaponLevelChanged = false;
        private TemporalWeaponInfo prevWeaponModel = null;

        [System.NonSerialized]
        public bool MaxLevel = false;
        [System.NonSerialized]
        public string handR_in = string.Empty;
        [System.NonSerialized]
        public string handR_out = string.Empty;
        [System.NonSerialized]
        public string handL_in = string.Empty;
        [System.NonSerialized]
        public string handL_out = string.Empty;
        /// <summary>
        /// Default prefab name. IsMeleeAttack compares against this exact string, so a weapon whose
        /// local data has no PrefabName counts as melee.
        /// </summary>
        [System.NonSerialized]
        public string prefabName = "Attack_Near";
        /// <summary>
        /// Picks which hand skin name becomes keyImageValue: 1 handR_in, 2 handR_out, 3 handL_in, 4
        /// handL_out. It stays 1 when the local data has no KeyImage.
        /// </summary>
        [System.NonSerialized]
        public int keyImageIndex = 1;
        [System.NonSerialized]
        public string keyImageValue = string.Empty;
        [System.NonSerialized]
        public string runAniName = "Run_1";
        [System.NonSerialized]
        public string idleAniName = "Idle_1";
        [System.NonSerialized]
        public string attackAniName = "Attack_1";
        [System.NonSerialized]
        public string attackEffectName = "Effect_1";
        [System.NonSerialized]
        public string attackSoundName = "Attack_1";
        [System.NonSerialized]
        public WeaponType type = WeaponType.None;
        [System.NonSerialized]
        public float Range = 10.0f;
        public float Cooltime = 1.0f;

        /// <summary>
        /// Serialized, unlike most presentation fields. Init appends to it instead of replacing it.
        /// </summary>
        public List<string> OptionList = new List<string>();
        [System.NonSerialized]
        public int Price = 100;
        [System.NonSerialized]
        public ArrayList TrainingPriceInfo = new ArrayList();
        [System.NonSerialized]
        public string Rank = "C";
        [System.NonSerialized]
        public string InventoryKey = string.Empty;

        #region Variable
        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }
        public bool WeaponLevelChanged
        {
            get
            {
                return weaponLevelChanged;
            }
            set
            {
                weaponLevelChanged = value;
            }
        }
        public TemporalWeaponInfo PrevWeaponModel
        {
            get
            {
                return prevWeaponModel;
            }
            set
            {
                prevWeaponModel = value;
            }
        }

        public int RankInt
        {
            get
            {
                return ModelUtil.ReverseToIntRank(Rank);
            }
        }

        public bool isMaxLevel
        {
            get { return MaxLevel; }
        }

        public bool AbleChangeOption
        {
            // Unconditionally true.
            get
            {
                return true;
            }
        }

        #endregion

        public override string ToString()
        {
            return string.Format("[WeaponModel] InventoryKey: {0} Id: {1} Rank: {2} Price: {3}", InventoryKey, Id, Rank, Price);
        }

        public bool IsMeleeAttack
        {
            get
            {
                return prefabName == "Attack_Near";
            }
        }

        public override void Init(Hashtable info)
        {
            base.Init(info);

            // A null info skips all parsing, but LoadClientData still runs with the current Id.
            if (info != null)
            {
                // The as string cast yields null when the stored value is not a string.
                if (info.ContainsKey("Name"))
                    Id = info["Name"] as string;
                // Numbers go through ToString and then Parse, so both boxed numbers and numeric
                // strings are accepted; text that does not parse throws FormatException.
                if (info.ContainsKey("Level"))
                    Level = int.Parse(info["Level"].ToString());
                if (info.ContainsKey("Attack"))
                    Attack = float.Parse(info["Attack"].ToString());
                if (info.ContainsKey("Cooltime"))
                    Cooltime = float.Parse(info["Cooltime"].ToString());
                if (info.ContainsKey("Critical"))
                    Critical = float.Parse(info["Critical"].ToString());
                if (info.ContainsKey("Rank"))
                    Rank = info["Rank"] as string;
                if (info.ContainsKey("SellPrice"))
                    Price = int.Parse(info["SellPrice"].ToString());

                // Entries are appended to the existing list, so calling Init twice with the same
                // info lists them twice.
                if (info.ContainsKey("TrainingPriceInfo"))
                {
                    ArrayList trainingList = info["TrainingPriceInfo"] as ArrayList;
                    foreach (var trainingInfo in trainingList)
                    {
                        TrainingPriceInfo.Add(trainingInfo);
                    }
                }

                // Direct cast, so the value must be a boxed bool.
                if (info.ContainsKey("IsTrainingMax"))
                    MaxLevel = (bool)info["IsTrainingMax"];

                if (info.ContainsKey("Options"))
                {
                    ArrayList optionList = info["Options"] as ArrayList;
                    if (optionList != null)
                    {
                        foreach (var options in optionList)
                        {
                            OptionList.Add(options as string);
                        }
                    }
                }
                // When the info has no ReinforceVal it is reset to 0, whereas fields with other
                // missing keys keep their previous values.
                if (info.ContainsKey("ReinforceVal"))
                    ReinforceVal = int.Parse(info["ReinforceVal"].ToString());
                else
                    ReinforceVal = 0;
            }

            // Runs after Id may have been replaced from Name, so the local lookup uses the new Id.
            LoadClientData(Id);
        }

        /// <summary>
        /// Fills presentation fields from the local weapon table, and missing keys keep their
        /// current values. Nothing happens for a null or empty id, or when the storage or the entry
        /// is absent.
        /// </summary>
        public void LoadClientData(string id)
        {
            if (id == null || id == string.Empty) return;

            if (ModelManager.Instance.LocalDataStorage != null)
            {
                Hashtable info = ModelManager.Instance.LocalDataStorage.GetWeaponInfo(id);
                if (info != null)
                {
                    if (info.ContainsKey("KeyImage"))
                        keyImageIndex = (int)((double)info["KeyImage"]);
                    if (info.ContainsKey("SkinNameList"))
                    {
                        Hashtable skinInfo = info["SkinNameList"] as Hashtable;
                        if (skinInfo != null)
                        {
                            if (skinInfo.ContainsKey("handR_in"))
                            {
                                handR_in = skinInfo["handR_in"] as string;
                                // keyImageValue follows keyImageIndex, which is read before the
                                // skin names; an index outside 1 to 4 leaves it unchanged.
                                if (keyImageIndex == 1) keyImageValue = handR_in;
                            }
                            if (skinInfo.ContainsKey("handR_out"))
                            {
                                handR_out = skinInfo["handR_out"] as string;
                                if (keyImageIndex == 2) keyImageValue = handR_out;
                            }
                            if (skinInfo.ContainsKey("handL_in"))
                            {
                                handL_in = skinInfo["handL_in"] as string;
                                if (keyImageIndex == 3) keyImageValue = handL_in;
                            }
                            if (skinInfo.ContainsKey("handL_out"))
                            {
                                handL_out = skinInfo["handL_out"] as string;
                                if (keyImageIndex == 4) keyImageValue = handL_out;
                            }
                        }
                    }
                    if (info.ContainsKey("PrefabName"))
                        prefabName = info["PrefabName"] as string;
                    if (info.ContainsKey("RunAniName"))
                        runAniName = info["RunAniName"] as string;
                    if (info.ContainsKey("IdleAniName"))
                        idleAniName = info["IdleAniName"] as string;
                    if (info.ContainsKey("AttackAniName"))
                        attackAniName = info["AttackAniName"] as string;
                    if (info.ContainsKey("AttackEffectName"))
                        attackEffectName = info["AttackEffectName"] as string;
                    if (info.ContainsKey("AttackSoundName"))
                        attackSoundName = info["AttackSoundName"] as string;
                    if (info.ContainsKey("Range"))
                        Range = (float)((double)info["Range"]);
                    // WeaponType.None is passed to EnumParser as the fallback value.
                    if (info.ContainsKey("Type"))
                        type = EnumParser.Parse<WeaponType>(info["Type"] as string, WeaponType.None);
                }
            }
        }

        /// <summary>
        /// Static form of the key-image lookup. Here the index starts at 0, so an entry without
        /// KeyImage returns an empty string, whereas an instance keeps index 1 and picks handR_in.
        /// It also returns an empty string for a null or empty id, or a missing storage or entry.
        /// </summary>
        public static string GetKeyImageFromID(string id)
        {
            if (id == null || id == string.Empty) return string.Empty;

            if (ModelManager.Instance.LocalDataStorage != null)
            {
                Hashtable info = ModelManager.Instance.LocalDataStorage.GetWeaponInfo(id);
                if (info != null)
                {
                    int idx = 0;
                    string retImage = string.Empty;
                    if (info.ContainsKey("KeyImage"))
                        idx = (int)((double)info["KeyImage"]);
                    if (info.ContainsKey("SkinNameList"))
                    {
                        Hashtable skinInfo = info["SkinNameList"] as Hashtable;
                        if (skinInfo != null)
                        {
                            // Only the branch matching idx can assign, so at most one skin name is
                            // picked; a missing key for that index leaves the empty string.
                            if (skinInfo.ContainsKey("handR_in") && idx == 1)
                            {
                                retImage = skinInfo["handR_in"] as string;
                            }
                            if (skinInfo.ContainsKey("handR_out") && idx == 2)
                            {
                                retImage = skinInfo["handR_out"] as string;
                            }
                            if (skinInfo.ContainsKey("handL_in") && idx == 3)
                            {
                                retImage = skinInfo["handL_in"] as string;
                            }
                            if (skinInfo.ContainsKey("handL_out") && idx == 4)
                            {
                                retImage = skinInfo["handL_out"] as string;
                            }
                        }
                    }
                    return retImage;
                }
            }
            return string.Empty;
        }
    }
}
