/*
 * Builds the hero and weapon catalogues for a guidebook from the local base tables, and tracks
 * which entries the player has collected. RefreshStorage fills two dictionaries, keyed by id, with
 * lightweight records. The cached id lists and the comparison methods read those dictionaries. The
 * GetInstant methods turn one record into a temporary GameObject that carries a real model
 * component. A nested collection record, created in Init, loads or creates CollectData.json, marks
 * items found in the inventory, saves the result, and supplies per-rank counts that
 * CollectDataRefresh sends to the quest storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telreto.FxR
{
	[Serializable]
	public class GuidebookStorage : StorageBase
	{
		/// <summary>
		/// Parent for the temporary slot and weapon objects. Both GetInstant methods pass its
		/// transform to ClearItem before they build a new object under it.
		/// </summary>
		[SerializeField]
		private GameObject guidebookParent;
		
		[NonSerialized]
		public int savedSortId = 0;
		
		/// <summary>
		/// Raised only through ForceSort, which checks for subscribers first, so raising it with no
		/// listeners does nothing.
		/// </summary>
		public event Action GuidebookSort;

		/// <summary>
		/// Serializable book record for one hero. ToHashtable converts it into the table that
		/// GetSlotModel passes to ActorModel.Init.
		/// </summary>
		[Serializable]
		class DummyActorModel
		{
			[SerializeField]
			private string id;

			[SerializeField]
			private double speed;

			[SerializeField]
			private double attack;

			[SerializeField]
			private string rank;	// Hero rank

			[SerializeField]
			private ArrayList optionList = new ArrayList();

			[SerializeField]
			private string bestWeapon;

			[SerializeField]
			private bool collected;

			[SerializeField]
			private WeaponType prefer;

			public string Id
			{
				get
				{
					return id;
				}
				// Setting the id also looks up the actor's info and fills prefer, with
				// WeaponType.None as the fallback argument. When the info has no "Prefer" key,
				// prefer keeps its earlier value.
				set
				{
					id = value;
					Hashtable actorInfo = ModelManager.Instance.LocalDataStorage.GetActorInfo(id);
					if(actorInfo.ContainsKey("Prefer"))
					{
						prefer = EnumParser.Parse<WeaponType>(actorInfo["Prefer"] as string, WeaponType.None);
					}
				}
			}

			public double Speed
			{
				get
				{
					return speed;
				}
				set
				{
					speed = value;
				}
			}

			public double Attack
			{
				get
				{
					return attack;
				}
				set
				{
					attack = value;
				}
			}

			public string Rank
			{
				get
				{
					return rank;
				}
				set
				{
					rank = value;
				}
			}

			/// <summary>
			/// Write-only. The list is read back only through ToHashtable.
			/// </summary>
			public ArrayList OptionList
			{
				set
				{
					optionList = value;
				}
			}

			public string BestWeapon
			{
				get
				{
					return bestWeapon;
				}
				set
				{
					bestWeapon = value;
				}
			}

			public bool Collected
			{
				get
				{
					return collected;
				}
				set
				{
					collected = value;
				}
			}

			public WeaponType Prefer
			{
				get
				{
					return prefer;
				}
			}

			/// <summary>
			/// The id is stored under "Name" and the collected flag under the lowercase key
			/// "collect". Prefer is not included.
			/// </summary>
			public Hashtable ToHashtable()
			{
				Hashtable htModelInfo = new Hashtable
				{
					{"Name", id},
					{"Speed", speed},
					{"Attack", attack},
					{"Rank", rank},
					{"Options", optionList},
					{"BestWeapon", bestWeapon},
					{"collect", collected}
				};

				return htModelInfo;
			}
		}

		/// <summary>
		/// Serializable book record for one weapon, shaped like the hero record. Its ToHashtable
		/// output goes to WeaponModel.Init, and the type is not included.
		/// </summary>
		[Serializable]
		class DummyWeaponModel
		{
			[SerializeField]
			private string id;

			[SerializeField]
			private double attack;

			[SerializeField]
			private double cooltime;

			[SerializeField]
			private string rank;

			[SerializeField]
			private double critical;

			[SerializeField]
			private ArrayList optionList = new ArrayList();

			[SerializeField]
			private bool collected;

			[SerializeField]
			private WeaponType type;

			public string Id
			{
				get
				{
					return id;
				}
				// Setting the id looks up the weapon info and fills type from its "Type" entry.
				// Without that key, type keeps its earlier value.
				set
				{
					id = value;
					Hashtable weaponInfo = ModelManager.Instance.LocalDataStorage.GetWeaponInfo(id);
					if(weaponInfo.ContainsKey("Type"))
					{
						type = EnumParser.Parse<WeaponType>(weaponInfo["Type"] as string, WeaponType.None);
					}
				}
			}
			
			public double Attack
			{
				get
				{
					return attack;
				}
				set
				{
					attack = value;
				}
			}

			public double Cooltime
			{
				get
				{
					return cooltime;
				}
				set
				{
					cooltime = value;
				}
			}

			public string Rank
			{
				get
				{
					return rank;
				}
				set
				{
					rank = value;
				}
			}

			public double Critical
			{
				set
				{
					critical = value;
				}
			}

			public ArrayList OptionList
			{
				set
				{
					optionList = value;
				}
			}

			public bool Collected
			{
				get
				{
					return collected;
				}
				set
				{
					collected = value;
				}
			}

			public WeaponType Type
			{
				get
				{
					return type;
				}
			}

			public Hashtable ToHashtable()
			{
				Hashtable htModelInfo = new Hashtable
				{
					{"Name", id},
					{"Cooltime", cooltime},
					{"Attack", attack},
					{"Rank", rank},
					{"Critical", critical},
					{"Options", optionList},
					{"collect", collected}
				};

				return htModelInfo;
			}
		}

		/// <summary>
		/// Hero records keyed by actor id. RefreshStorage clears and refills this dictionary, and
		/// every Actor sort method indexes it directly, so ids that are not in it throw
		/// KeyNotFoundException.
		/// </summary>
		Dictionary<string, DummyActorModel> allHeroContainer = new Dictionary<string, DummyActorModel>();

		public int ActorCount
		{
			get
			{
				return allHeroContainer.Count;
			}
		}

		public int CollectedActorCount
		{
			get
			{
				return allHeroContainer.Count(n => n.Value.Collected);
			}
		}

		public bool isExistActor(string id)
		{
			return allHeroContainer.ContainsKey(id);
		}

		// Hero id 목록. NumberSort 된 목록이다.
		List<string> heroIdList = null;
		/// <summary>
		/// Returns the same cached list instance each time, so a caller that sorts it in place
		/// changes the order later readers see.
		/// </summary>
		public List<string> heroIds
		{
			get
			{
				// The list is built from the container on first read and reused after that.
				// RefreshStorage resets it when it rebuilds the container.
				if(heroIdList == null)
				{
					heroIdList = new List<string>();
					foreach(string id in allHeroContainer.Keys)
					{
						heroIdList.Add(id);
					}
					heroIdList.Sort(Sorters.SortByLength);
				}

				return heroIdList;
			}
		}

		Dictionary<string, DummyWeaponModel> allWeaponContainer = new Dictionary<string, DummyWeaponModel>();

		public int WeaponCount
		{
			get
			{
				return allWeaponContainer.Count;
			}
		}

		public int CollectedWeaponCount
		{
			get
			{
				return allWeaponContainer.Count(n => n.Value.Collected);
			}
		}

		// Weapon id 목록. NumberSort 된 목록이다.
		List<string> weaponIdList = null;
		/// <summary>
		/// Cached weapon ids, built lazily the same way as heroIds and reset to null when
		/// RefreshStorage rebuilds the weapon dictionary.
		/// </summary>
		public List<string> weaponIds
		{
			get
			{
				if(weaponIdList == null)
				{
					weaponIdList = new List<string>();
					foreach(string id in allWeaponContainer.Keys)
					{
						weaponIdList.Add(id);
					}
					weaponIdList.Sort(Sorters.SortByLength);
				}

				return weaponIdList;
			}
		}

		/** 콜렉션 정보 **/
		private ItemCollectData itemCollectData = null;

		/// <summary>
		/// The collection record is created only when it is missing, so calling Init again keeps
		/// the data already loaded into it.
		/// </summary>
		public override void Init()
		{
			base.Init();

			if(itemCollectData == null)
			{
				itemCollectData = new ItemCollectData();
			}
		}

		public void OnDestroy()
		{
		}

		void OnApiGuideBookChanged(Hashtable previous, Hashtable changed)
		{
		}

		/// <summary>
		/// Each dictionary is rebuilt only when its base table has its root key ("actor" or
		/// "weapon"). Without that key, the earlier entries and the cached id list stay as they
		/// were.
		/// </summary>
		public void RefreshStorage(bool isGuidebookChanged)
		{
			if(!isGuidebookChanged)
			{
				return;		// 변경되지 않았으면 리프레시 하지 않는다.
			}

			Hashtable htActorBaseInfo = ModelManager.Instance.LocalDataStorage.ActorBaseHashTable;
			Hashtable htWeaponBaseInfo = ModelManager.Instance.LocalDataStorage.WeaponBaseHashTable;

			if(htActorBaseInfo.ContainsKey("actor"))
			{
				allHeroContainer.Clear();
				// Dropping the cache makes the next heroIds read rebuild the list from the new
				// keys.
				heroIdList = null;
				Hashtable htActors = htActorBaseInfo["actor"] as Hashtable;
				foreach(string id in htActors.Keys)
				{
					Hashtable htTempModel = htActors[id] as Hashtable;

					// Only an exact "N" excludes an entry. A missing ForBook value comes through
					// as null and the entry is kept.
					if(string.Equals(htTempModel["ForBook"] as string, "N"))
					{
						continue;
					}

					DummyActorModel actorModel = new DummyActorModel();

					actorModel.Id = id;
					// The stored value has to be a boxed double for the cast to succeed.
					// Convert.ToInt32 rounds half to even, so 12.5 becomes 12 and 12.6 becomes 13,
					// and the result is stored back as a double.
					actorModel.Attack = Convert.ToInt32((double)htTempModel["Attack"]);
					actorModel.Speed = Convert.ToInt32((double)htTempModel["Speed"]);
					actorModel.BestWeapon = htTempModel["BestWeapon"] as string;
					actorModel.OptionList = htTempModel["Options"] as ArrayList;
					actorModel.Rank = htTempModel["Rank"] as string;
					actorModel.Collected = false;

					// Keys come from a Hashtable and the dictionary was just cleared, so Add
					// cannot meet a duplicate here.
					allHeroContainer.Add(id, actorModel);
				}
			}

			if(htWeaponBaseInfo.ContainsKey("weapon"))
			{
				allWeaponContainer.Clear();
				weaponIdList = null;
				Hashtable htWeapons = htWeaponBaseInfo["weapon"] as Hashtable;
				foreach(string id in htWeapons.Keys)
				{
					Hashtable htTempModel = htWeapons[id] as Hashtable;

					if(string.Equals(htTempModel["ForBook"] as string, "N"))
					{
						continue;
					}

					DummyWeaponModel weaponModel = new DummyWeaponModel();

					weaponModel.Id = id;
					weaponModel.Attack = Convert.ToInt32((double)htTempModel["Attack"]);
					// Narrowing to float and widening again changes the value: 0.1 is stored as
					// about 0.100000001490116.
					weaponModel.Cooltime = (float)(double)htTempModel["Cooltime"];
					weaponModel.OptionList = htTempModel["Options"] as ArrayList;
					weaponModel.Rank = htTempModel["Rank"] as string;
					// Like the hero records, each weapon record starts as not collected. The
					// collection status is kept separately in ItemCollectData.
					weaponModel.Collected = false;
					allWeaponContainer.Add(id, weaponModel);
				}
			}
		}

		/// <summary>
		/// Clears the guidebook parent through ClearItem, then builds a fresh slot for the hero.
		/// Returns null when the id is not in the catalogue.
		/// </summary>
		public SlotModel GetInstantSlotModel(string hero_id)
		{
			ClearItem(guidebookParent.transform);

			return GetSlotModel(hero_id);
		}

		SlotModel GetSlotModel(string hero_id)
		{
			if(allHeroContainer.ContainsKey(hero_id))
			{
				DummyActorModel actorModel = allHeroContainer[hero_id];

				// Builds the hierarchy parent, then TempSlotModel, then an object named after the
				// hero id. The ActorModel sits on the child and the SlotModel on the slot root.
				var tempSlotGObj = new GameObject("TempSlotModel");
				var tempActorGObj = new GameObject(hero_id);
				tempSlotGObj.transform.parent = guidebookParent.transform;
				tempActorGObj.transform.parent = tempSlotGObj.transform;

				tempActorGObj.AddComponent<ActorModel>();

				SlotModel slotModel = tempSlotGObj.AddComponent<SlotModel>();

				if(slotModel != null)
				{
					slotModel.ActorModel = tempActorGObj.GetComponent<ActorModel>();
					// The link to the ActorModel is made before Init, so the actor is initialised
					// with the record's hashtable through the slot's reference.
					slotModel.ActorModel.Init(actorModel.ToHashtable());
					return slotModel;
				}

				return null;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same clear-then-build sequence as GetInstantSlotModel, producing one TempWeaponModel
		/// object under the guidebook parent.
		/// </summary>
		public WeaponModel GetInstantWeaponModel(string weapon_id)
		{
			ClearItem(guidebookParent.transform);

			return GetWeaponModel(weapon_id);
		}

		WeaponModel GetWeaponModel(string weapon_id)
		{
			if(allWeaponContainer.ContainsKey(weapon_id))
			{
				DummyWeaponModel weaponModel = allWeaponContainer[weapon_id];

				var tempWeaponGObj = new GameObject("TempWeaponModel");
				tempWeaponGObj.transform.parent = guidebookParent.transform;

				WeaponModel tempWeaponModel = tempWeaponGObj.AddComponent<WeaponModel>();

				if(tempWeaponModel != null)
				{
					tempWeaponModel.Init(weaponModel.ToHashtable());
					return tempWeaponModel;
				}

				return null;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Heroes are checked before weapons, so an id present in both reports the hero flag.
		/// Unknown ids report false.
		/// </summary>
		public bool isCollected(string id)
		{
			if(allHeroContainer.ContainsKey(id))
			{
				DummyActorModel actorModel = allHeroContainer[id];
				return actorModel.Collected;
			}
			else if(allWeaponContainer.ContainsKey(id))
			{
				DummyWeaponModel weaponModel = allWeaponContainer[id];
				return weaponModel.Collected;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Reports which catalogue holds the id. typeof(ModelBase) is the result for an id found in
		/// neither.
		/// </summary>
		public Type WhereIt(string id)
		{
			if(allHeroContainer.ContainsKey(id))
			{
				return typeof(ActorModel);
			}
			else if(allWeaponContainer.ContainsKey(id))
			{
				return typeof(WeaponModel);
			}
			else
			{
				return typeof(ModelBase);
			}
		}

		public void ForceSort()
		{
			if(GuidebookSort != null)
			{
				GuidebookSort();
			}
		}

		public int SortByNumber(string g1, string g2)
		{
			return Sorters.SortByLength(g1, g2);
		}

		/// <summary>
		/// Equal ranks fall back to id order. Otherwise the RankCompare result is negated, so when
		/// RankCompare(a, b) returns 1 this returns -1 and a sorts before b.
		/// </summary>
		public int SortByActorRank(string g1, string g2)
		{
			if(Sorters.RankCompare(allHeroContainer[g1].Rank, allHeroContainer[g2].Rank) == 0)
			{
				return SortByNumber(g1, g2);
			}

			return Sorters.RankCompare(allHeroContainer[g1].Rank, allHeroContainer[g2].Rank) * -1;
		}

		public int SortByWeaponRank(string g1, string g2)
		{
			if(Sorters.RankCompare(allWeaponContainer[g1].Rank, allWeaponContainer[g2].Rank) == 0)
			{
				return SortByNumber(g1, g2);
			}

			return Sorters.RankCompare(allWeaponContainer[g1].Rank, allWeaponContainer[g2].Rank) * -1;
		}

		/// <summary>
		/// Higher attack sorts first. With g1 at 120 and g2 at 90, g2 &gt; g1 is false, so the
		/// result is -1 and g1 comes first. Equal attack falls back to id order.
		/// </summary>
		public int SortByActorAttack(string g1, string g2)
		{
			if(allHeroContainer[g2].Attack - allHeroContainer[g1].Attack == 0)
			{
				return SortByNumber(g1, g2);
			}

			return allHeroContainer[g2].Attack > allHeroContainer[g1].Attack ? 1 : - 1;
		}

		public int SortByWeaponAttack(string g1, string g2)
		{
			if(allWeaponContainer[g2].Attack - allWeaponContainer[g1].Attack == 0)
			{
				return SortByNumber(g1, g2);
			}

			return allWeaponContainer[g2].Attack > allWeaponContainer[g1].Attack ? 1 : -1;
		}

		/// <summary>
		/// Compares the localised names looked up as "Hero.&lt;id&gt;.Name" with culture-sensitive
		/// string.Compare. Unlike the other sorts, it has no id tiebreak.
		/// </summary>
		public int SortByActorName(string g1, string g2)
		{
			return string.Compare(TextManager.Instance["Hero." + allHeroContainer[g1].Id + ".Name"], TextManager.Instance["Hero." + allHeroContainer[g2].Id + ".Name"]);
		}

		public int SortByWeaponName(string g1, string g2)
		{
			return string.Compare(TextManager.Instance["Weapon." + allWeaponContainer[g1].Id + ".Name"], TextManager.Instance["Weapon." + allWeaponContainer[g2].Id + ".Name"]);
		}

		/// <summary>
		/// Ascending by the enum's integer value. With values 3 and 1, the difference 2 puts g1
		/// after g2. Equal values fall back to id order.
		/// </summary>
		public int SortByActorPrefer(string g1, string g2)
		{
			if((int)allHeroContainer[g1].Prefer - (int)allHeroContainer[g2].Prefer == 0)
			{
				return SortByNumber(g1, g2);
			}

			return (int)allHeroContainer[g1].Prefer - (int)allHeroContainer[g2].Prefer;
		}

		public int SortByWeaponType(string g1, string g2)
		{
			if((int)allWeaponContainer[g1].Type - (int)allWeaponContainer[g2].Type == 0)
			{
				return SortByNumber(g1, g2);
			}

			return (int)allWeaponContainer[g1].Type - (int)allWeaponContainer[g2].Type;
		}

		/// <summary>
		/// Higher speed sorts first, in the same way as SortByActorAttack.
		/// </summary>
		public int SortByActorSpeed(string g1, string g2)
		{
			if(allHeroContainer[g1].Speed - allHeroContainer[g2].Speed == 0)
			{
				return SortByNumber(g1, g2);
			}

			return allHeroContainer[g2].Speed > allHeroContainer[g1].Speed ? 1 : - 1;
		}

		/// <summary>
		/// Unlike hero speed, this is ascending: a cooltime of 0.8 sorts before 1.5, because 1.5
		/// &gt; 0.8 returns 1 for the longer one.
		/// </summary>
		public int SortByWeaponSpeed(string g1, string g2)
		{
			if(allWeaponContainer[g1].Cooltime - allWeaponContainer[g2].Cooltime == 0)
			{
				return SortByNumber(g1, g2);
			}

			return allWeaponContainer[g1].Cooltime > allWeaponContainer[g2].Cooltime ? 1 : -1;
		}


		// 콜렉션 bool 값 리턴
		public bool checkCollectItem( InventoryType _type, string _key )
		{
			// These wrappers rely on Init having created itemCollectData first.
			return itemCollectData.checkCollectItem(_type, _key);
		}

		// 인벤토리 소지 bool 값 리턴
		public bool checkInvenItem( InventoryType _type, string _key )
		{
			return itemCollectData.checkInvenItem( _type, _key );
		}

		public int getCollectItemCount( InventoryType _type, string _rank )
		{
			return itemCollectData.getCollectItemCount(_type, _rank);
		}

		// 콜렉션 데이타 최신화
		public void CollectDataRefresh()
		{
			// Nothing happens before Init creates the record. A call before a successful load only
			// tries DataLoad. A call after a successful load re-marks the inventory, saves, and
			// sends eight per-rank counts (S, A, B and C for characters and for weapons) to the
			// quest storage as strings.
			if( itemCollectData != null )
			{
				if( itemCollectData.dataCheck )
				{
					itemCollectData.upDateData();

					Dictionary<QuestObjectiveType, string> dictionary = new Dictionary<QuestObjectiveType, string>();

					dictionary.Add(QuestObjectiveType.character_s, getCollectItemCount(InventoryType.character, "S").ToString());
					dictionary.Add(QuestObjectiveType.character_a, getCollectItemCount(InventoryType.character, "A").ToString());
					dictionary.Add(QuestObjectiveType.character_b, getCollectItemCount(InventoryType.character, "B").ToString());
					dictionary.Add(QuestObjectiveType.character_c, getCollectItemCount(InventoryType.character, "C").ToString());

					dictionary.Add(QuestObjectiveType.weapon_s, getCollectItemCount(InventoryType.weapon, "S").ToString());
					dictionary.Add(QuestObjectiveType.weapon_a, getCollectItemCount(InventoryType.weapon, "A").ToString());
					dictionary.Add(QuestObjectiveType.weapon_b, getCollectItemCount(InventoryType.weapon, "B").ToString());
					dictionary.Add(QuestObjectiveType.weapon_c, getCollectItemCount(InventoryType.weapon, "C").ToString());

					ModelManager.Instance.QuestStorage.StoreQuestObject(dictionary);
				}
				else
				{
					itemCollectData.DataLoad();
				}
			}
		}

		/// <summary>
		/// Replaces the whole collection table without recomputing the counts. Those change only on
		/// the next upDateData.
		/// </summary>
		public void SetCollectData( Hashtable data)
		{
			itemCollectData.SetCollectData(data);
		}

		public int getActerCollectCount()
		{
			// These counts are the values computed by the last upDateData and are not recalculated
			// on read.
			return itemCollectData.acterCollectCount;
		}

		public int getWeaponCollectCount()
		{
			return itemCollectData.weaponCollectCount;
		}

		/// <summary>
		/// The collection table holds "Actor" and "Weapon" sections. Each maps an id to a table
		/// with "Collect" and "Inven" flags, stored as the strings "true" and "false".
		/// </summary>
		private class ItemCollectData
		{
			public Hashtable collectData;
			
			public bool dataCheck;

			public int acterCollectCount;
			
			public int weaponCollectCount;
			
			public ItemCollectData()
			{
				collectData = new Hashtable();
				dataCheck = false;
			}
			
			public void DataLoad()
			{
				// dataCheck becomes true only when both base tables are loaded. Until then
				// DataLoad returns without touching the file, and CollectDataRefresh keeps calling
				// it.
				if(!dataCheck)
				{
					if(ModelManager.Instance.LocalDataStorage.ActorBaseHashTable == null)
					{
						return;
					}
					if(ModelManager.Instance.LocalDataStorage.WeaponBaseHashTable == null)
					{
						return;
					}
					dataCheck = true;
				}
				
				string data;
				// Three outcomes. Data that was read is decoded and updated. A result of none
				// builds a fresh table. Any other result sets the table to null, after which the
				// count and check methods return 0 or false.
				OfflineManager.SaveResultCode result = OfflineManager.Instance.LoadOfflineData("CollectData.json", out data);
				if(data != null)
				{
					// If the decoded JSON is not a Hashtable, collectData becomes null, and
					// upDateData then leaves both counts at zero and skips saving.
					SetCollectData( MiniJSON.jsonDecode(data) as Hashtable );
					upDateData();
				}
				else if(result == OfflineManager.SaveResultCode.none)
				{
					init();
				}
				else
				{
					collectData = null;
				}
			}
			
			public void SetCollectData(Hashtable data)
			{
				collectData = data;
			}
			
			/// <summary>
			/// Every base entry, including those the book hides with ForBook "N", starts with both
			/// flags set to "false". upDateData then marks the inventory items and saves.
			/// </summary>
			private void init()
			{
				Hashtable acterCollect = new Hashtable();
				Hashtable weaponCollect = new Hashtable();
				
				Hashtable actorBase = ModelManager.Instance.LocalDataStorage.ActorBaseHashTable;
				Hashtable weaponBase = ModelManager.Instance.LocalDataStorage.WeaponBaseHashTable;
				
				if(actorBase.ContainsKey("actor"))
				{
					Hashtable actors = actorBase["actor"] as Hashtable;
					foreach(string id in actors.Keys)
					{
						Hashtable model = new Hashtable();
						model.Add("Collect","false");
						model.Add("Inven","false");
						acterCollect.Add(id, model);
					}
				}
				if(weaponBase.ContainsKey("weapon"))
				{
					Hashtable weapons = weaponBase["weapon"] as Hashtable;
					foreach(string id in weapons.Keys)
					{
						Hashtable model = new Hashtable();
						model.Add("Collect","false");
						model.Add("Inven","false");
						weaponCollect.Add(id, model);
					}
				}
				
				collectData.Clear();
				collectData.Add("Actor", acterCollect);
				collectData.Add("Weapon", weaponCollect);

				upDateData();
			}
			
			/// <summary>
			/// The counts are reset first, so an early return for a missing table or section leaves
			/// them at zero.
			/// </summary>
			public void upDateData()
			{
				acterCollectCount = 0;
				weaponCollectCount = 0;
				if( collectData == null )
				{
					return;
				}
				Hashtable collectActorData;
				if( collectData.ContainsKey("Actor") )
				{
					collectActorData = collectData["Actor"] as Hashtable;
				}
				else
				{
					return;
				}
				Hashtable collectWeaponData;
				if( collectData.ContainsKey("Weapon") )
				{
					collectWeaponData = collectData["Weapon"] as Hashtable;
				}
				else
				{
					return;
				}
				foreach( string key in collectActorData.Keys )
				{
					Hashtable data = collectActorData[key] as Hashtable;
					// "Inven" is reset on every entry and then set again from the current
					// inventory, so it reflects present ownership. "Collect" is never reset, so
					// once it is true it stays true.
					data["Inven"] = "false";
					string collected = data["Collect"] as string;
					
					// The counts come from the stored flags before the inventory pass. An owned
					// actor stored as "false" is written as "true" and saved in this call, but it
					// is first counted on the next call.
					if( string.Equals(collected, "true") )
					{
						acterCollectCount ++;
					}
				}
				foreach( string key in collectWeaponData.Keys )
				{
					Hashtable data = collectWeaponData[key] as Hashtable;
					data["Inven"] = "false";
					string collected = data["Collect"] as string;
					
					if( string.Equals(collected, "true") )
					{
						weaponCollectCount ++;
					}
				}
				
				List<ActorModel> actors = ModelManager.Instance.InventoryStorage.Actors;
				List<WeaponModel> weapons = ModelManager.Instance.InventoryStorage.Weapons;

				// Inventory ids that have no entry in the collection table are ignored.
				foreach(ActorModel tempActorModel in actors)
				{
					if(collectActorData.ContainsKey(tempActorModel.Id))
					{
						Hashtable acterDatas = collectActorData[tempActorModel.Id] as Hashtable;
						acterDatas["Collect"] = "true";
						acterDatas["Inven"] = "true";
					}
				}

				foreach(WeaponModel tempWeaponModel in weapons)
				{
					if(collectWeaponData.ContainsKey(tempWeaponModel.Id))
					{
						Hashtable weaponDatas = collectWeaponData[tempWeaponModel.Id] as Hashtable;
						weaponDatas["Collect"] = "true";
						weaponDatas["Inven"] = "true";
					}
				}

				// The table is written back to CollectData.json after every update.
				saveData();
			}

			public void saveData()
			{
				if( collectData != null )
				{
					OfflineManager.Instance.SaveOfflieData("CollectData.json", collectData);
				}
			}
			
			/// <summary>
			/// Counts collected entries whose base-data rank equals the upper-cased argument, so
			/// "s" matches "S". Any type other than character counts weapons instead. Entries with
			/// no rank are skipped.
			/// </summary>
			public int getCollectItemCount( InventoryType _type, string _rank )
			{
				if(collectData == null)
				{
					return 0;
				}
				// Both sections are read by index, so the table is expected to contain "Actor" and
				// "Weapon".
				Hashtable collectActorData = collectData["Actor"] as Hashtable;
				Hashtable collectWeaponData = collectData["Weapon"] as Hashtable;
				
				int count = 0;
				if( _type == InventoryType.character )
				{
					foreach( string key in collectActorData.Keys )
					{
						Hashtable data = collectActorData[key] as Hashtable;
						string collect = data["Collect"] as string;
						string actorRank = string.Empty;
						if( string.Equals(collect, "true") )
						{
							actorRank = ModelManager.Instance.LocalDataStorage.GetActerRank(key);
							if(actorRank != null)
							{
								if(string.Equals(_rank.ToUpper(), actorRank))
								{
									count ++;
								}
							}
						}
					}
				}
				else
				{
					foreach( string key in collectWeaponData.Keys )
					{
						Hashtable data = collectWeaponData[key] as Hashtable;
						string collect = data["Collect"] as string;
						string weaponRank = string.Empty;
						if( string.Equals(collect, "true") )
						{
							weaponRank = ModelManager.Instance.LocalDataStorage.GetWeaponRank(key);
							if(weaponRank != null)
							{
								if(string.Equals(_rank.ToUpper(), weaponRank))
								{
									count ++;
								}
							}
						}
					}
				}
				return count;
			}
			
			
			public bool checkCollectItem( InventoryType _type, string _key )
			{
				if(collectData == null)
				{
					return false;
				}
				Hashtable collectActorData = collectData["Actor"] as Hashtable;
				Hashtable collectWeaponData = collectData["Weapon"] as Hashtable;
				
				if( _type == InventoryType.character )
				{
					if( collectActorData.ContainsKey(_key) )
					{
						Hashtable data = collectActorData[_key] as Hashtable;
						if( data.ContainsKey("Collect") )
						{
							string collectCheck = data["Collect"] as string;
							
							// Only the exact string "false" reads as not collected. Any other
							// value, including a non-string that casts to null, counts as
							// collected. A missing id or a missing "Collect" key gives false.
							if( string.Equals(collectCheck, "false") )
							{
								return false;
							}
							else
							{
								return true;
							}
						}
					}
				}
				else
				{
					if( collectWeaponData.ContainsKey(_key) )
					{
						Hashtable data = collectWeaponData[_key] as Hashtable;
						if( data.ContainsKey("Collect") )
						{
							string collectCheck = data["Collect"] as string;
							
							if( string.Equals(collectCheck, "false") )
							{
								return false;
							}
							else
							{
								return true;
							}
						}
					}
				}
				return false;
			}
			
			
			public bool checkInvenItem( InventoryType _type, string _key )
			{
				if(collectData == null)
				{
					return false;
				}
				Hashtable collectActorData = collectData["Actor"] as Hashtable;
				Hashtable collectWeaponData = collectData["Weapon"] as Hashtable;
				
				if( _type == InventoryType.character )
				{
					if( collectActorData.ContainsKey(_key) )
					{
						Hashtable data = collectActorData[_key] as Hashtable;
						// Stricter than checkCollectItem: only the exact string "true" counts as
						// being in the inventory.
						bool collectCheck = string.Equals(data["Inven"] as string, "true");
						return collectCheck;
					}
				}
				else
				{
					if( collectWeaponData.ContainsKey(_key) )
					{
						Hashtable data = collectWeaponData[_key] as Hashtable;
						bool collectCheck = string.Equals(data["Inven"] as string, "true");
						
						return collectCheck;
					}
				}
				return false;
			}
			
		}
	}
}
