/*
 * Holds the current stage's enemy slot models, both as a list and grouped by model Id.
 * LoadEnemySlotData loads them from ResourceManager using the gameplay storage's stage name. It
 * replaces any earlier load by destroying the previous models' objects, parenting the new ones
 * under this object and rebuilding the grouping.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

namespace Telreto.FxR
{
	public class EnemySlot : MonoBehaviour {

		List<SlotModel> enemyInfoList;
		Dictionary<string,List<SlotModel>> enemyInfoDictionary = new Dictionary<string, List<SlotModel>>();
		bool isInited;

		public List<SlotModel> EnemyInfoList	{
			get 			{				Init();
				return enemyInfoList; 			}
		}

		public Dictionary<string,List<SlotModel>> EnemyInfoDictionary
		{
			get 			{				Init();
				return enemyInfoDictionary; 			}
		}
		
		void Start ()
		{
			Init();
		}

		void Init()
		{
			if(isInited)
			{
				return;
			}

			isInited = true;
		}

		public void LoadEnemySlotData()
		{
			if(enemyInfoList!=null)
			{
				foreach(SlotModel model in enemyInfoList)
				{
					DestroyImmediate(model.gameObject);
				}

			}

			enemyInfoList = ResourceManager.Instance.LoadStageEnemyModelList(ModelManager.Instance.GamePlayStorage.StageName);

			enemyInfoDictionary.Clear();
			foreach(var model in enemyInfoList)
			{
				model.transform.parent = this.transform;
				
				// Models that share an Id go into one list in load order, so the dictionary never
				// drops a duplicate.
				if(!enemyInfoDictionary.ContainsKey(model.Id))
				{
					enemyInfoDictionary[model.Id] = new List<SlotModel>();
				}
				enemyInfoDictionary[model.Id].Add(model);
			}
			
		}
	}
}
