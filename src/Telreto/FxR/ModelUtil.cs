/*
 * Converts rank strings to integers and compares slot actors with lists of ids or ranks.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace Telreto.FxR {
	public static class ModelUtil {
		/// <summary>
		/// Ranks follow enum order, S=0, A=1, B=2 and C=3, and any rank that is not recognised
		/// counts as C.
		/// </summary>
		public static int ToIntRank(string rank) {
			return (int)EnumParser.Parse<RankToInt>(rank.ToUpper(), RankToInt.C);
		}

		/// <summary>
		/// Inverted scale based on the four members: S gives 4, C gives 1, and unknown ranks give
		/// 1.
		/// </summary>
		public static int ReverseToIntRank(string rank) {
			return System.Math.Abs(Enum.GetNames(typeof(RankToInt)).Length - (int)EnumParser.Parse<RankToInt>(rank.ToUpper(), RankToInt.C));
		}

		private enum RankToInt {
			S, A, B, C
		}

		/// <summary>
		/// Multiset check: each id in list2 must be matched by at least as many slot actors, so
		/// ["a","a"] against a single "a" slot is false, and an empty list2 is true.
		/// </summary>
		public static bool SlotModelContain(List<SlotModel> list1, ArrayList list2) {
			Dictionary<string, int> temp = new Dictionary<string, int>();

			foreach (string str in list2) {
				if (temp.ContainsKey(str)) {
					temp[str]++;
				} else {
					temp.Add(str, 1);
				}
			}

			foreach (var sm in list1) {
				if (sm.ActorModel != null && temp.ContainsKey(sm.ActorModel.Id)) {
					temp[sm.ActorModel.Id]--;
				}
			}

			return temp.Values.All(c => c <= 0);
		}

		public static List<bool> SlotModelCompare(List<SlotModel> list1, ArrayList list2) {
			List<bool> result = new List<bool>();

			// Only indices present in both lists are checked, and a slot counts as a match if its
			// id appears anywhere in list2.
			for (int i = 0; i < list1.Count && i < list2.Count; i++) {
				if (list1[i].ActorModel != null) {
					result.Add(list2.Contains(list1[i].ActorModel.Id));
				} else {
					result.Add(false);
				}
			}

			return result;
		}

		/// <summary>
		/// 슬롯 모델 리스트의 랭크와 리스트 첫번째 인자의 순서로맞춰져 있는지 확인
		/// </summary>
		public static bool SlotActorRankCompare(List<SlotModel> list1, List<string> ranklist) {
			// Stops at the shorter list, so extra items are ignored, and an empty slot or actor
			// within that range fails the check.
			for (int i = 0; i < ranklist.Count && i < list1.Count; i++) {
				if (list1[i] != null && list1[i].ActorModel != null) {
					if (!string.Equals(list1[i].ActorModel.Rank, ranklist[i], StringComparison.OrdinalIgnoreCase)) {
						return false;
					}
				} else {
					return false;
				}
			}

			return true;
		}
	}
}
