using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
	/// <summary>
	/// Holds the summon boards (gold, silver and bronze lists of GotchaModel) built from the cache
	/// key "GotchaTable", the mileage, the refresh price and the refresh countdown, and builds the
	/// model shown on a draw's result popup. It also has the draw helpers the local API answers
	/// use: a new item of a rank, its "update" entry, and option rolls.
	///
	/// In every gotcha key, "GotchaType" is 0 for a character and any other value for a weapon,
	/// the convention the result popups already read from "UpdateGotchaList".
	/// </summary>
	public class GotchaStorage : StorageBase
	{
		/// <summary>
		/// Board sent as "RefreshType" when the table is refreshed.
		/// </summary>
		public enum GotchaTableType
		{
			LOW = 0,
		}

		/// <summary>
		/// How DrawTargetRank chooses the item: TargetRankDrawGotcha draws an item of the rank
		/// given (compose), or of a rank rolled with the default odds when none is given.
		/// </summary>
		public enum GotchaInfoType
		{
			TargetRankDrawGotcha,
		}

		public const string GoldKey = "gold";
		public const string SilverKey = "silver";
		public const string BronzeKey = "bronze";

		/// <summary>
		/// Used until the cache holds "GotchaMileageMax"; nothing in the data gives a number, and
		/// the mileage views divide by it, so it must not be 0.
		/// </summary>
		const int DEFAULT_MILEAGE_MAX = 100;

		/// <summary>
		/// Rank odds in percent for a draw with no target rank; the data holds no draw odds.
		/// </summary>
		static readonly string[] DEFAULT_RANKS = { "S", "A", "B", "C" };
		static readonly int[] DEFAULT_RANK_ODDS = { 5, 15, 30, 50 };

		/// <summary>
		/// Result models kept alive at once; a multi-draw shows up to 10 results one after the
		/// other, older ones are destroyed.
		/// </summary>
		const int MAX_KEPT_RESULTS = 10;

		readonly List<GotchaModel> goldGotchaModelList = new List<GotchaModel>();
		readonly List<GotchaModel> silverGotchaModelList = new List<GotchaModel>();
		readonly List<GotchaModel> bronzeGotchaModelList = new List<GotchaModel>();
		readonly List<string> gotchaKeys = new List<string>();

		GameObject tableParent;
		GameObject resultParent;

		int gotchaMileageMax = DEFAULT_MILEAGE_MAX;
		int gotchaRefreshPrice = -1;
		bool gotchaMileagePopShow = false;

		/// <summary>
		/// Seconds left when "GotchaLimitTime" arrived, and the real time it arrived; -1 means no
		/// countdown is known.
		/// </summary>
		double refreshLimitTime = -1;
		float refreshLimitReceivedAt = 0f;
		int lastNotifiedSecond = -1;

		public event Action GotchaListChanged;
		public event Action GotchaRefreshTimeChanged;

		public List<GotchaModel> GoldGotchaModelList { get { return goldGotchaModelList; } }
		public List<GotchaModel> SilverGotchaMomdelList { get { return silverGotchaModelList; } }
		public List<GotchaModel> BronzeGotchaModelList { get { return bronzeGotchaModelList; } }

		/// <summary>
		/// Board names ("gold", "silver", "bronze") that hold at least one model of the loaded
		/// table; empty until a table is loaded.
		/// </summary>
		public List<string> GotchaKeys { get { return gotchaKeys; } }

		/// <summary>
		/// Models of one board by its name, ignoring case; an unknown name gives an empty list.
		/// </summary>
		public List<GotchaModel> this[string boardclass]
		{
			get
			{
				switch (boardclass == null ? string.Empty : boardclass.ToLower())
				{
					case GoldKey:
						return goldGotchaModelList;
					case SilverKey:
						return silverGotchaModelList;
					case BronzeKey:
						return bronzeGotchaModelList;
					default:
						return new List<GotchaModel>();
				}
			}
		}

		/// <summary>
		/// Read from the cache when present, so a view refreshed by another store's handler in the
		/// same apply sees the new value; otherwise the value saved in prefs.
		/// </summary>
		public int GotchaMileage
		{
			get
			{
				MemoryKeyValueCache cache = ApiManager.Instance.Cache;
				if (cache.ContainsKey("GotchaMileage") && cache["GotchaMileage"] != null)
				{
					return ToInt(cache["GotchaMileage"]);
				}
				if (FxRPlayerPrefs.HasKey("GotchaMileage"))
				{
					return FxRPlayerPrefs.GetInt("GotchaMileage");
				}
				return 0;
			}
		}

		public int GotchaMileageMax
		{
			get
			{
				MemoryKeyValueCache cache = ApiManager.Instance.Cache;
				if (cache.ContainsKey("GotchaMileageMax") && cache["GotchaMileageMax"] != null)
				{
					int max = ToInt(cache["GotchaMileageMax"]);
					if (max > 0)
					{
						return max;
					}
				}
				return gotchaMileageMax;
			}
		}

		/// <summary>
		/// Set when the mileage popup should open; the gotcha page opens it and clears the flag.
		/// </summary>
		public bool GotchaMileagePopShow
		{
			get { return gotchaMileagePopShow; }
			set { gotchaMileagePopShow = value; }
		}

		/// <summary>
		/// Crystal price of a table refresh: "GotchaRefreshPrice" from the cache, else the price of
		/// the local product special_re_gotcha.
		/// </summary>
		public int GotchaRefreshPrice
		{
			get
			{
				MemoryKeyValueCache cache = ApiManager.Instance.Cache;
				if (cache.ContainsKey("GotchaRefreshPrice") && cache["GotchaRefreshPrice"] != null)
				{
					return ToInt(cache["GotchaRefreshPrice"]);
				}
				if (gotchaRefreshPrice < 0)
				{
					LocalDataStorage localData = ModelManager.Instance.LocalDataStorage;
					gotchaRefreshPrice = localData != null ? (int)localData.GetPruductItemPrice(LocalDataStorage.ProductTable_special_re_gotcha) : 0;
				}
				return gotchaRefreshPrice;
			}
		}

		/// <summary>
		/// Seconds left until the table refreshes, counted down in real time from the last
		/// "GotchaLimitTime"; 0 when none is known or it has run out.
		/// </summary>
		public float GotchaRefreshTimer
		{
			get
			{
				if (refreshLimitTime < 0)
				{
					return 0f;
				}
				double left = refreshLimitTime - (Time.realtimeSinceStartup - refreshLimitReceivedAt);
				return left > 0 ? (float)left : 0f;
			}
		}

		public override void Init()
		{
			base.Init();

			if (tableParent == null)
			{
				tableParent = new GameObject("Gotcha Table");
				tableParent.transform.parent = transform;
			}
			if (resultParent == null)
			{
				resultParent = new GameObject("Gotcha Results");
				resultParent.transform.parent = transform;
			}

			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			cache.Register(this.OnApiDataChangedForTable, new[] { "GotchaTable" });
			cache.Register(this.OnApiDataChangedForMileage, new[] { "GotchaMileage", "GotchaMileageMax" });
			cache.Register(this.OnApiDataChangedForRefresh, new[] { "GotchaRefreshPrice", "GotchaLimitTime" });
		}

		public void OnDestroy()
		{
			ApiManager apiManager = ApiManager.Instance;
			if (apiManager != null && apiManager.Cache != null)
			{
				apiManager.Cache.Unregister(this.OnApiDataChangedForTable);
				apiManager.Cache.Unregister(this.OnApiDataChangedForMileage);
				apiManager.Cache.Unregister(this.OnApiDataChangedForRefresh);
			}
		}

		/// <summary>
		/// Raises the countdown event once per whole second while it runs, and once when it
		/// reaches 0.
		/// </summary>
		void Update()
		{
			if (refreshLimitTime < 0)
			{
				return;
			}

			int second = (int)Math.Ceiling(GotchaRefreshTimer);
			if (second != lastNotifiedSecond)
			{
				lastNotifiedSecond = second;
				OnRefreshTimeChanged();
			}
		}

		/// <summary>
		/// Tells the listeners to redraw the boards from the current lists.
		/// </summary>
		public void CallListChanged()
		{
			if (GotchaListChanged != null)
			{
				GotchaListChanged();
			}
		}

		void OnRefreshTimeChanged()
		{
			if (GotchaRefreshTimeChanged != null)
			{
				GotchaRefreshTimeChanged();
			}
		}

		#region Cache handlers

		/// <summary>
		/// Rebuilds the three boards from "GotchaTable", a list of entries
		/// {Grade, GotchaType, Name, Rank?, DrawAble?, Value?}. IndexOnTable is the entry's place
		/// in the list, IndexOnBoard its place among the entries of its grade. A missing or
		/// non-list table empties the boards.
		/// </summary>
		void OnApiDataChangedForTable(Hashtable prev, Hashtable changed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;

			this.ClearItem(tableParent.transform);
			goldGotchaModelList.Clear();
			silverGotchaModelList.Clear();
			bronzeGotchaModelList.Clear();
			gotchaKeys.Clear();

			ArrayList table = cache.ContainsKey("GotchaTable") ? cache["GotchaTable"] as ArrayList : null;
			if (table != null)
			{
				for (int i = 0; i < table.Count; i++)
				{
					Hashtable entry = table[i] as Hashtable;
					if (entry == null || entry["Grade"] == null)
					{
						continue;
					}

					string grade = entry["Grade"].ToString().ToLower();
					if (grade != GoldKey && grade != SilverKey && grade != BronzeKey)
					{
						continue;
					}
					List<GotchaModel> board = this[grade];

					GotchaType type = ToGotchaType(entry["GotchaType"]);
					Hashtable info = GetEntryInfo(type, entry);
					GotchaModel gotchaModel = MakeGotchaModel(tableParent.transform, grade + "." + board.Count, type, info);

					if (entry.ContainsKey("Rank") && entry["Rank"] != null)
					{
						gotchaModel.Rank = entry["Rank"].ToString();
					}
					gotchaModel.DrawAble = !entry.ContainsKey("DrawAble") || entry["DrawAble"] == null || Convert.ToBoolean(entry["DrawAble"], CultureInfo.InvariantCulture);
					gotchaModel.Grade = grade;
					gotchaModel.IndexOnTable = i;
					gotchaModel.IndexOnBoard = board.Count;
					board.Add(gotchaModel);

					if (!gotchaKeys.Contains(grade))
					{
						gotchaKeys.Add(grade);
					}
				}
			}

			CallListChanged();
		}

		/// <summary>
		/// Keeps the mileage in prefs, as the ticket is kept, so an offline start shows it.
		/// </summary>
		void OnApiDataChangedForMileage(Hashtable prev, Hashtable changed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;

			if (cache.ContainsKey("GotchaMileageMax") && cache["GotchaMileageMax"] != null)
			{
				int max = ToInt(cache["GotchaMileageMax"]);
				if (max > 0)
				{
					gotchaMileageMax = max;
				}
			}

			if (cache.ContainsKey("GotchaMileage") && cache["GotchaMileage"] != null && OfflineManager.Instance != null)
			{
				OfflineManager.Instance.SaveGotchaMileage(ToInt(cache["GotchaMileage"]), gotchaMileageMax);
			}
		}

		/// <summary>
		/// "GotchaLimitTime" is the number of seconds left until the next refresh, counted from
		/// the moment it arrives.
		/// </summary>
		void OnApiDataChangedForRefresh(Hashtable prev, Hashtable changed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;

			if (cache.ContainsKey("GotchaRefreshPrice") && cache["GotchaRefreshPrice"] != null)
			{
				gotchaRefreshPrice = ToInt(cache["GotchaRefreshPrice"]);
			}

			if (changed != null && changed.ContainsKey("GotchaLimitTime"))
			{
				object limit = cache.ContainsKey("GotchaLimitTime") ? cache["GotchaLimitTime"] : null;
				refreshLimitTime = limit != null ? Math.Max(0d, Convert.ToDouble(limit, CultureInfo.InvariantCulture)) : -1d;
				refreshLimitReceivedAt = Time.realtimeSinceStartup;
				lastNotifiedSecond = -1;
				OnRefreshTimeChanged();
			}
		}

		#endregion

		#region Result

		/// <summary>
		/// Builds the model a result popup shows from one draw entry ("GotchaData" or an element
		/// of "GotchaDataList"): {GotchaType, InventoryIdx, Grade?, IndexOnBoard?, IndexOnTable?,
		/// Name?, Rank?, Value?}. The item's values come from the inventory list in the cache
		/// (the draw's "update" is applied before the callers run), else from "Value", else from
		/// the base data of "Name". The board position comes from the entry, else from the table
		/// model at IndexOnTable, else from the first drawable table model of the same item.
		/// Returns null for a null entry.
		/// </summary>
		public GotchaModel GenerateGotchaModelForResult(Hashtable data)
		{
			if (data == null)
			{
				return null;
			}

			GotchaType type = ToGotchaType(data["GotchaType"]);
			string inventoryKey = data.ContainsKey("InventoryIdx") && data["InventoryIdx"] != null ? data["InventoryIdx"].ToString() : null;

			Hashtable info = inventoryKey != null ? GetInventoryValue(type, inventoryKey) : null;
			if (info == null)
			{
				info = GetEntryInfo(type, data);
			}

			while (resultParent.transform.childCount >= MAX_KEPT_RESULTS)
			{
				Transform oldest = resultParent.transform.GetChild(0);
				oldest.parent = null;
				Destroy(oldest.gameObject);
			}

			GotchaModel gotchaModel = MakeGotchaModel(resultParent.transform, inventoryKey ?? "result", type, info);
			if (inventoryKey != null)
			{
				gotchaModel.InvenID = ToInt(inventoryKey);
				if (gotchaModel.SlotModel != null)
				{
					gotchaModel.SlotModel.ActorModel.InventoryKey = inventoryKey;
				}
				else
				{
					gotchaModel.WeaponModel.InventoryKey = inventoryKey;
				}
			}
			if (data.ContainsKey("Rank") && data["Rank"] != null)
			{
				gotchaModel.Rank = data["Rank"].ToString();
			}
			gotchaModel.DrawAble = false;

			GotchaModel onTable = FindTableModel(data, type, gotchaModel);
			if (data.ContainsKey("Grade") && data["Grade"] != null)
			{
				gotchaModel.Grade = data["Grade"].ToString().ToLower();
			}
			else if (onTable != null)
			{
				gotchaModel.Grade = onTable.Grade;
			}
			gotchaModel.IndexOnBoard = data.ContainsKey("IndexOnBoard") && data["IndexOnBoard"] != null ? ToInt(data["IndexOnBoard"]) : (onTable != null ? onTable.IndexOnBoard : 0);
			gotchaModel.IndexOnTable = data.ContainsKey("IndexOnTable") && data["IndexOnTable"] != null ? ToInt(data["IndexOnTable"]) : (onTable != null ? onTable.IndexOnTable : 0);

			return gotchaModel;
		}

		GotchaModel FindTableModel(Hashtable data, GotchaType type, GotchaModel drawn)
		{
			List<GotchaModel> all = new List<GotchaModel>();
			all.AddRange(goldGotchaModelList);
			all.AddRange(silverGotchaModelList);
			all.AddRange(bronzeGotchaModelList);

			if (data.ContainsKey("IndexOnTable") && data["IndexOnTable"] != null)
			{
				int index = ToInt(data["IndexOnTable"]);
				GotchaModel byIndex = all.Find(m => m.IndexOnTable == index);
				if (byIndex != null)
				{
					return byIndex;
				}
			}

			string id = ModelId(drawn);
			GotchaModel match = all.Find(m => m.GotchaType == type && m.DrawAble && ModelId(m) == id);
			return match ?? all.Find(m => m.GotchaType == type && ModelId(m) == id);
		}

		static string ModelId(GotchaModel gotchaModel)
		{
			if (gotchaModel.SlotModel != null && gotchaModel.SlotModel.ActorModel != null)
			{
				return gotchaModel.SlotModel.ActorModel.Id;
			}
			if (gotchaModel.WeaponModel != null)
			{
				return gotchaModel.WeaponModel.Id;
			}
			return null;
		}

		/// <summary>
		/// The Value of the inventory element whose Key is inventoryKey, from
		/// cache["CharacterInventory"] or cache["WeaponInventory"].
		/// </summary>
		Hashtable GetInventoryValue(GotchaType type, string inventoryKey)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			string listKey = type == GotchaType.ACTOR ? "CharacterInventory" : "WeaponInventory";
			ArrayList list = cache.ContainsKey(listKey) ? cache[listKey] as ArrayList : null;
			if (list == null)
			{
				return null;
			}

			foreach (object element in list)
			{
				Hashtable item = element as Hashtable;
				if (item != null && item["Key"] != null && item["Key"].ToString() == inventoryKey)
				{
					return item["Value"] as Hashtable;
				}
			}
			return null;
		}

		#endregion

		#region Models

		/// <summary>
		/// A GameObject under parent holding the GotchaModel and its ActorModel in a SlotModel, or
		/// its WeaponModel, initialised from info as the inventory initialises its items.
		/// </summary>
		GotchaModel MakeGotchaModel(Transform parent, string name, GotchaType type, Hashtable info)
		{
			GameObject holder = new GameObject(name);
			holder.transform.parent = parent;

			GotchaModel gotchaModel = holder.AddComponent<GotchaModel>();
			gotchaModel.GotchaType = type;

			if (type == GotchaType.ACTOR)
			{
				ActorModel actorModel = holder.AddComponent<ActorModel>();
				actorModel.Init(info);
				SlotModel slotModel = holder.AddComponent<SlotModel>();
				slotModel.Id = actorModel.Id;
				slotModel.ActorModel = actorModel;
				gotchaModel.SlotModel = slotModel;
				gotchaModel.Rank = actorModel.Rank;
			}
			else
			{
				WeaponModel weaponModel = holder.AddComponent<WeaponModel>();
				weaponModel.Init(info);
				gotchaModel.WeaponModel = weaponModel;
				gotchaModel.Rank = weaponModel.Rank;
			}

			if (string.IsNullOrEmpty(gotchaModel.Rank))
			{
				gotchaModel.Rank = "C";
			}
			return gotchaModel;
		}

		/// <summary>
		/// The entry's own "Value" table, else level-1 values from the base data of its "Name";
		/// the entry's "Name" and "Rank" win over the values.
		/// </summary>
		Hashtable GetEntryInfo(GotchaType type, Hashtable entry)
		{
			string id = entry["Name"] as string;
			Hashtable value = entry["Value"] as Hashtable;
			Hashtable info = value != null ? new Hashtable(value) : MakeLevelOneInfo(type, id);

			if (id != null)
			{
				info["Name"] = id;
			}
			if (entry.ContainsKey("Rank") && entry["Rank"] != null)
			{
				info["Rank"] = entry["Rank"].ToString();
			}
			return info;
		}

		/// <summary>
		/// Values of a new level-1 item from actorBase / weaponBase, with the stat rules of the
		/// local item handlers; only the Name for an id the base data does not have.
		/// </summary>
		Hashtable MakeLevelOneInfo(GotchaType type, string id)
		{
			Hashtable info = new Hashtable();
			if (id == null)
			{
				return info;
			}
			info["Name"] = id;

			LocalDataStorage localData = ModelManager.Instance.LocalDataStorage;
			Hashtable baseInfo = type == GotchaType.ACTOR ? localData.GetActorBaseInfo(id) : localData.GetWeaponBaseInfo(id);
			if (baseInfo == null)
			{
				return info;
			}

			info["Level"] = 1;
			info["IsTrainingMax"] = false;
			if (baseInfo["Rank"] != null)
			{
				info["Rank"] = baseInfo["Rank"].ToString();
			}
			if (baseInfo.ContainsKey("Attack") && baseInfo.ContainsKey("AttackGrowth"))
			{
				info["Attack"] = OfflineManager.Instance.GetCalcAttackForLevelOne(baseInfo);
			}
			ArrayList options = baseInfo["Options"] as ArrayList;
			info["Options"] = options != null ? new ArrayList(options) : new ArrayList();

			if (type == GotchaType.ACTOR)
			{
				if (baseInfo.ContainsKey("Speed") && baseInfo.ContainsKey("SpeedGrowth"))
				{
					info["Speed"] = OfflineManager.Instance.GetCalcSpeedForLevelOne(baseInfo);
				}
				if (baseInfo["BestWeapon"] != null)
				{
					info["BestWeapon"] = baseInfo["BestWeapon"].ToString();
				}
			}
			else
			{
				if (baseInfo["Cooltime"] != null)
				{
					info["Cooltime"] = baseInfo["Cooltime"].ToString();
				}
				if (baseInfo["Critical"] != null)
				{
					info["Critical"] = baseInfo["Critical"].ToString();
				}
			}
			return info;
		}

		#endregion

		#region Draw helpers

		/// <summary>
		/// Makes a new level-1 item of the given type for a draw: an item of rank targetRank (a
		/// rank rolled with the default odds when targetRank is null or empty), picked at random
		/// among the base items of that type; items marked "ForBook":"N" are left out while others
		/// exist, and any item of the type is taken when none has the rank. The new inventory
		/// index is taken from OfflineManager (pref "InventoryIndex"), which then moves on.
		/// Returns {"InventoryIdx": index, "GotchaInfo": the item's Value table}, or null when the
		/// base data has no item of the type.
		/// </summary>
		public Hashtable DrawTargetRank(GotchaInfoType infoType, GotchaType type, string targetRank)
		{
			string rank = string.IsNullOrEmpty(targetRank) ? RollRank(DEFAULT_RANKS, DEFAULT_RANK_ODDS) : targetRank;
			string id = PickItemId(type, rank);
			if (id == null)
			{
				return null;
			}

			Hashtable made = type == GotchaType.ACTOR ? OfflineManager.Instance.MakeCharacter(id, 1) : OfflineManager.Instance.MakeWeapon(id, 1);
			string key = made["Key"].ToString();
			Hashtable value = made["Value"] as Hashtable;

			// The base table's option list is copied, so a later option change on this item does
			// not touch the base data.
			ArrayList options = value["Options"] as ArrayList;
			value["Options"] = options != null ? new ArrayList(options) : new ArrayList();

			return new Hashtable()
			{
				{ "InventoryIdx", key.Substring(key.LastIndexOf('.') + 1) },
				{ "GotchaInfo", value },
			};
		}

		/// <summary>
		/// The "update" entry that adds or replaces an inventory item:
		/// {"Key": "CharacterInventory.&lt;idx&gt;" or "WeaponInventory.&lt;idx&gt;", "Value": gotchaInfo}.
		/// </summary>
		public Hashtable updateSet(GotchaType type, int inventoryIdx, Hashtable gotchaInfo)
		{
			string listKey = type == GotchaType.ACTOR ? "CharacterInventory" : "WeaponInventory";
			return new Hashtable()
			{
				{ "Key", listKey + "." + inventoryIdx },
				{ "Value", gotchaInfo },
			};
		}

		/// <summary>
		/// Rolls count different options for an item: type 0 draws from every option the actor
		/// base data names, any other type from the weapon base data; when that pool is empty,
		/// from the item's own base options. Fewer come back when the pool is smaller.
		/// </summary>
		public ArrayList getOption(int type, string name, int count)
		{
			LocalDataStorage localData = ModelManager.Instance.LocalDataStorage;
			Hashtable baseTable = type == 0 ? localData.ActorBaseHashTable : localData.WeaponBaseHashTable;
			Hashtable items = baseTable != null ? baseTable[type == 0 ? "actor" : "weapon"] as Hashtable : null;

			List<string> pool = new List<string>();
			if (items != null)
			{
				foreach (object item in items.Values)
				{
					AddOptions(pool, item as Hashtable);
				}
			}
			if (pool.Count == 0 && name != null)
			{
				AddOptions(pool, type == 0 ? localData.GetActorBaseInfo(name) : localData.GetWeaponBaseInfo(name));
			}
			pool.Sort(StringComparer.Ordinal);

			ArrayList result = new ArrayList();
			while (result.Count < count && pool.Count > 0)
			{
				int pick = UnityEngine.Random.Range(0, pool.Count);
				result.Add(pool[pick]);
				pool.RemoveAt(pick);
			}
			return result;
		}

		/// <summary>
		/// Options an item of the rank gets on an option change: S and A two, B and C one. The
		/// data holds no number for this.
		/// </summary>
		public int getChangeOptionCount(string rank)
		{
			switch (rank)
			{
				case "S":
				case "A":
					return 2;
				default:
					return 1;
			}
		}

		static void AddOptions(List<string> pool, Hashtable baseInfo)
		{
			ArrayList options = baseInfo != null ? baseInfo["Options"] as ArrayList : null;
			if (options == null)
			{
				return;
			}
			foreach (object option in options)
			{
				string name = option as string;
				if (!string.IsNullOrEmpty(name) && !pool.Contains(name))
				{
					pool.Add(name);
				}
			}
		}

		/// <summary>
		/// Picks one of names with the weights in odds (same order).
		/// </summary>
		public static string RollRank(string[] names, int[] odds)
		{
			int total = 0;
			foreach (int odd in odds)
			{
				total += odd;
			}

			int roll = UnityEngine.Random.Range(0, total);
			for (int i = 0; i < names.Length; i++)
			{
				if (roll < odds[i])
				{
					return names[i];
				}
				roll -= odds[i];
			}
			return names[names.Length - 1];
		}

		/// <summary>
		/// Ids are sorted before the pick, so a seeded Random gives the same item.
		/// </summary>
		string PickItemId(GotchaType type, string rank)
		{
			LocalDataStorage localData = ModelManager.Instance.LocalDataStorage;
			Hashtable baseTable = type == GotchaType.ACTOR ? localData.ActorBaseHashTable : localData.WeaponBaseHashTable;
			Hashtable items = baseTable != null ? baseTable[type == GotchaType.ACTOR ? "actor" : "weapon"] as Hashtable : null;
			if (items == null || items.Count == 0)
			{
				return null;
			}

			List<string> ofRank = new List<string>();
			List<string> ofRankInBook = new List<string>();
			List<string> all = new List<string>();
			List<string> allInBook = new List<string>();
			foreach (DictionaryEntry item in items)
			{
				string id = item.Key.ToString();
				Hashtable info = item.Value as Hashtable;
				bool inBook = info == null || !string.Equals(info["ForBook"] as string, "N");
				bool hasRank = info != null && info["Rank"] != null && info["Rank"].ToString() == rank;

				all.Add(id);
				if (inBook)
				{
					allInBook.Add(id);
				}
				if (hasRank)
				{
					ofRank.Add(id);
					if (inBook)
					{
						ofRankInBook.Add(id);
					}
				}
			}

			List<string> candidates = ofRankInBook.Count > 0 ? ofRankInBook : ofRank.Count > 0 ? ofRank : allInBook.Count > 0 ? allInBook : all;
			candidates.Sort(StringComparer.Ordinal);
			return candidates[UnityEngine.Random.Range(0, candidates.Count)];
		}

		#endregion

		static GotchaType ToGotchaType(object value)
		{
			return value != null && ToInt(value) != 0 ? GotchaType.WEAPON : GotchaType.ACTOR;
		}

		static int ToInt(object value)
		{
			string text = value as string;
			if (text != null)
			{
				double parsed;
				return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? (int)parsed : 0;
			}
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}
	}
}
