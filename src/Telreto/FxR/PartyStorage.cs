/*
 * Tracks party bonuses: sets of character ids that grant a typed bonus when all of them are
 * present in the current slot list. GetPartyList fills partyBonusDic and the ordered partyIds from
 * the local data tables for each party size in the Def range. Setting PartyList stores the slots,
 * rebuilds that table and runs StartPartyCheck, which keeps at most one active party per bonus
 * type. The API cache's "item_book" key fills collectedPartyList with the parties the player has
 * collected. Cycle, Multiplied and Plus return neutral values for inactive types, and the sort
 * methods reorder partyIds.
 */
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class PartyStorage : StorageBase
    {
        /// <summary>
        /// NONE is the fallback when a table entry's "Bonus" text doesn't parse.
        /// </summary>
        public enum PartyBonusType
        {
            PartyAttack,
            AttackRaise,
            AttackBonus,
            CriticalRaise,
            CooltimeDecrease,
            RangeIncrease,
            BerserkScoreBonus,
            KillScoreBonus,
            GainExpensiveRuby,
            BerserkRubyBonus,
            AllBerserk,
            AllSlime,
            AllMinion,
            AllMultileg,
            AllChampion,
            AllBarrier,
            AllStep,
            NONE
        }

        [Serializable]
        public class PartyModel
        {
            int activeCount;
            PartyBonusType gotBonus = PartyBonusType.NONE;
            float cycle;
            float multiplied;
            int plus;
            ArrayList members = new ArrayList();
            string partyName;

            public PartyModel(Hashtable partyCheckList, int member)
            {
                gotBonus = EnumParser.Parse<PartyBonusType>(partyCheckList["Bonus"] as string, PartyBonusType.NONE);

                if(partyCheckList.ContainsKey("Member"))
                    members = partyCheckList["Member"] as ArrayList;
                
                if(partyCheckList.ContainsKey("Cycle"))
                    cycle = (float)(double)partyCheckList["Cycle"];

                if(partyCheckList.ContainsKey("Multiply"))
                    multiplied = (float)(double)partyCheckList["Multiply"];
                
                if(partyCheckList.ContainsKey("Plus"))
                    plus = (int)(double)partyCheckList["Plus"];
                
                if(partyCheckList.ContainsKey("Name"))
                    partyName = partyCheckList["Name"] as string;
                    
                activeCount = member;
            }

        
            public int ActiveCount
            {
                get {return activeCount;}
            }       
            public PartyBonusType BonusType
            {
                get {return gotBonus;}
            }

            public float Cycle
            {
                get {return cycle;}
            }

            public float Multiplied
            {
                get {return multiplied;}
            }

            public int Plus
            {
                get {return plus;}
            }

            public ArrayList Members
            {
                get { return members; }
            }
            
            public string PartyName
            {
                get{return partyName;}
            }
            
            public bool isVerified()
            {
                // Returns false as soon as one member id is missing from the guidebook; when
                // GuidebookStorage is null every member passes, and an empty member list counts as
                // verified.
                foreach(object child in Members)
                {
                    if(ModelManager.Instance.GuidebookStorage != null && ModelManager.Instance.GuidebookStorage.isExistActor(child as string) == false)    
                        return false;
                }
                return true;
            }
        }


        private ArrayList collectedPartyList = new ArrayList();
        
        public int CollectedPartySize
        {
            get
            {
                // A null list is replaced by an empty one, so the size reads 0 instead of failing
                // on a null field.
                if (collectedPartyList != null) return collectedPartyList.Count;

                collectedPartyList = new ArrayList();
                return collectedPartyList.Count;
            }
        }
        /// <summary>
        /// PartyBonusicTable[partyname]
        /// </summary>	
        private Dictionary<string, PartyModel> partyBonusDic = new Dictionary<string, PartyModel>();
        /// <summary>
        /// Exposes the live dictionary itself, so changes made through it affect StartPartyCheck
        /// and the sorts directly.
        /// </summary>
        public Dictionary<string, PartyModel> PartyBonusDictionary { get { return partyBonusDic; } }
        public int PartyListSize 
        {
            get 
            {
                if (partyBonusDic != null) return partyBonusDic.Count;

                partyBonusDic = new Dictionary<string, PartyModel>();
                return partyBonusDic.Count;
            }
        }   
        
        /// <summary>
        /// Same keys as partyBonusDic, starting in table order; kept as a list so it can be sorted
        /// and indexed by GetPartyID.
        /// </summary>
        private List<string> partyIds = new List<string>();
        
        public List<string> PartyIds{get{return this.partyIds;}}

        /// <summary>
        /// At most one party per bonus type, chosen by StartPartyCheck.
        /// </summary>
        private Dictionary<PartyBonusType, PartyModel> activatedParties = new Dictionary<PartyBonusType, PartyModel>();

        public bool IsActivatedParty(PartyBonusType type)
        {
            return activatedParties.ContainsKey(type);
        }
        
        ///<summary>
        /// 게임 씬에서 현재 사용되고 있는 파티 테이블
        ///</summary>
        private List<SlotModel> partyList;

        /// <summary>
        /// The setter rebuilds partyBonusDic and partyIds from the tables and recomputes the active
        /// parties, which also brings back parties removed by PartyVerifying and resets any sort
        /// order.
        /// </summary>
        public List<SlotModel> PartyList { get { return partyList; } set { partyList = value; GetPartyList(); StartPartyCheck(); } }
        private string activatedPartyName;

        /// <summary>
        /// Name of the party most recently chosen or replaced in StartPartyCheck across all types;
        /// null when none is active.
        /// </summary>
        public string ActivatedPartyName { get { return activatedPartyName; } }

        [NonSerialized]
        public int savedPartySortId;
        
        public bool isInited
        {
            // An empty bonus table counts as not loaded, which is what makes the item_book handler
            // and setPartyCollect call GetPartyList first.
            get {return partyBonusDic.Count == 0 ? false : true; }
        }
        
        public float Cycle(PartyBonusType type)
        {
            if (IsActivatedParty(type))
                return activatedParties[type].Cycle;

            // Neutral defaults for an inactive type: 1 for Cycle and Multiplied, 0 for Plus.
            return 1f; 
        }
        
        public float Multiplied(PartyBonusType type)
        {
            if (IsActivatedParty(type))
                return activatedParties[type].Multiplied;
            return 1f;
        }

        public int Plus(PartyBonusType type)
        {
            if (IsActivatedParty(type))
                return activatedParties[type].Plus;
            return 0;
        }

        public override void Init()
        {
            base.Init();
            
            Telreto.FxR.Common.MemoryKeyValueCache cache = Telreto.FxR.Api.ApiManager.Instance.Cache;
            cache.Register(OnApiDataChanged, new string[] { "item_book" });
        }

        public void OnDestroy()
        {
            if(Telreto.FxR.Api.ApiManager.Instance != null && Telreto.FxR.Api.ApiManager.Instance.Cache != null)
            {
                Telreto.FxR.Api.ApiManager.Instance.Cache.Unregister(OnApiDataChanged);
            }
        }
        
        public void GetPartyList()
        {
            partyBonusDic.Clear();
            partyIds.Clear();
            
            // Party sizes from PARTY_MIN to PARTY_MAX inclusive are read in order; a name already
            // added from an earlier size keeps its first entry, and later duplicates are skipped.
            for(int i = (int)Def.PartyCheckType.PARTY_MIN; i <= (int)Def.PartyCheckType.PARTY_MAX; i++)
            {
                Hashtable bonusInfo = ModelManager.Instance.LocalDataStorage.GetPartyBonusInfo2(i.ToString());
                
                if(bonusInfo != null && bonusInfo.Keys.Count > 0)
                {
                    foreach(object t in bonusInfo.Keys)
                    {
                        Hashtable pmm = bonusInfo[t] as Hashtable;
                        
                        if(!partyBonusDic.ContainsKey(t as string))
                        {
                            partyBonusDic.Add(t as string, new PartyModel(pmm,i));
                            partyIds.Add(t as string);
                        }
                    }
                }
            }
        }
        
        public void StartPartyCheck()
        {
            activatedPartyName = null;
            activatedParties.Clear();
            
            foreach(KeyValuePair<string, PartyModel> kv in partyBonusDic)
            {
                PartyModel pro = kv.Value;
                // A party qualifies when ModelUtil.SlotModelContain reports that the slot list
                // holds its members.
                if(ModelUtil.SlotModelContain(partyList, pro.Members))
                {
                    // The first qualifying party of a type is taken outright; a later one replaces
                    // it only by the rule for its type below, and types missing from the switch
                    // keep the first.
                    if(!activatedParties.ContainsKey(pro.BonusType))
                    {
                        activatedPartyName = kv.Key;
                        activatedParties.Add(pro.BonusType, pro);
                    }
                    else
                    {
                        switch (pro.BonusType)
                        {
                            // A higher Plus wins, so Plus 5 followed by Plus 8 leaves the 8 party
                            // active.
                            case PartyBonusType.AttackBonus:
                                if (activatedParties[pro.BonusType].Plus < pro.Plus)
                                {
                                    activatedPartyName = kv.Key;
                                    activatedParties[pro.BonusType] = pro;
                                }
                                break;
                            case PartyBonusType.RangeIncrease:
                            case PartyBonusType.AttackRaise:
                            case PartyBonusType.CriticalRaise:
                            case PartyBonusType.BerserkScoreBonus:
                            case PartyBonusType.KillScoreBonus:
                            case PartyBonusType.GainExpensiveRuby:
                                // For these types a higher multiplier wins.
                                if (activatedParties[pro.BonusType].Multiplied < pro.Multiplied)
                                {
                                    activatedPartyName = kv.Key;
                                    activatedParties[pro.BonusType] = pro;
                                }
                                break;
                            case PartyBonusType.CooltimeDecrease:
                                // A lower multiplier wins here, so 0.9 followed by 0.8 keeps the
                                // 0.8 party.
                                if (activatedParties[pro.BonusType].Multiplied > pro.Multiplied)
                                {
                                    activatedPartyName = kv.Key;
                                    activatedParties[pro.BonusType] = pro;
                                }
                                break;
                            case PartyBonusType.PartyAttack:
                                // A shorter Cycle wins.
                                if (activatedParties[pro.BonusType].Cycle > pro.Cycle)
                                {
                                    activatedPartyName = kv.Key;
                                    activatedParties[pro.BonusType] = pro;
                                }
                                break;
                        }
                    }
                }
            }
        }
        
        public void PartyVerifying()
        {
            // Keys are gathered first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws.
            List<string> reList = new List<string>();
            foreach(KeyValuePair<string, PartyModel> kv in partyBonusDic)
            {
                if(!kv.Value.isVerified())
                    reList.Add(kv.Key);
            }
            foreach(string key in reList)
            {
                partyBonusDic.Remove(key);
                partyIds.Remove(key);
            }
        }

        public bool IsCollected(string partyName)
        {
            return (collectedPartyList.Contains (partyName));
        }
        
        /// <summary>
        /// Returns the position in partyIds, so the value changes after any sort or removal; -1
        /// when the name is absent.
        /// </summary>
        public int GetPartyID(string partyName)
        {
            int index = 0;
            foreach(string key in partyIds)
            {
                if(String.Equals(key, partyName))
                    return index;
                index++;
            }
            return -1;
        }
        
        /// <summary>
        /// Returns ModelUtil.SlotModelCompare's result for every party against the given slots,
        /// without changing the active parties.
        /// </summary>
        public Dictionary<string, List<bool>> PartyCheck(List<SlotModel> slotlist)
        {
            Dictionary<string, List<bool>> tempDic = new Dictionary<string, List<bool>>();
            foreach(KeyValuePair<string, PartyModel> kv in partyBonusDic)
            {
                PartyModel pro = kv.Value;
                
                tempDic.Add(kv.Key, ModelUtil.SlotModelCompare(slotlist, pro.Members));            
            }
            return tempDic;
        }

        void OnApiDataChanged(Hashtable prev, Hashtable changed)
        {
            // Only changes that carry "item_book" are handled, and that entry must contain a
            // "parties" list.
            if (changed.ContainsKey("item_book"))
            {
                Hashtable item_book = changed["item_book"] as Hashtable;

                ArrayList parties = item_book["parties"] as ArrayList;

                // The table is loaded first when empty, so the membership check below has names to
                // match.
                if (!ModelManager.Instance.PartyStorage.isInited)
                {
                    ModelManager.Instance.PartyStorage.GetPartyList();
                }

                // Rebuilt from scratch; only non-empty names present in partyBonusDic are kept, so
                // collected parties with no table entry are dropped.
                collectedPartyList.Clear();
                foreach (object temp in parties)
                {
                    if(!string.IsNullOrEmpty(temp as string) && partyBonusDic.ContainsKey(temp as string))
                    {
                        collectedPartyList.Add(temp as string);
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds every party name without clearing first, so calling it twice, or after an item_book
        /// update, leaves duplicates that CollectedPartySize also counts.
        /// </summary>
        public void setPartyCollect()
        {
            if (!ModelManager.Instance.PartyStorage.isInited)
            {
                ModelManager.Instance.PartyStorage.GetPartyList();
            }

            foreach (string key in partyBonusDic.Keys)
            {
                collectedPartyList.Add (key);
            }
        }

        public void SortByName()
        {
            this.partyIds.Sort(SortByName);
        }

        public void SortByHave()
        {
            this.partyIds.Sort(SortByHave);
        }

        int SortByName(string prevId, string nextId)
        {
            return SortByLength(prevId, nextId, NameComparer);
        }

        /// <summary>
        /// Parties with more members sort first, so 4 members come before 3; equal counts fall to
        /// otherComparer, or compare as equal when it is null.
        /// </summary>
        int SortByLength(string prevId, string nextId, System.Func<string, string, int> otherComparer)
        {
            int prevLength = partyBonusDic[prevId].Members.Count;
            int nextLength = partyBonusDic[nextId].Members.Count;

            if(prevLength < nextLength)
                return 1;
            if(prevLength == nextLength)
            {
                if(otherComparer != null)
                    return otherComparer(prevId,nextId);
                return 0;
            }
            return -1;
        }

        int SortByHave(string prevId, string nextId)
        {
            return SortByLength(prevId, nextId, HaveComparer);
        }

        int NameComparer(string prev, string next)
        {
            // Ascending culture-sensitive comparison of PartyName.
            return string.Compare(partyBonusDic[prev].PartyName, partyBonusDic[next].PartyName);
        }
        
        /// <summary>
        /// Counts the members the inventory lacks, and fewer missing sorts first, so 1 missing
        /// comes before 2. Ties go to SortByName, which sees equal lengths here and compares names.
        /// </summary>
        int HaveComparer(string prev, string next)
        {
            int prevCount = partyBonusDic[prev].Members.Count;
            int nextCount = partyBonusDic[next].Members.Count;
            foreach(var child in partyBonusDic[prev].Members)
            {
                if(ModelManager.Instance.InventoryStorage.ExistActor(child as string))
                    prevCount --;
            }
            foreach(var child in partyBonusDic[next].Members)
            {
                if(ModelManager.Instance.InventoryStorage.ExistActor(child as string))
                    nextCount --;
            }

            if(prevCount - nextCount != 0)
                return prevCount - nextCount;

            return SortByName(prev,next);
        
        }
    }
}
