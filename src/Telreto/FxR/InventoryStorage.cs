/*
 * Keeps the player's actor, weapon and slot lists in step with the API cache, and tracks which
 * items the player has picked for reinforcing or composing. Init registers one handler per group
 * of cache keys. Each handler rebuilds its list from the cached ArrayList, adding a new GameObject
 * with a model component per entry under a parent set in the inspector, and then raises that
 * group's event. Before a rebuild, the weapon and actor handlers save the old stats by inventory
 * key so each new model can be given its earlier values. Slots look up their weapon and actor by
 * key in lists that are already built, so inventory data must load before slot data. SelectState
 * holds the chosen keys, and the success rate and composed rank are read from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Telreto.FxR.Common;
using Telreto.FxR.Api;
using static Telreto.FxR.Sorters;
namespace Telreto.FxR{
	public class InventoryStorage : StorageBase{
		/// <summary>
		/// Each parent receives the model GameObjects that its handler creates: actors, weapons and
		/// slots respectively.
		/// </summary>
		[SerializeField]
		GameObject actorParent;
		[SerializeField]
		GameObject weaponParent;
		[SerializeField]
		GameObject slotParent;

		public string InventorySelectWeaponKey;
		[NonSerialized]
		public bool isOnChange = false;
		[NonSerialized]
		public int savedSortId;

		public float OptionChangePrice;

		/// <summary>
		/// The properties hand out these live lists rather than copies, so holders see every
		/// rebuild. A handler clears and refills the same list object.
		/// </summary>
		readonly List<SlotModel> slotList = new List<SlotModel>();
		public List<SlotModel> SlotList{
			get{ return slotList; }
		}

		List<WeaponModel> weapons = new List<WeaponModel>();
		public List<WeaponModel> Weapons{
			get{ return weapons; }
		}

		List<ActorModel> actors = new List<ActorModel>();
		public List<ActorModel> Actors{
			get{ return actors; }
		}

		/// <summary>
		/// Snapshots of the stats from before the last rebuild, keyed by InventoryKey, used only
		/// while the matching handler runs.
		/// </summary>
		Dictionary<string, TemporalActorInfo> tempActors = new Dictionary<string, TemporalActorInfo>();
		Dictionary<string, TemporalWeaponInfo> tempWeapons = new Dictionary<string, TemporalWeaponInfo>();

		/// <summary>
		/// Both limits stay at 50 until the cache supplies WeaponInvenCount or CharacterInvenCount.
		/// </summary>
		int maxActor = 50;
		public int MaxActor{
			get{ return this.maxActor; }
		}

		int maxWeapon = 50;
		public int MaxWeapon{
			get{ return maxWeapon; }
		}

		public event Action InventoryChangedForWeapon;
		public event Action InventoryChangedForActor;
		public event Action InventoryChangedForMaxSize;
		public event Action InventoryChangedForSlot;
		public event Action SelectStateChanged;

		public InventoryStorage.SelectState selectState = new SelectState();

		/// <summary>
		/// The target ids are inventory keys. The reinforce and compose methods look them up as
		/// actor or weapon keys according to Type. selectTargetNum and selectTargetState are only
		/// stored here and are not read by this class.
		/// </summary>
		public class SelectState{
			public int selectTargetState;
			public InventoryStorage.EquipType Type = EquipType.Actor;
			public string selectTarget1_Id = null;
			public string selectTarget2_Id = null;
			public string drawTarget_Id = null;
			public int selectTargetNum = 1;
		}
		public enum EquipType{
			Actor,
			Weapon
		}
		/// <summary>
		/// The max-size handler runs when either count key changes, and it re-reads both keys each
		/// time.
		/// </summary>
		public override void Init(){
			base.Init ();

			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			cache.Register (this.OnApiDataChangedForWeapon, new []{ "WeaponInventory" });
			cache.Register (this.OnApiDataChangedForActor, new []{ "CharacterInventory" });
			cache.Register (this.OnApiDataChangedForSlot, new []{ "SlotList" });
			cache.Register (this.OnApiDataChangedForInvenMaxSize, new []{ "WeaponInvenCount" , "CharacterInvenCount" });
		}

		/// <summary>
		/// The handlers are unregistered by the same method references that Init passed, and this
		/// is skipped when the manager or its cache is null.
		/// </summary>
		public void OnDestroy(){
			ApiManager apiManager = ApiManager.Instance;
			if (apiManager != null && apiManager.Cache != null) {
				apiManager.Cache.Unregister (this.OnApiDataChangedForWeapon);
				apiManager.Cache.Unregister (this.OnApiDataChangedForActor);
				apiManager.Cache.Unregister (this.OnApiDataChangedForSlot);
				apiManager.Cache.Unregister (this.OnApiDataChangedForInvenMaxSize);
			}
		}

		/// <summary>
		/// Any EquipType value other than Actor or Weapon reaches the final return and yields
		/// false.
		/// </summary>
		public bool HasItem(InventoryStorage.EquipType equipType, string inventoryKey)
		{
			switch (equipType) {
			case InventoryStorage.EquipType.Actor:
				return this.HasActor (inventoryKey);
			case InventoryStorage.EquipType.Weapon:
				return this.HasWeapon (inventoryKey);
			}
			return false;
		}
		
		bool HasActor(string inventoryKey)
		{
			return this.GetActorByKey (inventoryKey) != null;
		}

		bool HasWeapon(string inventoryKey)
		{
			return this.GetWeaponByKey (inventoryKey) != null;
		}

		/// <summary>
		/// Matches on the model's Id, not on its InventoryKey, so it can differ from HasItem for
		/// the same string.
		/// </summary>
		public bool ExistActor(string id){
			return this.actors.Exists ( n => n.Id == id);
		}

		public bool ExistWeapon(string id){
			return this.weapons.Exists ( n => n.Id == id);
		}

		/// <summary>
		/// Raises the four inventory events without reloading anything. Subscribers redraw from the
		/// current lists. SelectStateChanged is not raised.
		/// </summary>
		public void ForceInvoke()
		{
			if (InventoryChangedForWeapon != null)
				InventoryChangedForWeapon ();
			
			if (InventoryChangedForActor != null)
				InventoryChangedForActor ();
			
			if (InventoryChangedForMaxSize != null)
				InventoryChangedForMaxSize ();
			
			if (InventoryChangedForSlot != null)
				InventoryChangedForSlot ();
		}


		/// <summary>
		/// A linear scan over every slot that returns true at the first slot whose weapon or actor
		/// of the requested kind has this key.
		/// </summary>
		public bool IsEquipped(InventoryStorage.EquipType equipType, string inventoryKey) 
		{
			foreach (SlotModel slotModel in this.slotList) 
			{
				if (equipType == InventoryStorage.EquipType.Weapon && slotModel.WeaponModel != null && slotModel.WeaponModel.InventoryKey == inventoryKey) 
				{
					return true;
				}

				if (equipType == InventoryStorage.EquipType.Actor && slotModel.ActorModel != null && slotModel.ActorModel.InventoryKey == inventoryKey) 
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The snapshot must be taken before the list is cleared, because the old models are the
		/// only source of the earlier stats.
		/// </summary>
		void OnApiDataChangedForWeapon(Hashtable prev, Hashtable changed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if (cache.ContainsKey ("WeaponInventory") == true) {
				this.tempWeapons.Clear ();
				
				foreach (WeaponModel weaponModel in this.weapons) {
					// Dictionary.Add throws on a repeated key, so inventory keys must be unique in
					// the current list.
					this.tempWeapons.Add (weaponModel.InventoryKey, new TemporalWeaponInfo(weaponModel.Level, weaponModel.Cooltime, weaponModel.Attack, weaponModel.ReinforceVal, weaponModel.OptionList));
				}
				
				this.ClearItem (this.weaponParent.transform);
				this.weapons.Clear ();
				
				ArrayList list = cache ["WeaponInventory"] as ArrayList;
				if (list != null) {
					// Entries whose Value is not a Hashtable are skipped entirely, and no
					// GameObject is created for them.
					foreach (Hashtable entry in list) {
						Hashtable itemData = entry ["Value"] as Hashtable;
						string inventoryKey = entry ["Key"].ToString ();

						if (itemData != null) {
							GameObject modelObject = new GameObject (inventoryKey);
							modelObject.transform.parent = this.weaponParent.transform;
							WeaponModel model = modelObject.AddComponent<WeaponModel> ();

							if (model != null) {
								model.Init (itemData);
								model.InventoryKey = inventoryKey;
							}

							// Only keys that existed before this rebuild get earlier values. A
							// newly acquired weapon has no entry and is left as Init made it.
							if (this.tempWeapons.ContainsKey (inventoryKey) == true) {
								this.tempWeapons [inventoryKey].SetPrevious (model);
							}
							this.weapons.Add (model);
						}
					}
					
					// The list is kept in key order, so indexes from GetModelCount refer to this
					// sorted order.
					if (this.weapons.Count != 0) {
						this.weapons.Sort (new Comparison<WeaponModel> (InventorySorters.SortByKey));
					}
				}
			}
			
			// The event and the guidebook refresh run even when the cache has no WeaponInventory
			// key and the list was left untouched.
			if (this.InventoryChangedForWeapon != null) {
				this.InventoryChangedForWeapon ();
			}
			ModelManager.Instance.GuidebookStorage.CollectDataRefresh ();
		}

		/// <summary>
		/// Follows the same snapshot, rebuild, sort and notify steps as the weapon handler, but for
		/// CharacterInventory and ActorModel, saving Speed where the weapon saves Cooltime.
		/// </summary>
		void OnApiDataChangedForActor(Hashtable prev, Hashtable changed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if (cache.ContainsKey ("CharacterInventory") == true) 
			{
				this.tempActors.Clear ();
				
				foreach (ActorModel actorModel in this.actors)
				{
					this.tempActors.Add (actorModel.InventoryKey, new TemporalActorInfo(actorModel.Level, actorModel.Speed, actorModel.Attack, actorModel.ReinforceVal, actorModel.OptionList));
				}
				
				this.ClearItem (this.actorParent.transform);
				this.actors.Clear ();
				
				ArrayList list = cache ["CharacterInventory"] as ArrayList;
				if (list != null) {
					foreach (Hashtable entry in list) 
					{
						Hashtable itemData = entry ["Value"] as Hashtable;
						string inventoryKey = entry ["Key"].ToString ();

						if (itemData != null) 
						{
							GameObject modelObject = new GameObject (inventoryKey);
							modelObject.transform.parent = this.actorParent.transform;
							ActorModel model = modelObject.AddComponent<ActorModel> ();

							if (model != null) {
								model.Init (itemData);
								model.InventoryKey = inventoryKey;
							}
							if (this.tempActors.ContainsKey (inventoryKey) == true) {
								this.tempActors [inventoryKey].SetPrevious (model);
							}
							this.actors.Add (model);
						}
					}
					
					if (this.actors.Count != 0) 
					{
						this.actors.Sort (new Comparison<ActorModel> (InventorySorters.SortByKey));
					}
				}
			}
			
			if (this.InventoryChangedForActor != null) {
				this.InventoryChangedForActor ();
			}
			ModelManager.Instance.GuidebookStorage.CollectDataRefresh ();
		}

		/// <summary>
		/// Slot models hold references into the weapon and actor lists. Those references are
		/// resolved only here, so a later inventory rebuild leaves the slots pointing at the
		/// earlier model objects until SlotList changes again.
		/// </summary>
		void OnApiDataChangedForSlot(Hashtable prev, Hashtable changed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if (cache.ContainsKey ("SlotList") == true) {
				this.ClearItem (this.slotParent.transform);
				this.slotList.Clear ();
				
				ArrayList list = cache ["SlotList"] as ArrayList;
				if (list != null) {
					// The index grows for every entry, including ones that are not Hashtables.
					// With entries [table, string, table], the slot objects are named "0" and "2",
					// while slotList holds them at positions 0 and 1.
					int slotIndex = 0;
					foreach (object obj in list) {
						Hashtable hashtable = obj as Hashtable;
						
						if (hashtable != null) {
							GameObject gameObject = new GameObject (slotIndex.ToString ());
							gameObject.transform.parent = this.slotParent.transform;
							SlotModel slotModel = gameObject.AddComponent<SlotModel> ();
							
							if (hashtable.ContainsKey ("WeaponIdx") == true) {
								string inventoryKey = hashtable ["WeaponIdx"].ToString ();
								// A key with no loaded weapon or actor leaves that side of the
								// slot null, rather than failing.
								if (this.HasWeapon (inventoryKey) == true) {
									slotModel.WeaponModel = this.GetWeaponByKey (inventoryKey);
								}
							}
							
							if (hashtable.ContainsKey ("CharactorIdx") == true) {
								string actorKey = hashtable ["CharactorIdx"].ToString ();
								if (this.HasActor (actorKey) == true) {
									slotModel.ActorModel = this.GetActorByKey (actorKey);
								}
							}
							
							this.slotList.Add (slotModel);
						}
						
						slotIndex++;
					}
				}
			}
			
			if (this.InventoryChangedForSlot != null) {
				this.InventoryChangedForSlot ();
			}
		}

		/// <summary>
		/// int.Parse throws if a cached count is not an integer string. A missing key keeps the
		/// previous limit.
		/// </summary>
		void OnApiDataChangedForInvenMaxSize(Hashtable prev, Hashtable changed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if (cache.ContainsKey ("WeaponInvenCount") == true) 
			{
				this.maxWeapon = int.Parse (cache ["WeaponInvenCount"].ToString ());
			}
			
			if (cache.ContainsKey ("CharacterInvenCount") == true) {
				this.maxActor = int.Parse (cache ["CharacterInvenCount"].ToString ());
			}
			
			if (this.InventoryChangedForMaxSize != null) {
				this.InventoryChangedForMaxSize ();
			}
		}

		/// <summary>
		/// Counts only the slots that have an actor, not all slots. Three slots with actors in two
		/// of them give 2.
		/// </summary>
		public int GetSlotCount()
		{
			int num = 0;
			foreach (SlotModel slotModel in this.SlotList) 
			{
				if (slotModel.ActorModel != null) 
				{
					num++;
				}
			}
			return num;
		}

		public SlotModel GetSlotWithIndex(int index)
		{
			return this.GetSlotWithIndex (index, this.SlotList);
		}

		/// <summary>
		/// A null list or an index at or past the end returns null. With 4 slots, index 4 gives
		/// null.
		/// </summary>
		public SlotModel GetSlotWithIndex(int index, List<SlotModel> m)
		{
			if (m != null) {
				if (index < m.Count) {
					return m [index];
				}
				return null;
			}
			return null;
		}

		public ActorModel GetActorByKey(int id)
		{
			return this.GetActorByKey (id.ToString ());
		}

		/// <summary>
		/// A linear search on InventoryKey that returns the first match, or null when no actor has
		/// that key.
		/// </summary>
		public ActorModel GetActorByKey(string id)
		{
			for (int i = 0; i < this.actors.Count; i++) 
			{
				if (this.actors [i].InventoryKey == id) 
				{
					return this.actors [i];
				}
			}
			return null;
		}

		public WeaponModel GetWeaponByKey(int id)
		{
			return this.GetWeaponByKey (id.ToString ());
		}

		/// <summary>
		/// The same linear search as the actor version, over the weapon list.
		/// </summary>
		public WeaponModel GetWeaponByKey(string id)
		{
			for (int i = 0; i < this.weapons.Count; i++) 
			{
				if (this.weapons [i].InventoryKey == id) 
				{
					return this.weapons [i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// 기본 인덱스 찾기(정렬하지 않은상태의 인덱스)
		/// </summary>
		/// <returns>못찾으면 -1반환</returns>
		public int GetModelCount(ActorModel m)
		{
			ActorModel actorModel = m;
			// Compares InventoryKey rather than the object itself, so a model kept from before a
			// rebuild still finds the position of its replacement.
			for (int i = 0; i < this.actors.Count; i++) 
			{
				if (actorModel.InventoryKey == this.actors [i].InventoryKey) 
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// 기본 인덱스 찾기(정렬하지 않은상태의 인덱스)
		/// </summary>
		/// <returns>못찾으면 -1반환</returns>
		public int GetModelCount(WeaponModel m)
		{
			WeaponModel weaponModel = m;
			for (int i = 0; i < this.weapons.Count; i++) 
			{
				if (weaponModel.InventoryKey == this.weapons [i].InventoryKey) 
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Clears both target ids and the draw target, and resets the type to Actor and the number
		/// to 1. selectTargetState is kept. It notifies listeners, whereas most of the single-field
		/// setters below do not.
		/// </summary>
		public void init_selectStateType()
		{
			this.selectState.selectTargetNum = 1;
			this.selectState.Type = InventoryStorage.EquipType.Actor;
			this.selectState.selectTarget1_Id = null;
			this.selectState.selectTarget2_Id = null;
			this.selectState.drawTarget_Id = null;

			if (this.SelectStateChanged != null) {
				this.SelectStateChanged ();
			}
		}

		public void Set_selectTargetState(int state)
		{
			this.selectState.selectTargetState = state;
		}

		public void Set_selectTargetNum(int num)
		{
			this.selectState.selectTargetNum = num;
		}

		public void Set_selectStateType(InventoryStorage.EquipType type)
		{
			this.selectState.Type = type;
		}

		/// <summary>
		/// A targetNum other than 1 or 2 changes nothing, but SelectStateChanged is still raised.
		/// </summary>
		public void Set_selectStateTargetId(int targetNum, string id)
		{
			if (targetNum == 1) {
				this.selectState.selectTarget1_Id = id;
			} else if (targetNum == 2) {
				this.selectState.selectTarget2_Id = id;
			} 

			if (this.SelectStateChanged != null) {
				this.SelectStateChanged ();
			}
		}

		public void Set_drawTarget_Id(string id)
		{
			this.selectState.drawTarget_Id = id;
		}
		//강화성공률 구하기

		public int GetReinforceRate()
		{

			int returnValue = 0;

			// Returns 0 unless both targets are chosen. Otherwise the rate comes from the table
			// below, with the first target's rank as the row and the second's as the column. For
			// example, ranks A and B give 50, and B and C give 50.
			if(this.selectState.selectTarget1_Id != null && this.selectState.selectTarget2_Id != null)
			{
				string targetGrade1 = null;
				string targetGrade2 = null;
				// Every type other than Actor is treated as Weapon.
				if(this.selectState.Type == EquipType.Actor)
				{
					targetGrade1 = this.GetActorByKey(this.selectState.selectTarget1_Id).Rank;
					targetGrade2 = this.GetActorByKey(this.selectState.selectTarget2_Id).Rank;

				}
				else
				{
					targetGrade1 = this.GetWeaponByKey(this.selectState.selectTarget1_Id).Rank;
					targetGrade2 = this.GetWeaponByKey(this.selectState.selectTarget2_Id).Rank;

				}
				//강화 성공률
				if (targetGrade1.Equals("S"))
				{
					if (targetGrade2.Equals("S"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("A"))
					{
						returnValue = 50;
					}
					else if (targetGrade2.Equals("B"))
					{
						returnValue = 25;
					}
					else if (targetGrade2.Equals("C"))
					{
						returnValue = 5;
					}

				}
				else if (targetGrade1.Equals("A"))
				{
					if (targetGrade2.Equals("S"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("A"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("B"))
					{
						returnValue = 50;
					}
					else if (targetGrade2.Equals("C"))
					{
						returnValue = 25;
					}
				}
				else if (targetGrade1.Equals("B"))
				{
					if (targetGrade2.Equals("S"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("A"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("B"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("C"))
					{
						returnValue = 50;
					}
				}
				else if (targetGrade1.Equals("C"))
				{
					if (targetGrade2.Equals("S"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("A"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("B"))
					{
						returnValue = 100;
					}
					else if (targetGrade2.Equals("C"))
					{
						returnValue = 100;
					}

				}
			}
			
			return returnValue;
		}

		//합성될 등급 얻기
		public string GetComposeRank()
		{
			// Ranks A, B and C compose up to S, A and B. With no first target, or with any other
			// rank, the default "C" is returned.
			string returnValue = "C";

			if(this.selectState.selectTarget1_Id != null)
			{	
				string targetGrade1 = null;
				if(this.selectState.Type == EquipType.Actor)
				{
					targetGrade1 = this.GetActorByKey(this.selectState.selectTarget1_Id).Rank;				
				}
				else
				{
					targetGrade1= this.GetWeaponByKey(this.selectState.selectTarget1_Id).Rank;
				}
				if (targetGrade1.Equals("A"))
				{
					returnValue = "S";	
				}
				else if (targetGrade1.Equals("B"))
				{
					returnValue = "A";	
				}
				else if (targetGrade1.Equals("C"))
				{
					returnValue = "B";	
				}
			}

			return returnValue;

		}
	}
	//inventorystrage
}
