/*
 * Tracks login-reward progress and the day the last reward was granted, and persists both through
 * FxRPlayerPrefs under DailyRewardDateTime and DailyRewardProgress. Init restores them or writes
 * defaults. A cache callback on LoginRewardCount then overwrites them from server data, and
 * IsPossibleReceivedReward compares the stored day with the current time.
 */
using System;
using UnityEngine;
using Telreto.FxR.Api;
using Telreto.FxR.Util;
using Telreto.FxR.Common;

namespace Telreto.FxR
{
    public class DailyRewardStorage : StorageBase
    {
        /// <summary>
        /// 일일 보상 진행도
        /// </summary>
        [SerializeField]
        private int progress;
        private bool isPossibleReceivedReward = false;
        //마지막으로 발급한 날짜
        private DateTime AwardDateTime;

		#region 초기화 처리

		/// <summary>
		/// 캐시에 일일 보상 정보 변경을 등록해두고, 로컬에 저장된 일일 보상 정보를 읽어온다.
		/// 저장된 정보가 없다면 기본값으로 저장합니다.
		/// </summary>
		public override void Init()
		{
			// ApiManager.Instance and its Cache must already exist when this runs, because both
			// are dereferenced here without a null check.
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Register(OnApiDailyRewardChanged, new string[] { "LoginRewardCount" });

            if(FxRPlayerPrefs.HasKey("DailyRewardDateTime"))
            {
                // The date is stored as a tick-count string, so the round trip through
                // Ticks.ToString and Convert.ToInt64 restores the exact DateTime.
                AwardDateTime = new DateTime(Convert.ToInt64(FxRPlayerPrefs.GetString("DailyRewardDateTime")));
                progress = FxRPlayerPrefs.GetInt("DailyRewardProgress");
            }
            else
            {
                // With no saved record, the epoch date and zero progress are written at once, so
                // later launches take the branch above.
                AwardDateTime = new DateTime(1970, 1, 1);
                progress = 0;
                SaveDailyReward();
            }
            
		}
		
		public void OnDestroy()
		{
			ApiManager manager = ApiManager.Instance;
			if (manager != null && manager.Cache != null)
			{
				manager.Cache.Unregister(OnApiDailyRewardChanged);
			}
		}
		#endregion
        
        public int Progress
        {
            get{ return progress; }
        }
        public bool IsPossibleReceivedReward
        {
            get
            {
                // The result is recomputed on every read. A TotalDays of -1.5 yields true, while
                // exactly -1 or any larger value yields false.
                if(TimeUtil.TimeNowByDate(AwardDateTime.Ticks).TotalDays < -1)
                {
                    isPossibleReceivedReward = true;
                }
                else
                {
                    isPossibleReceivedReward = false;
                }
                return isPossibleReceivedReward;
            }
        }
        
        private void OnApiDailyRewardChanged(System.Collections.Hashtable previous, System.Collections.Hashtable changed)
		{
			RefreshDailyAward(changed.ContainsKey("LoginRewardCount"));
        }       
        
        private void RefreshDailyAward(bool isDailyRewardChanged)
        {
            //일일보상정보가 변경되었다면...
            if(isDailyRewardChanged)
            {
                MemoryKeyValueCache cache = ApiManager.Instance.Cache;

                if(cache != null)
                {
                    progress = Convert.ToInt32(cache["LoginRewardCount"]);                    
                    isPossibleReceivedReward = false;
                    
                    // When the count is zero or less, only the date is persisted. The saved
                    // progress key keeps its previous value, even though the field now holds the
                    // new count.
                    if(progress <= 0)
                    {
                        AwardDateTime = TimeUtil.GetZeroTime(Convert.ToInt64(cache["LastGetTime"]));
                        FxRPlayerPrefs.SetString("DailyRewardDateTime", AwardDateTime.Ticks.ToString());
                        return;
                    }
                    
                    AwardDateTime = TimeUtil.GetZeroTime(Convert.ToInt64(cache["LastGetTime"]));

                    SaveDailyReward();
                }
            }            
        }
        
        private void SaveDailyReward()
        {
            FxRPlayerPrefs.SetString("DailyRewardDateTime", AwardDateTime.Ticks.ToString());
            FxRPlayerPrefs.SetInt("DailyRewardProgress", progress);
        }
    

    }
}
