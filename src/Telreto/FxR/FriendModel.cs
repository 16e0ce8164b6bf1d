/*
 * Wraps one friend entry. FriendModel exposes the friend's identity, scores and gift timers by
 * forwarding to its FriendApi, and adds a slot, a boast flag and a change event raised through
 * NotifyChanged. FriendApi is filled from a server hashtable in its constructor, and SetFriend
 * adds the vendor id and profile image afterwards.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Telreto.FxR
{
	[System.Serializable]
	public class FriendModel : ModelBase {

		public	bool	IsInvited;
		public	FriendApi	FriendApi;

		[SerializeField]private SlotModel slot;

		public event Action FriendModelChanged;

		public SlotModel Slot
		{
			get
			{
				return slot;
			}
			set
			{
				slot = value;
			}
		}

		/// <summary>
		/// Like most getters here, this dereferences FriendApi directly, so check IsValid first
		/// when the model may have none.
		/// </summary>
		public string UserId{

			get{
				return this.FriendApi.UserId;
			}
		}


		public string UserIdForVendor {
			get {
				return this.FriendApi.UserIdForVendor;
			}
		}

		public string Name
		{
			get
			{
				return this.FriendApi.Nickname;
			}
		}

		//profile image url
		public string ProfileImageUrl
		{
			get
			{
				return this.FriendApi.ProfileImageUrl;
			}
		}

		public int Score
		{
			get
			{
				return this.FriendApi.Score;
			}
		}

		public int lastScore
		{
			get
			{
				return this.FriendApi.LastScore;
			}
		}

		public string globalRankGrade
		{
			get
			{
				return this.FriendApi.GlobalRankGrade;
			}
		}

		/// <summary>
		/// Reads through Slot and its ActorModel, so both must be set.
		/// </summary>
		public string ActorRank
		{
			get
			{
				return Slot.ActorModel.Rank;
			}
		}




		public double ApSentTimer
		{
			get{ return this.FriendApi.ApSentTimer; }
			set{ this.FriendApi.ApSentTimer = value; }
		}

		public bool ApSendable
		{
			get
			{
				return this.FriendApi.ApSendable;
			}
		}

		public double ApGiftTimer
		{
			get{ return this.FriendApi.ApGiftTimer; }
			set{ this.FriendApi.ApGiftTimer = value; }
		}
		
		public bool ApGiftable
		{
			get
			{
				return this.FriendApi.ApGiftable;
			}
		}

		public bool IsValid
		{
			get
			{
				return !(this.FriendApi == null);
			}
		}

		public int FriendType
		{
			get
			{
				return this.FriendApi.FriendType;
			}
		}

		public string FriendGameVer
		{
			get
			{
				return this.FriendApi.UserGameVersion;
			}
		}

		/// <summary>
		/// Subscribers run synchronously; with none attached, nothing happens.
		/// </summary>
		public void NotifyChanged()
		{
			if (FriendModelChanged != null) FriendModelChanged();
		}


		bool checkBoast;
		public bool CheckBoast
		{
			get
			{
				return checkBoast;
			}
			set
			{
				checkBoast = value;
			}

		}
	}

	[System.Serializable]
	public class FriendApi {

		public	string	UserId;
		public	int		UserIdInt=-1;
		public	string	UserIdForVendor;
		public	int		FriendType;			//	Rival: 1, Friend: 2, Crew: 3
		public	string	Nickname;
		public	string	ProfileImageUrl;
		public	string	UserGameVersion;
		public	string	GlobalRankGrade;
		[SerializeField]
		private	int		_score;
		public	double	ApSentTimer;
		public	double	ApGiftTimer;

		private	int		lastScore;

		/// <summary>
		/// Numeric fields are unboxed as double, so data must contain every key used here, holding
		/// numbers; a missing key throws. UserId joins type and id: FriendType 2 with FriendUID
		/// 1234 gives "T2_1234". FriendType is assigned before Score so that the crew rule in the
		/// Score setter sees it.
		/// </summary>
		public FriendApi (Hashtable data)
		{
			if(data!=null)
			{
				FriendType = (int)(((double)data["FriendType"]));
				UserId = "T" + FriendType + "_" + ((int)((double)data["FriendUID"])).ToString();
				UserIdInt = (int)((double)data["FriendUID"]);
				Nickname = data["NickName"] as string;
				GlobalRankGrade = data["GlobalRankGrade"] as string;
				Score = (int)((double)data["WeeklyHighScore"]);
				ApSentTimer = (double)data["RaceJoinCoolTime"];
				UserGameVersion = data["Version"] as string;
			}

		}

		public void SetFriend(string userIdForVendor, string profileImageUrl = null)
		{
			this.UserIdForVendor = userIdForVendor;
			this.ProfileImageUrl = profileImageUrl;
		}

		/// <summary>
		/// Crew entries (FriendType 3) store -1 whatever value is assigned.
		/// </summary>
		public int Score
		{
			get{ return _score; }
			set
			{
				if (this.FriendType == 3)
				{
					this._score = -1;
				}else{
					this._score = value;
				}
			}
		}

		/// <summary>
		/// A timer at or below zero means the action is available again.
		/// </summary>
		public bool ApSendable
		{
			get
			{
				return ApSentTimer <= 0d;
			}
		}

		public bool ApGiftable
		{
			get
			{
				return ApGiftTimer <= 0d;
			}
		}

		public int LastScore
		{
			get
			{
				return lastScore;
			}
			set
			{
				lastScore = value;
			}
		}
	}
}
