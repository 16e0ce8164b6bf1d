/*
 * Picks and spawns drop objects by weighted chance. Each drop type (front, back, box) has a
 * serialized list of item weights and a list of speed modifiers, which Init copies into private
 * lists on first use. SpawnObjectRandom picks the list for the type, draws an item name with
 * GetRandomItem and passes it to SpawnObject. SpawnObject creates the object through
 * ObjectController and, for enemy names, applies a random model from the enemy slot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR
{
    public class DropItemSpawner : MonoBehaviour
    {
		#region reference
		[SerializeField]
		private EnemySlot enemySlot;
		#endregion

        private bool isInited = false;

		[SerializeField]
		private ListVector2Carrier FrontSpeedModification = new ListVector2Carrier();
        [SerializeField]
        private List<SpawnItemSet> FrontItemNameList = new List<SpawnItemSet>();

		[SerializeField]
		private ListVector2Carrier BackSpeedModification = new ListVector2Carrier();
		[SerializeField]
		private List<SpawnItemSet> BackItemNameList = new List<SpawnItemSet>();

		[SerializeField]
		private ListVector2Carrier BoxSpeedModification = new ListVector2Carrier();
		[SerializeField]
		private List<SpawnItemSet> BoxItemNameList = new List<SpawnItemSet>();

		private List<Vector2> frontSpeedModifierList = new List<Vector2>();
		private List<Vector2> backSpeedModifierList = new List<Vector2>();
		private List<Vector2> boxSpeedModifierList = new List<Vector2>();

		/// <summary>
		/// Any name containing this substring goes through the enemy branch of SpawnObject.
		/// </summary>
		private string enemyString = "Enemy_";

        #region creation_caching

		[System.Serializable]
		private class SpawnItemSet
		{
			[SerializeField]
			private ItemName dropItemName;
			[SerializeField]
			private float percentage;

			public ItemName DropItemName {
				get {
					return dropItemName;
				}
			}

			public float Percentage
			{
				get
				{
					// With the GainExpensiveRuby party bonus active, Ruby_2 and Ruby_3 weights are
					// scaled by its multiplier. Because GetRandomItem divides by the total, this
					// raises their share at the cost of every other entry.
					if(ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.GainExpensiveRuby))
                    {
						if(dropItemName == ItemName.Ruby_2 || dropItemName == ItemName.Ruby_3)
                        {
							return percentage * ModelManager.Instance.PartyStorage.Multiplied(PartyStorage.PartyBonusType.GainExpensiveRuby);
						}
					}

					return percentage;
                }
			}

			public enum ItemName{
				Ruby_1,
				Ruby_2,
				Ruby_3,
				Item_Berserk,
				Item_Resurrect,
				Item_Magnet
			}
		}

        void Start()
        {

        }

        void Init()
        {
            if (isInited)
            {
                return;
            }
            else
            {
                isInited = true;

				// The serialized carriers are copied only once, so later edits to them do not
				// reach the private lists.
				foreach (Vector2 aVector2 in FrontSpeedModification.value) {
					frontSpeedModifierList.Add(aVector2);
				}
				foreach (Vector2 aVector2 in BackSpeedModification.value) {
					backSpeedModifierList.Add(aVector2);
				}
				foreach (Vector2 aVector2 in BoxSpeedModification.value) {
					boxSpeedModifierList.Add(aVector2);
				}
            }
        }
        #endregion
		public List<Vector2> SpeedModification(DropItemType dropItemType){
			// Returns the private list itself, so changes a caller makes stay in this spawner. Any
			// type other than BACKWARD or FRONTWARD gets the box list.
			Init ();

			if (dropItemType == DropItemType.BACKWARD) {
				return backSpeedModifierList;
			} else if (dropItemType == DropItemType.FRONTWARD) {
				return frontSpeedModifierList;
			} else {
				return boxSpeedModifierList;
			}
		}


		public ObjectActor SpawnObjectRandom(DropItemType dropItemType)
		{
			Init ();

			List<SpawnItemSet> itemNameList = null;

			if (dropItemType == DropItemType.BACKWARD) {
				itemNameList = BackItemNameList;
			} else if (dropItemType == DropItemType.FRONTWARD) {
				itemNameList = FrontItemNameList;
			} else {
				itemNameList = BoxItemNameList;
			}

			return SpawnObject(GetRandomItem(itemNameList));
        }

        public ObjectActor SpawnObject(string objectToDrop)
        {
			if (objectToDrop.Contains(enemyString)) {
				#region enemy
				ObjectActor actor = ObjectController.Instance.AddObjectActor(objectToDrop);

				if (actor == null) {
					return null;
				}

				if (enemySlot.EnemyInfoDictionary.ContainsKey(objectToDrop))
				{
					List<SlotModel> modelInfos = enemySlot.EnemyInfoDictionary[objectToDrop];
					// Random.Range with int bounds excludes the upper bound, so any index of the
					// list can be picked.
					SlotModel modelInfo = modelInfos[Random.Range(0 , modelInfos.Count)];
					SlotToActor slotToActor = actor.GetComponent<SlotToActor>();
					if (slotToActor != null)
					{
						slotToActor.ApplyModelInfo(modelInfo);
					}
				}

				return actor;
				#endregion
			} else {
				#region item
				return ObjectController.Instance.AddObjectActor(objectToDrop);
				#endregion
			}
        }

		private string GetRandomItem(List<SpawnItemSet> itemSet)
		{
			#region release
			if (itemSet == null || itemSet.Count == 0)
			{
				return string.Empty;
			}

			// Builds cumulative thresholds: weights 50, 30, 20 give 0.5, 0.8 and 1.0, so a draw of
			// 0.65 picks the second item. If all weights are zero, the thresholds are NaN, every
			// comparison fails and an empty string is returned.
			List<float> chanceList = new List<float>();
			float sum = 0.0f;
			float current = 0.0f;

			foreach (SpawnItemSet aItemName in itemSet)
			{
				sum += aItemName.Percentage;
			}

			foreach (SpawnItemSet aItemName in itemSet)
			{
				chanceList.Add(current + aItemName.Percentage / sum);
				current += aItemName.Percentage / sum;
			}

			float randValue = UnityEngine.Random.Range(0.0f, 1.0f);

			for (int i = 0; i < chanceList.Count && i < itemSet.Count; i++)
			{
				if (randValue <= chanceList[i])
				{
					return itemSet[i].DropItemName.ToString();
				}
			}

			return string.Empty;
			#endregion
		}

		private string GetRandomItemHellBox(List<SpawnItemSet> itemSet)
		{
			if (itemSet == null || itemSet.Count == 0)
			{
				return string.Empty;
			}

			// Ignores the item weights and gives the first three entries fixed thresholds 0, 0.3
			// and 1. A draw of 0.2 picks the second entry, 0.5 picks the third, and the first is
			// picked only on an exact 0 draw.
			List<float> chanceList = new List<float>();

			chanceList.Add(0);
			chanceList.Add(0.3f);
			chanceList.Add(1f);

			float randValue = UnityEngine.Random.Range(0.0f, 1.0f);

			for (int i = 0; i < chanceList.Count && i < itemSet.Count; i++)
			{
				if (randValue <= chanceList[i])
				{
					return itemSet[i].DropItemName.ToString();
				}
			}

			return string.Empty;
		}
    }
}
