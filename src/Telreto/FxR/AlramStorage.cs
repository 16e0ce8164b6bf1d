/*
 * Keeps an in-memory list of alarm entries and answers whether any queued entry is of the quest or
 * achievement type. Init must run before the other methods, because it creates the list they read;
 * tempAlramTestInit refills that list with sample entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	public class AlramStorage : StorageBase
	{
		public class AlramData
		{
			public string Title;
			public string Msg;
			public GUI.AlarmPopupController.ALARM_TYPE Type;
			public string HeroId;
			public string HeroRank;
			/// <summary>
			/// The text fields start non-null, so callers can concatenate or compare them without
			/// checking, and a new entry counts as a quest alarm until Type is changed.
			/// </summary>
			public AlramData()
			{
				Title = string.Empty;
				Msg = string.Empty;
				HeroId = string.Empty;
				HeroRank = string.Empty;
				Type = GUI.AlarmPopupController.ALARM_TYPE.QUEST;
			}
		}

		public List<AlramData> AlramDataList;
		public bool AlramActiveCheck;
		public GameObject AlramPopupObj;

		public override void Init()
		{
			base.Init();

			AlramDataList = new List<AlramData>();
			AlramActiveCheck = false;
		}

		public void tempAlramTestInit()
		{
			AlramDataList.Clear();

			// After this loop the list holds exactly ten quest entries, so checkQuestAlram returns
			// true and checkAchievementAlram returns false.
			for(int i=0;i<10;i++)
			{
				AlramData tempData = new AlramData();
				tempData.Title = "Alram Title " + i;
				tempData.Msg = "Alram MSG " + i;
				tempData.Type = GUI.AlarmPopupController.ALARM_TYPE.QUEST;
				tempData.HeroRank = "S";
				tempData.HeroId = "Hero_"+i;

				AlramDataList.Add(tempData);
			}

		}

		public bool setQuestAlram()
		{
			return false;
		}

		public bool setAchievementAlram()
		{
			return false;
		}

		public bool checkQuestAlram()
		{
			if (AlramDataList.Count > 0)
			{
				foreach (var aList in AlramDataList)
				{
					if (aList.Type == GUI.AlarmPopupController.ALARM_TYPE.QUEST)
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool checkAchievementAlram()
		{
			if (AlramDataList.Count > 0)
			{
				foreach (var aList in AlramDataList)
				{
					if (aList.Type == GUI.AlarmPopupController.ALARM_TYPE.ACHIEVEMENT)
					{
						return true;
					}
				}
			}

			return false;
		}

		public void AlramStart()
		{
		}

		public void AlramEnd()
		{
		}

		public void AlramStop()
		{
		}
	}

}
