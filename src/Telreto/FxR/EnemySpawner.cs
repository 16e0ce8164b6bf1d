/*
 * Spawns enemy actors at a requested height, gives each one a slot model picked at random for its
 * type, sets up its drop items and, in hell mode, scales its HP by stage play time. Life values
 * per actor id are read once from Leveling.json on first use, and SetLifeOfObjects writes them
 * into every slot model according to the current stage. Spawned actors and their types are kept in
 * two parallel lists, so RefreshModelForEnemies can apply a new random model to each one.
 */
using Telreto.FxR;
using Telreto.FxR.GUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	/// <summary>
	/// 적들을 생성하는 클래스입니다
	/// </summary>
	public class EnemySpawner : MonoBehaviour
	{
		[SerializeField]
		private EnemySlot enemySlot;

		/// <summary>
		/// Set by Init so that Leveling.json is parsed only once; SetLifeOfObjects and SpawnObject
		/// both call Init first.
		/// </summary>
		private bool isInited = false;
		void Start()
		{
		}

		private void Init()
		{
			if (isInited) return;
			isInited = true;

			LoadLifeData();
		}

		/// <summary>
		/// Growth factor for each stage past the end of a life list; see the formula in
		/// SetLifeOfObjects.
		/// </summary>
		[SerializeField]
		private float increasedPowerWhenUp = 1.75f;
		/// <summary>
		/// Maps an actor id to its life for each stage, filled by LoadLifeData without the "Target"
		/// entry.
		/// </summary>
		[SerializeField]
		private Dictionary<string, List<int>> actorLifeList = new Dictionary<string, List<int>>();

		public void SetLifeOfObjects()
		{
			Init();

			// For every slot model of every enemy type, the life list whose key equals the model
			// id sets that model's life.
			foreach (KeyValuePair<string, List<SlotModel>> data in enemySlot.EnemyInfoDictionary)
			{
				foreach (SlotModel model in data.Value)
				{
					foreach (KeyValuePair<string, List<int>> hpData in actorLifeList)
					{
						if (hpData.Key.Equals(model.Id))
						{
							List<int> lifeList = hpData.Value;

							if (lifeList.Count == 0)
							{

								Debug.Log("EnemySpawner => Error: " + model + " is missing");
							}

							if (lifeList.Count == 1)
							{
								model.ActorModel.Life = lifeList[0];
							}
							else if (ScoreController.Instance.ScoreModel.Stage < lifeList.Count)
							{
								model.ActorModel.Life = lifeList[ScoreController.Instance.ScoreModel.Stage];
							}
							else
							{
								// Past the end, the last value grows by the factor for each extra
								// stage: with [100, 150, 200] and stage 4, 200 * 1.75^(4 + 1 - 3)
								// = 612.5, floored to 612.
								model.ActorModel.Life = Mathf.Floor(lifeList[lifeList.Count - 1] * Mathf.Pow(increasedPowerWhenUp, ScoreController.Instance.ScoreModel.Stage + 1 - lifeList.Count));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Decodes Leveling.json into a hashtable of arrays, passing the override-tile-data setting
		/// to the resource loader.
		/// </summary>
		private void LoadLifeData()
		{
			string jsonString = ResourceManager.Instance.LoadDataTextResource("Leveling.json", ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
			Hashtable hash = MiniJSON.jsonDecode(jsonString) as Hashtable;

			foreach (DictionaryEntry data in hash)
			{
				string key = data.Key as string;
				ArrayList values = data.Value as ArrayList;
				List<int> valueList = new List<int>();

				foreach (object num in values)
				{
					// The boxed value is unboxed as double before the int cast, and the cast
					// truncates the fraction.
					valueList.Add((int)(double)num);
				}

				if (!key.Equals("Target"))
				{
					actorLifeList.Add(key, valueList);
				}
			}
		}

		private readonly List<ObjectActor> listOfEnemies = new List<ObjectActor>();
		private readonly List<string> listOfTypesForEnemies = new List<string>();

		/// <summary>
		/// The drop name that marks a drop as randomly chosen.
		/// </summary>
		private string nameOfRandom = "Item_Random";
		/// <summary>
		/// 적을 생성하는 함수.
		/// </summary>
		/// <param name="type">적 타입입니다</param>
		/// <param name="drop">적의 드랍아이템(해골) 타입입니다</param>
		/// <param name="yPosition">Y좌표 입니다</param>
		/// <param name="buoyancyYPosition">중력과 반대로 상승하는 부력의 Y좌표입니다</param>
		public void SpawnObject(string type, string drop, float yPosition, float buoyancyYPosition = 0f)
		{
			Init();

			ObjectActor tmpObjectActor;
			// If the controller returns no actor, the spawn ends and nothing is recorded.
			tmpObjectActor = ObjectController.Instance.AddObjectActor(type);

			if (tmpObjectActor == null)
			{
				return;
			}

			// The type is stored at the same index as the actor so that RefreshModelForEnemies can
			// pair them.
			listOfEnemies.Add(tmpObjectActor);
			listOfTypesForEnemies.Add(type);

			float yOffset = 0f;
			if (tmpObjectActor.collider != null)
			{
				// Distance from the pivot down to the lowest point of the collider, so the bottom
				// of the collider, not the pivot, lands on yPosition.
				yOffset += tmpObjectActor.transform.position.y - tmpObjectActor.collider.bounds.min.y;
			}

			float realYPosition = yPosition + yOffset + buoyancyYPosition;
			// At exactly the bottom height, buoyancy is added twice more, three times in total:
			// with a buoyancy of 0.5 the actor is raised by 1.5.
			if (yPosition == TileController.Instance.BottomHeight)
			{
				realYPosition += 2 * buoyancyYPosition; //수중 몬스터는 바닥에 많이 얼지 않기때문에 부력을 2배 주어서 최대한 띄운다.
			}
			
			tmpObjectActor.transform.position = new Vector3(tmpObjectActor.transform.position.x, realYPosition, tmpObjectActor.transform.position.z);
			ApplyModel(type, tmpObjectActor);

			// Every drop component in the children gets the same setting: an empty drop disables
			// dropping, and nameOfRandom switches to a random drop.
			ActionAddItemActor[] itemActionArray = tmpObjectActor.GetComponentsInChildren<ActionAddItemActor>();
			foreach (ActionAddItemActor itemActor in itemActionArray)
			{
				bool isEnable = true;
				if (drop.Length == 0)
				{
					isEnable = false;
				}
				bool isRandom = false;
				if (drop.Equals(nameOfRandom))
				{
					isRandom = true;
				}
				itemActor.SetDropItemInfo(isEnable, isRandom, drop);
			}

			// Only interactive actors are told about buoyancy; other actors stay where they were
			// placed.
			if (buoyancyYPosition != 0)
			{
				ObjectActorInteractive tmpObjectActorInteractive = tmpObjectActor as ObjectActorInteractive;

				if (tmpObjectActorInteractive != null)
				{
					tmpObjectActorInteractive.OnNeedForBuoyancy();
				}
			}
			if (ModelManager.Instance.SettingStorage.hellModeActive)
			{
				SetHellModeEnemyHP(type, tmpObjectActor);
			}
		}

		public void RefreshModelForEnemies()
		{
			for (int i = 0; i < listOfEnemies.Count; i++)
			{
				ApplyModel(listOfTypesForEnemies[i], listOfEnemies[i]);
			}
		}

		/// <summary>
		/// Picks one slot model from the type's list (the int upper bound of Random.Range is
		/// exclusive) and hands it to the actor's SlotToActor; types with no slot entry and actors
		/// without that component are left unchanged.
		/// </summary>
		private void ApplyModel(string type, ObjectActor tmpObjectActor)
		{
			if (enemySlot.EnemyInfoDictionary.ContainsKey(type))
			{
				List<SlotModel> enemyList = enemySlot.EnemyInfoDictionary[type];
				SlotModel info = enemyList[Random.Range(0, enemyList.Count)];
				SlotToActor slotToActor = tmpObjectActor.GetComponent<SlotToActor>();

				if (slotToActor != null)
				{
					slotToActor.ApplyModelInfo(info);
				}
			}
		}

		/// <summary>
		/// Only actors on the Enemy layer that are not Enemy_Air are scaled. HP restarts from
		/// OriginalMaxHP and gains 90% of it for each full 5 of stage play time, e.g. a play time
		/// of 12 gives a count of 2, so 100 becomes 280, and current HP is refilled to that value.
		/// </summary>
		private void SetHellModeEnemyHP(string type, ObjectActor actor)
		{
			if (actor.gameObject.layer == LayerMask.NameToLayer("Enemy") && !type.Equals("Enemy_Air"))
			{
				int count = (int)(ScoreController.Instance.StagePlayTime / 5);

				actor.MaxHP = actor.OriginalMaxHP;
				actor.MaxHP += actor.OriginalMaxHP * 0.9f * count;
				actor.CurrentHP = actor.MaxHP;
			}
		}
	}
}
