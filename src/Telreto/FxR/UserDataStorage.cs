/*
 * Mirrors the signed-in user's account values from the API cache. Init resets UID and subscribes
 * OnApiDataChanged to a set of cache keys. Any change reruns RefreshLocalUser, which re-reads
 * every known key and copies currency and summon stone counts into OfflineManager, and then
 * UserDataChangedEvent is raised. Most values are read-only properties; Score, slot, privacy and
 * rank can also be set from outside.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
	public class UserDataStorage	: StorageBase
	{
		public enum PrivacyType
		{
			Everyone = 0,
			Self = 1,
		}
		

		public bool IsLogined;
		public bool isGuest;

		private string _nickName;
		/// <summary>
		/// INITUID means no UID has arrived from the cache yet; RefreshLocalUser compares against
		/// it before starting TalkingData.
		/// </summary>
		private string 	_UID							= "-1";
		public readonly string INITUID 					= "-1";
		private string _profileImageUrl;
		private string _hashedTalkUserid;
		[SerializeField] private int _score;
		private int _prvScore;
		private int _money;
		private int _cash;
		private int _gotchaTicket;

		private int _present_point;
		private int _present_boast;
		private int _present_boast_max;
		private int _present_ranking;
		private int _present_ranking_max;
		private int _target_point					= 100;					//아이템 받을 점수기준

		private int _Typical_Slot;
		private PrivacyType privacy_type;
		
		private int _globalUserRank;
		private string _globalRankGrade = " ";
		
		
		public event Action UserDataChangedEvent;
		public event Action UserScoreChangedEvent;
		public event Action PresentPointChangedEvent;
		public event Action UserPrivacyTypeChangedEvent;

		/// <summary>
		/// This lets the first refresh seed _prvScore with the loaded score, so PrevScore does not
		/// start at 0.
		/// </summary>
		private bool isFirst						= true;

		Dictionary<int, int> _friendTotalCount		= new Dictionary<int, int>();

		#region ReadOnlyProperties
		public string UserId 						{ get { return ApiManager.Instance.AuthData.Id; } }
		public string UID 							{ get { return _UID;								} }
		public string Nickname 						{ get { return _nickName;							}
													set { _nickName = value; } }
		public string ProfileImageUrl 				{ get { return _profileImageUrl;					} }
		public string HashedTalkUserId 				{ get { return _hashedTalkUserid;					} }
		public int Score 							{ get { return _score;								}
													// The setter keeps the old value for PrevScore
													// before raising UserScoreChangedEvent;
													// RefreshLocalUser writes the field directly and
													// raises no score event.
													set 
													{
														_prvScore = _score;
														_score = value;
														
														if (UserScoreChangedEvent != null)
															UserScoreChangedEvent();
													}
		}
		public int PrevScore 						{ get { return _prvScore;							} }
		public int Money 							{ get { return _money;								} }
		public int Cash 							{ get { return _cash;								} }
		public int GotchaTicket 					{ get { return _gotchaTicket;						} }

		/// <summary>
		/// Points count in units of _target_point: with 250 points and the default target of 100,
		/// Present_point is 50 and Receivable_Present is 2.
		/// </summary>
		public int Present_point 					{ get { return _present_point % _target_point;		} }

		public int AllPresent_point 				{ get { return _present_point;						} }
		public int PrsentBoast						{ get { return _present_boast;						} }
		public int PresentBoastMax 					{ get { return _present_boast_max;					} }
		public int PresentRanking 					{ get { return _present_ranking;					} }
		public int PresentRankingMax				{ get { return _present_ranking_max;				} }
		public int Target_point						{ get { return _target_point;						} }

		public int Receivable_Present 				{ get { return _present_point / _target_point;		} }

		public int Typical_Slot						{ get { return _Typical_Slot;						}
													set { _Typical_Slot = value; } }
		
		public PrivacyType Privacy_type				{ get { return privacy_type;						}
													set { privacy_type = value; } }
		
		public string GlobalRankGrade 				{ get { return _globalRankGrade;					}
													set { _globalRankGrade = value;						} }
		
		public int GlobalUserRank 					{ get { return _globalUserRank;						}
													set { _globalUserRank = value;						} }

		public Dictionary<int, int> FriendTotalCount { get { return _friendTotalCount; }}

		#endregion

		protected virtual void OnUserDataChangedEvent()
		{
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot turn it null.
			Action	handler	= UserDataChangedEvent;
			if (handler != null) {
				handler();
			}
		}

		public override void Init()
		{
			base.Init();
			
			// Resetting to INITUID keeps TalkingData from starting until a real UID arrives.
			_UID																= "-1";

			var	cache		= ApiManager.Instance.Cache;
			// RepresentSlotNum is not in this list, so a change to it alone triggers no refresh;
			// it is read only when one of these keys changes.
			cache.Register	(OnApiDataChanged
							, "UID"
							, "Ruby"
							, "Crystal"
							, "GotchaTicket"
							, "GlobalRankGrade"
							, "WeeklyHighScore" 
							, "FriendCountList"
							, "SummonStone_Ruby"
							, "SummonStone_Silver"
							, "SummonStone_Gold");
		}
		public void OnDestroy()
		{
			var	apiManager	= ApiManager.Instance;
			if (apiManager != null && apiManager.Cache != null)
				apiManager.Cache.Unregister(OnApiDataChanged);
		}

		private void OnApiDataChanged(Hashtable prev, Hashtable changed)
		{
			RefreshLocalUser();
			OnUserDataChangedEvent();
		}

		private void OnKakaoDataChanged(Hashtable previous, Hashtable changed)
		{
			RefreshLocalUser();
			OnUserDataChangedEvent();
		}
		
		/// <summary>
		/// A key absent from the cache leaves its field unchanged, so each refresh overwrites only
		/// what the cache holds.
		/// </summary>
		private void RefreshLocalUser()
		{
			var	cache					= ApiManager.Instance.Cache;
			
			_profileImageUrl			= "Dev_ProfileImageUrl";
			_hashedTalkUserid			= "Dev_HashedTalkUserid";

			_nickName = OfflineManager.Instance.LoadNickName();
			if(cache.ContainsKey("UID"))
			{
				_UID 					= cache["UID"].ToString();
			}
			
			// The check reads UID through ModelManager's UserDataStorage rather than this object's
			// field. TalkingData initialisation is requested only while it reports not yet
			// initialised.
			if(ModelManager.Instance.UserDataStorage.UID.Equals(INITUID) == false)
			{
				if (CPIManager.Instance.GetTalkingDataInitState() == false)
				{
					CPIManager.Instance.CallInitTalkingData();
				}
			}

			// Ruby and Crystal are kept here as Money and Cash and also pushed to OfflineManager,
			// whose values SetSaleShopIndex in ShopStorage reads.
			if(cache.ContainsKey("Ruby"))
			{
				_money = int.Parse(cache["Ruby"].ToString());
				OfflineManager.Instance.Ruby = _money;
			}

			if(cache.ContainsKey("Crystal"))
			{
				_cash = int.Parse(cache["Crystal"].ToString());
				OfflineManager.Instance.Crystal = _cash;
			}

			if(cache.ContainsKey("GotchaTicket"))
			{
				_gotchaTicket = System.Convert.ToInt32(cache["GotchaTicket"]);
				OfflineManager.Instance.SaveGotchaTicket(_gotchaTicket);
			}

			if(cache.ContainsKey("SummonStone_Ruby"))
			{
				int sum_value = System.Convert.ToInt32(cache["SummonStone_Ruby"]);
				OfflineManager.Instance.SaveSummonStone_Ruby(sum_value);
			}

			if(cache.ContainsKey("SummonStone_Silver"))
			{
				int sum_value = System.Convert.ToInt32(cache["SummonStone_Silver"]);
				OfflineManager.Instance.SaveSummonStone_Silver(sum_value);
			}
			
			if(cache.ContainsKey("SummonStone_Gold"))
			{
				int sum_value = System.Convert.ToInt32(cache["SummonStone_Gold"]);
				OfflineManager.Instance.SaveSummonStone_Gold(sum_value);
			}
			
			if(cache.ContainsKey("GlobalRankGrade"))
				_globalRankGrade		= cache["GlobalRankGrade"] as string;								// 세계랭킹 캐럿
	
			// The score always comes from the saved high score, replacing any value set through
			// Score.
			_score						= (int)ModelManager.Instance.SettingStorage.UserRecord.HighScore;
			
			if (isFirst) {
				_prvScore				= _score;
				isFirst					= false;
			}
			
			if(cache.ContainsKey("RepresentSlotNum"))
				_Typical_Slot			= byte.Parse(cache["RepresentSlotNum"].ToString());								// 대표슬롯

			if(cache.ContainsKey("FriendCountList"))
			{				
				var data = cache["FriendCountList"] as ArrayList;
				
				if(data != null)
				{
					_friendTotalCount.Clear();
					foreach(Hashtable item in data)
					{
						// Decoded JSON numbers arrive as doubles, so each is cast to double and
						// then truncated to int. The dictionary was cleared first, and a repeated
						// Key makes Add throw.
						_friendTotalCount.Add((int) ((double) item["Key"]), (int) ((double) item["Value"]));
					}
				}
			}
		}
	}
}
