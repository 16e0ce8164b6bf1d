/*
 * Comparison functions for sorting UI lists and inventory, plus a greedy matcher that pairs actors
 * with weapons. Each comparer returns a negative, zero or positive int. The inventory and friend
 * comparers chain tie-breakers through MultiCompare, which keeps the first nonzero result, and end
 * with ifZero, so equal items still fall back to inventory key or user id. TeamMatch is used in
 * three steps: constructing it loads the inventory and point tables, MatchStart scores each actor
 * against each weapon and picks up to three pairs, and setMatch returns those pairs.
 */
namespace Telreto.FxR
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using Telreto.FxR.GUI;
    using UnityEngine;

    public class Sorters
    {
        /// <summary>
        /// Maps a rank to a number, ignoring case: S 3, A 2, B 1, C 0, anything else -1. A null
        /// rank throws on ToLower.
        /// </summary>
        private static int RankToInt(string rank)
        {
            switch (rank.ToLower())
            {
                case "s":
                    return 3;
                case "a":
                    return 2;
                case "b":
                    return 1;
                case "c":
                    return 0;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Every argument is evaluated before the call; returns the first nonzero comparison, or 0
        /// when all tie or none are given.
        /// </summary>
        private static int MultiCompare(params int[] compares)
        {
            return compares.FirstOrDefault(compare => compare != 0);
        }

        /// <summary>
        /// Positive when a ranks higher, so an ascending sort puts higher ranks last; callers pass
        /// (b, a) to get highest first. Example: S against B gives 3 - 1 = 2.
        /// </summary>
        public static int RankCompare(string a, string b)
        {
            return RankToInt(a) - RankToInt(b);
        }
        private static int FloatCompare(float a, float b)
        {
            if (a - b > 0) return 1;
            if (a == b) return 0;
            return -1;
        }
        /// <summary>
        /// Culture-sensitive CompareTo; a null a throws.
        /// </summary>
        private static int StringCompare(string a, string b)
        {
            return a.CompareTo(b);
        }

        public static int GotchaBoardSortByIndex(GotchaBoardController a, GotchaBoardController b)
        {
            return a.BoardIndex - b.BoardIndex;
        }

        public static int ShopProductSortByAmount(ShopStorage.ProductInfo a, ShopStorage.ProductInfo b)
        {
            int aAmount = a.Amount;
            int bAmount = b.Amount;
            return aAmount - bAmount;
        }

        /// <summary>
        /// Shorter strings come first, and equal lengths fall back to CompareTo. Example: "zz"
        /// precedes "aaa", while "ab" and "ac" are ordered by CompareTo.
        /// </summary>
        public static int SortByLength(string p, string q)
        {
            if (p.Length > q.Length)
            {
                return 1;
            }
            if (p.Length == q.Length)
            {
                return p.CompareTo(q);
            }
            return -1;
        }

        /// <summary>
        /// Ascending by MessageItemController count; each Transform must carry that component.
        /// </summary>
        public static int MessageSortByCount(Transform a, Transform b)
        {
            var itemA = a.GetComponent<MessageItemController>();
            var itemB = b.GetComponent<MessageItemController>();

            if (itemA.Count > itemB.Count)
            {
                return 1;
            }
            else if (itemA.Count == itemB.Count)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Same ascending count order, for invite items.
        /// </summary>
        public static int InviteSortByCount(Transform a, Transform b)
        {
            var itemA = a.GetComponent<InviteItemController>();
            var itemB = b.GetComponent<InviteItemController>();

            if (itemA.Count > itemB.Count)
            {
                return 1;
            }
            else if (itemA.Count == itemB.Count)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Unlike the other count sorters, a Transform without the component compares as equal.
        /// </summary>
        public static int InventorySortByCount(Transform a, Transform b)
        {

            var itemA = a.GetComponent<InventoryItemController>();
            var itemB = b.GetComponent<InventoryItemController>();
            if (itemA == null || itemB == null)
            {
                return 0;
            }
            if (itemA.Count > itemB.Count)
            {
                return 1;
            }
            else if (itemA.Count == itemB.Count)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Ascending count order for party items.
        /// </summary>
        public static int PartySortByCount(Transform a, Transform b)
        {
            var itemA = a.GetComponent<PartyItemController>();
            var itemB = b.GetComponent<PartyItemController>();

            if (itemA.Count > itemB.Count)
            {
                return 1;
            }
            else if (itemA.Count == itemB.Count)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Ascending count order for ranking items.
        /// </summary>
        public static int RankingSortByCount(Transform a, Transform b)
        {
            var itemA = a.GetComponent<MainRankingItemController>();
            var itemB = b.GetComponent<MainRankingItemController>();

            if (itemA.Count > itemB.Count)
            {
                return 1;
            }
            else if (itemA.Count == itemB.Count)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// 장비창 Sorter
        /// </summary>
        public static class InventorySorters
        {
            //전투력 높은 게
            public static int SortByAttack(ModelBase b, ModelBase a)
            {
                // The parameters are named (b, a), so a is the second argument: higher Attack
                // comes first, then higher rank, then Id in descending CompareTo order. Ties go to
                // ifZero(a, b), which with these names orders by ascending inventory key. The
                // exact type test on a and the casts assume both arguments are the same model
                // type; any other type compares as equal.
                if (a.GetType() == typeof(ActorModel))
                {
                    return ifZero(a, b, MultiCompare(
                        FloatCompare((a as ActorModel).Attack, (b as ActorModel).Attack),
                        RankCompare((a as ActorModel).Rank, (b as ActorModel).Rank)
                        , StringCompare((a as ActorModel).Id, (b as ActorModel).Id)));
                }
                else if (a.GetType() == typeof(WeaponModel))
                {
                    return ifZero(a, b, MultiCompare(
                         FloatCompare((a as WeaponModel).Attack, (b as WeaponModel).Attack),
                        RankCompare((a as WeaponModel).Rank, (b as WeaponModel).Rank),
                        StringCompare((a as WeaponModel).Id, (b as WeaponModel).Id)));
                }
                return 0;
            }

            //극딜 높은 게
            public static int SortBySpeed(ModelBase a, ModelBase b)
            {
                // Actors: higher Speed first. Weapons: shorter Cooltime first, compared as (a, b).
                // Both then use higher rank and descending Id, and remaining ties fall to the
                // descending inventory key.
                if (a.GetType() == typeof(ActorModel))
                {
                    return ifZero(a, b, MultiCompare(
                        FloatCompare((b as ActorModel).Speed, (a as ActorModel).Speed),
                        RankCompare((b as ActorModel).Rank, (a as ActorModel).Rank)
                        , StringCompare((b as ActorModel).Id, (a as ActorModel).Id)));
                }
                else if (a.GetType() == typeof(WeaponModel))
                {
                    return ifZero(a, b, MultiCompare(
                         FloatCompare((a as WeaponModel).Cooltime, (b as WeaponModel).Cooltime),
                        RankCompare((b as WeaponModel).Rank, (a as WeaponModel).Rank),
                        StringCompare((b as WeaponModel).Id, (a as WeaponModel).Id)));
                }
                return 0;
            }

            /// <summary>
            /// InventoryKey must parse as an int, since int.Parse throws on anything else. The
            /// exact type match on a makes subclasses and other types compare as equal.
            /// </summary>
            public static int SortByKey(ModelBase a, ModelBase b)
            {
                if (a.GetType() == typeof(ActorModel))
                {
                    //아래것이 작으면 작을수록 후순위, 높으면 높을수록 선순위
                    return int.Parse((b as ActorModel).InventoryKey) - int.Parse((a as ActorModel).InventoryKey);
                }
                else if (a.GetType() == typeof(WeaponModel))
                {
                    return int.Parse((b as WeaponModel).InventoryKey) - int.Parse((a as WeaponModel).InventoryKey);

                }
                return 0;
            }

            /// <summary>
            /// Actors: higher rank, then descending Id, then higher Level. Weapons: higher rank,
            /// then descending Id.
            /// </summary>
            public static int SortByRank(ModelBase a, ModelBase b)
            {
                if (a.GetType() == typeof(ActorModel))
                {
                    return ifZero(a, b, MultiCompare(RankCompare((b as ActorModel).Rank, (a as ActorModel).Rank)
                        , StringCompare((b as ActorModel).Id, (a as ActorModel).Id)
                        , FloatCompare((b as ActorModel).Level, (a as ActorModel).Level)));
                }
                else if (a.GetType() == typeof(WeaponModel))
                {
                    return ifZero(a, b, MultiCompare(RankCompare((b as WeaponModel).Rank, (a as WeaponModel).Rank),
                        StringCompare((b as WeaponModel).Id, (a as WeaponModel).Id)));
                }
                return 0;
            }

            public static int SortByType(ModelBase a, ModelBase b)
            {
                //종족이 높으면 높을수록 선순위 

                if (a.GetType() == typeof(ActorModel))
                {
                    // Higher prefer value comes first, then higher rank and descending Id; weapons
                    // use type the same way.
                    return ifZero(a, b, MultiCompare((int)(b as ActorModel).prefer - (int)(a as ActorModel).prefer
                        , RankCompare((b as ActorModel).Rank, (a as ActorModel).Rank)
                        , StringCompare((b as ActorModel).Id, (a as ActorModel).Id)));
                }
                else if (a.GetType() == typeof(WeaponModel))
                {
                    return ifZero(a, b, MultiCompare((int)(b as WeaponModel).type - (int)(a as WeaponModel).type,
                        RankCompare((b as WeaponModel).Rank, (a as WeaponModel).Rank),
                        StringCompare((b as WeaponModel).Id, (a as WeaponModel).Id)));
                }

                return 0;
            }

            /// <summary>
            /// The final tie-break for every inventory sorter, so items that tie on all keys are
            /// still ordered by inventory key.
            /// </summary>
            private static int ifZero(ModelBase a, ModelBase b, int t)
            {

                return t == 0 ? SortByKey(a, b) : t;

            }

        }


        /// <summary>
        /// 친구창 Sorter
        /// </summary>
        public static class FriendSorters
        {
            /// <summary>
            /// Large negative offsets. MAXINT is int.MinValue / 2 + 10 = -1073741814; it is added
            /// to the value of a friend who can't be sent AP, which places them after every
            /// sendable friend in the descending sorts. The difference between a shifted and an
            /// unshifted value stays within int range.
            /// </summary>
            private static Single MAXFLOAT = Single.MinValue / 2 + 10;
            private static Int32 MAXINT = Int32.MinValue / 2 + 10;

            /// <summary>
            /// Highest total attack first, with non-sendable friends after all sendable ones; equal
            /// totals compare as equal, with no user id tie-break.
            /// </summary>
            public static int SortByAttack(FriendModel a, FriendModel b)
            {
                return GetVal(GetTotalAttack(b.Slot), b) - GetVal(GetTotalAttack(a.Slot), a);
            }

            /// <summary>
            /// Highest Score first; equal scores are ordered by descending UserId.
            /// </summary>
            public static int SortByScore(FriendModel a, FriendModel b)
            {
                if (b.Score == a.Score)
                {
                    return String.Compare(b.UserId, a.UserId);
                }

                return b.Score - a.Score;
            }

            /// <summary>
            /// Ascending by attack interval, so the shortest interval comes first. Non-sendable
            /// friends get 10 added, which places them after sendable ones as long as intervals
            /// stay under 10. Example: 0.28 stays 0.28 for a sendable friend and becomes 10.28
            /// otherwise.
            /// </summary>
            public static int SortBySpeed(FriendModel a, FriendModel b)
            {
                return ifZero(a, b, Sorters.FloatCompare(AddTenIfNotSendable(GetTotalSpeed(a.Slot), a),
                                    AddTenIfNotSendable(GetTotalSpeed(b.Slot), b)));
            }

            /// <summary>
            /// A friend without a slot or an actor ranks as an unknown rank, below C.
            /// </summary>
            public static int SortByRank(FriendModel a, FriendModel b)
            {
                // Highest rank first with non-sendable friends after; ties go to descending
                // UserId.
                return ifZero(a, b, GetVal(Sorters.RankToInt(b.Slot != null && b.Slot.ActorModel != null ? b.Slot.ActorModel.Rank : string.Empty), b) -
                                 GetVal(Sorters.RankToInt(a.Slot != null && a.Slot.ActorModel != null ? a.Slot.ActorModel.Rank : string.Empty), a));
            }

            private static int GetVal(int val, FriendModel a)
            {
                if (a.ApSendable == false)
                {
                    return MAXINT + val;
                }

                return val;
            }

            /// <summary>
            /// Float counterpart of the int GetVal, shifting the value by MAXFLOAT for a friend who
            /// can't be sent AP.
            /// </summary>
            private static float GetVal(float val, FriendModel a)
            {
                if (a.ApSendable == false)
                {
                    return MAXFLOAT + val;
                }

                return val;
            }

            private static float AddTenIfNotSendable(float val, FriendModel a)
            {
                if (a.ApSendable == false)
                {
                    return 10 + val;
                }

                return val;
            }

            /// <summary>
            /// A null slot counts as 0; a missing weapon counts as 10 and a missing actor as 0.
            /// Each part is cast to int before summing. Example: actor attack 12 and bonus 3 with
            /// no weapon give 12 + 10 + 3 = 25.
            /// </summary>
            private static int GetTotalAttack(SlotModel slot)
            {
                if (slot == null)
                {
                    return 0;
                }

                var weapon = slot.WeaponModel;
                var actor = slot.ActorModel;

                var weaponAttack = (weapon != null) ? weapon.Attack : 10;
                var actorattack = (actor != null) ? actor.Attack : 0;
                var attack = (int)actorattack + (int)weaponAttack + (int)slot.BonusAttack;

                return attack;
            }

            /// <summary>
            /// Returns the attack interval: cooltime divided by speed as a fraction of 100. A null
            /// slot gives 0, a missing actor counts as speed 100 and a missing weapon as cooltime
            /// 0.28. Example: cooltime 0.5 at speed 200 gives 0.5 / 2 = 0.25.
            /// </summary>
            private static float GetTotalSpeed(SlotModel slot)
            {
                if (slot == null)
                {
                    return 0;
                }

                var actor = slot.ActorModel;
                var weapon = slot.WeaponModel;

                var speed = (actor != null) ? actor.Speed : 100;
                var coolTime = (weapon != null) ? weapon.Cooltime : 0.28f;

                return coolTime / (speed / 100);
            }

            /// <summary>
            /// Friend tie-break: descending UserId by culture-sensitive String.Compare.
            /// </summary>
            private static int ifZero(FriendModel a, FriendModel b, int t)
            {
                return t == 0 ? String.Compare(b.UserId, a.UserId) : t;
            }
        }
    }

    public class TeamMatch
    {
        /// <summary>
        /// One actor and its candidate weapons, best first; the list holds three entries when
        /// MatchWeapon builds it.
        /// </summary>
        public class SetActInfo
        {
            public string ActorInvenKey;
            public List<SetWepInfo> wepList = new List<SetWepInfo>();
        }
        /// <summary>
        /// A weapon candidate and its score; an empty WeaponInvenKey is the no-weapon candidate.
        /// </summary>
        public class SetWepInfo
        {
            public string WeaponInvenKey;
            public int TotalPoint;
        }

        /// <summary>
        /// One chosen actor-weapon pair in the final result.
        /// </summary>
        public class MatchInfo
        {
            public string ActorInvenKey;
            public string WeaponInvenKey;
        }
        /// <summary>
        /// Multiplier applied to attack in every score.
        /// </summary>
        private int attackPoint;
        private List<WeaponModel> Weapons = new List<WeaponModel>();
        private List<ActorModel> Actors = new List<ActorModel>();
        /// <summary>
        /// One entry per actor not yet matched; FindBest removes entries as it picks them.
        /// </summary>
        private List<SetActInfo> MatchData = new List<SetActInfo>();

        /// <summary>
        /// Scratch list of scored weapons for the actor MatchWeapon is working on; cleared at its
        /// start.
        /// </summary>
        private List<SetWepInfo> checkWepInfo = new List<SetWepInfo>();

        /// <summary>
        /// Each table entry is a Hashtable with a "value" number: optionTable is keyed by option
        /// name, weaponPointTable by weapon type name.
        /// </summary>
        private Hashtable optionTable = new Hashtable();
        private Hashtable weaponPointTable = new Hashtable();

        /// <summary>
        /// Scratch set of distinct option names for the current actor-weapon pairing.
        /// </summary>
        private List<string> optionList = new List<string>();
        public List<MatchInfo> MatchFin = new List<MatchInfo>();

        public TeamMatch()
        {
            
            init();
        }

        /// <summary>
        /// Loads the inventory lists and point tables and clears earlier results, so MatchStart
        /// works on fresh data after a re-init.
        /// </summary>
        public void init()
        {
            Weapons.Clear();
            Actors.Clear();

            Weapons = ModelManager.Instance.InventoryStorage.Weapons;
            Actors = ModelManager.Instance.InventoryStorage.Actors;

            MatchData.Clear();
            MatchFin.Clear();

            optionTable = ModelManager.Instance.LocalDataStorage.GetSkillPoint();
            weaponPointTable = ModelManager.Instance.LocalDataStorage.GetWeaponPoint();
            attackPoint = ModelManager.Instance.LocalDataStorage.GetAttackPoint();
        }

        /// <summary>
        /// Returns the pairs MatchStart produced, in pick order; empty before MatchStart runs.
        /// </summary>
        public List<MatchInfo> setMatch()
        {
            return MatchFin;
        }

        /// <summary>
        /// Scores every actor before any picking, then picks; the result is always true.
        /// </summary>
        public bool MatchStart()
        {
            foreach (var actor in Actors)
            {
                SetActInfo newActorInfo = new SetActInfo();
                newActorInfo.ActorInvenKey = actor.InventoryKey;
                MatchWeapon(actor, newActorInfo);
                MatchData.Add(newActorInfo);
            }
            return MatchDataCheck();
        }

        private bool MatchDataCheck()
        {
            // Up to three pairs are picked; with three actors or fewer, each actor gets one.
            if (MatchData.Count > 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    FindBest();
                }
            }
            else
            {
                // FindBest removes each pick from MatchData, so the count is taken first.
                for (int i = MatchData.Count; i > 0; i--)
                {
                    FindBest();
                }
            }
            
            return true;
        }

        /// <summary>
        /// Picks the actor whose top candidate scores highest, with the earlier actor winning ties,
        /// and records that pair. It then takes the weapon out of every other actor's list so the
        /// weapon can't be paired twice.
        /// </summary>
        private void FindBest()
        {
            int _index = -1;
            // If every score is at or below -10000, nothing is picked.
            int getBestScore = -10000;
            string _InvenKey = string.Empty;

            for (int i = 0; i < MatchData.Count; i++)
            {
                var _check = MatchData[i];
                // wepList[0] exists here: each list starts with three entries, and at most two
                // picks remove one entry each before the last pick.
                if (_check.wepList[0].TotalPoint > getBestScore)
                {
                    _index = i;
                    getBestScore = _check.wepList[0].TotalPoint;
                }
            }

            if (_index >= 0)
            {
                MatchInfo newMatch = new MatchInfo();
                newMatch.ActorInvenKey = MatchData[_index].ActorInvenKey;
                newMatch.WeaponInvenKey = MatchData[_index].wepList[0].WeaponInvenKey;
                MatchFin.Add(newMatch);
                _InvenKey = MatchData[_index].wepList[0].WeaponInvenKey;
                MatchData.RemoveAt(_index);

                // An empty key means no weapon and isn't removed from the other lists, so several
                // actors can end up without one.
                if (!_InvenKey.Equals(string.Empty))
                {
                    foreach (var key in MatchData)
                    {
                        for (int i = 0; i < key.wepList.Count; i++)
                        {
                            if (key.wepList[i].WeaponInvenKey.Equals(_InvenKey))
                            {
                                key.wepList.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scores this actor with no weapon and with each weapon, then keeps the three best
        /// candidates in _info.wepList.
        /// </summary>
        private void MatchWeapon(ActorModel _actor, SetActInfo _info)
        {
            checkWepInfo.Clear();

            var pick = _actor.prefer;
            var setWeapon = _actor.best;
            var nullItem = new SetWepInfo();
            nullItem.WeaponInvenKey = string.Empty;

            var baseAttack = _actor.Attack;
            // Base interval without a weapon. Example: speed 50 gives 2, and cooltimeScore becomes 20.
            var baseCoolTIme = 1 / (_actor.Speed / 100);
            var attackScore = baseAttack * attackPoint;
            var cooltimeScore = (baseCoolTIme / 0.1f) * 1;

            var optionScore = 0f;
            // Without a weapon only the actor's own options count.
            optionList.Clear();
            foreach (var actorOption in _actor.OptionList)
            {
                OptionCheck(actorOption);
            }
            foreach (string s in this.optionList)
            {
                optionScore += this.OptionPoint(s);
            }
            // Each part is truncated to int before summing.
            nullItem.TotalPoint = (int)attackScore + (int)cooltimeScore + (int)optionScore;

            // The no-weapon item is a candidate only when there are fewer than three weapons,
            // through the padding below.
            foreach (var weapon in Weapons)
            {
                optionList.Clear();
                foreach (var actorOption in _actor.OptionList)
                {
                    OptionCheck(actorOption);
                }

                // A weapon's options count only when its type is the actor's preferred type.
                foreach (var wep_option in weapon.OptionList)
                {
                    if (pick == weapon.type)//선호무기인 경우
                    {
                        OptionCheck(wep_option);
                    }
                }

                SetWepInfo newWepInfo = new SetWepInfo();
                newWepInfo.WeaponInvenKey = weapon.InventoryKey;

                float getAttack = weapon.Attack + _actor.Attack;

                // A preferred type multiplies the combined attack by 1.5, or by 1.75 when the
                // weapon Id equals the actor's best. Example: 40 + 20 = 60 becomes 90, or 105 for
                // the best weapon.
                if (pick == weapon.type)//선호무기인 경우
                {
                    if (setWeapon != null && setWeapon.Equals(weapon.Id)) // 전용무기인 경우
                    {
                        getAttack = getAttack + (getAttack * 0.75f);
                    }
                    else // 선호무기인경우
                    {
                        getAttack = getAttack + (getAttack * 0.50f);
                    }
                }

                // The interval is scaled by actor speed as in the no-weapon case. Example:
                // cooltime 0.5 at speed 200 gives 0.25, which scores 2.5 times the type weight.
                float getCoolTime = weapon.Cooltime / (_actor.Speed / 100);

                float weaponAttackScore = getAttack * attackPoint;
                
                var typeWeight = this.WeaponTypePoint(weapon.type);
                
                float weaponCooltimeScore = (getCoolTime / 0.1f) * typeWeight;
                float weaponOptionScore = 0f;

                foreach (string s in this.optionList)
                {
                    weaponOptionScore += this.OptionPoint(s);
                }
                newWepInfo.TotalPoint = (int)weaponAttackScore + (int)weaponCooltimeScore + (int)weaponOptionScore;
                checkWepInfo.Add(newWepInfo);
            }

            // Pads with the same no-weapon item until there are exactly three candidates, so
            // FindBest finds a wepList[0].
            if (checkWepInfo.Count < 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    checkWepInfo.Add(nullItem);
                    if (checkWepInfo.Count >= 3)
                        break;
                }
            }
            _info.wepList = BestWepCheck();
        }

        /// <summary>
        /// Adds a non-null option name once and ignores duplicates, so each option scores at most
        /// once per pairing.
        /// </summary>
        private void OptionCheck(string _opt)
        {
            if (_opt == null)
                return;

            if (optionList.Count == 0)
            {
                optionList.Add(_opt);
            }
            else
            {
                foreach (var s in optionList)
                {
                    if (string.Equals(s, _opt))
                    {
                        return;
                    }
                }
                optionList.Add(_opt);
            }
        }

        /// <summary>
        /// Missing or null options score 0. A found entry's "value" must be a boxed double, which
        /// is truncated to int; anything else makes the unboxing cast throw.
        /// </summary>
        private int OptionPoint(string _opt)
        {
            if (_opt == null)
                return 0;

            var n = 0;

            if (this.optionTable.ContainsKey(_opt))
            {
                var hashtable = this.optionTable[_opt] as Hashtable;
                n = (int)(double)hashtable["value"];
            }
            return n;
        }

        /// <summary>
        /// Looks up the weight by type name. None and any type without a case give 0, and each
        /// named type needs an entry in weaponPointTable.
        /// </summary>
        private int WeaponTypePoint(WeaponType _type)
        {
            if(_type == WeaponType.None)
            {
                return 0;
            }
            var n = 0;
            Hashtable hashtable;
            switch (_type)
            {
                case WeaponType.Dagger:
                    hashtable = this.weaponPointTable["Dagger"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;

                case WeaponType.Onehanded:
                    hashtable = this.weaponPointTable["Onehanded"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;

                case WeaponType.Twohanded:
                    hashtable = this.weaponPointTable["Twohanded"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;

                case WeaponType.Spear:
                    hashtable = this.weaponPointTable["Spear"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;

                case WeaponType.Blunt:
                    hashtable = this.weaponPointTable["Blunt"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;

                case WeaponType.Bow:
                    hashtable = this.weaponPointTable["Bow"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;

                case WeaponType.Crossbow:
                    hashtable = this.weaponPointTable["Crossbow"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;

                case WeaponType.Wand:
                    hashtable = this.weaponPointTable["Wand"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;

                case WeaponType.Staff:
                    hashtable = this.weaponPointTable["Staff"] as Hashtable;
                    n = (int)(double)hashtable["value"];
                    break;
            }
            return n;
        }
        /// <summary>
        /// Insertion sort into descending TotalPoint, trimmed to the best three; returns null when
        /// there are no candidates. Example: scores 5, 9, 7 build [5], then [9, 5], then [9, 7, 5].
        /// </summary>
        private List<SetWepInfo> BestWepCheck()
        {
            if (checkWepInfo.Count <= 0)
            {
                return null;
            }
            List<SetWepInfo> bestWepInfo = new List<SetWepInfo>();
            
            foreach (var key in checkWepInfo) 
            {
                if (bestWepInfo.Count == 0)
                {
                    //비어있으면 넣어
                    bestWepInfo.Add(key);
                }
                else
                {
                    int _index = -1;
                    for (int i = 0; i < bestWepInfo.Count; i++)
                    {
                        // Inserting before the first strictly lower score keeps equal scores in
                        // arrival order.
                        if (bestWepInfo[i].TotalPoint < key.TotalPoint)
                        {
                            _index = i;
                            break;
                        }
                    }

                    if (_index < 0)
                    {
                        bestWepInfo.Add(key);
                    }
                    else
                    {
                        bestWepInfo.Insert(_index, key);
                    }
                }
            }
            if (bestWepInfo.Count > 3)
            {
                bestWepInfo.RemoveRange(3, bestWepInfo.Count - 3);
            }
            return bestWepInfo;
        }
    }
}
