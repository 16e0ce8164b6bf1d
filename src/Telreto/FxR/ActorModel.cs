/*
 * Builds an actor's data from two sources. Init first reads the server hashtable (name, level,
 * speed, attack, sell price, training cost, rank, options, best weapon, reinforcement). It then
 * uses the Id it just read to pull skin, hand accessories, pivot, hit particle, sound names and
 * preferred weapon from ModelManager's local data storage. The server read must come first,
 * because the client lookup is keyed by that Id. NonSerialized fields hold the client-side values
 * and the price, rank and training data, while Id, Attack, ReinforceVal, Speed, Life and
 * OptionList stay serializable. The level-changed flag and previous-model snapshot are plain state
 * that other code sets and reads.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR
{
	public class ActorModel : ModelBase {

		public	string	Id;

		public	float	Attack;
		public	int		ReinforceVal;

		private int level;

		private bool actorLevelChanged;

		TemporalActorInfo prevActorModel;


		[NonSerialized]
		public	bool	MaxLevel;

		[NonSerialized]
		public	string	skinName=string.Empty;

		[NonSerialized]
		public	string	handR_in=string.Empty;

		[NonSerialized]
		public	string	handR_out=string.Empty;

		[NonSerialized]
		public	string	handL_in=string.Empty;

		[NonSerialized]
		public	string	handL_out=string.Empty;

		[NonSerialized]
		public	string	pivot=string.Empty;

		[NonSerialized]
		public	string	hitParticle=string.Empty;

		[NonSerialized]
		public	string	quoteSoundName=string.Empty;

		[NonSerialized]
		public	string	attackSoundName=string.Empty;

		[NonSerialized]
		public	string	jumpSoundName=string.Empty;

		[NonSerialized]
		public	string	berserkSoundName=string.Empty;

		[NonSerialized]
		public	string	dieSoundName=string.Empty;

		[NonSerialized]
		public	WeaponType	prefer=WeaponType.None;

		[NonSerialized]
		public	string	best=string.Empty;

		public	float	Speed=1f;

		public	float	Life=1f;

		public	List<string>	OptionList=new List<string>();

		/// <summary>
		/// Stays at 100 unless the server data carries SellPrice.
		/// </summary>
		[NonSerialized]
		public	int		Price=100;		//	처분 가격.

		[NonSerialized]
		public	ArrayList	TrainingPriceInfo=new ArrayList();	//	훈련시 필요 재료 정보.

		[NonSerialized]
		public	string	Rank="C";

		[NonSerialized]
		public	string	InventoryKey=string.Empty;	//	인벤토리에서의 key값

        public ActorModel()
        {

        }

        public bool ActorLevelChanged
        {
            get { return actorLevelChanged; }
            set { actorLevelChanged = value; }
        }

        /// <summary>
        /// 이전 단계의 actorModel
        /// </summary>
        public TemporalActorInfo PrevActorModel
        {
            get
            {
                return prevActorModel;
            }
            set { prevActorModel = value; }
        }

		/// <summary>
		/// Converted from the Rank letter on every read, so it follows any later change to Rank.
		/// </summary>
		public int RankInt
		{

            get
            {

                return ModelUtil.ReverseToIntRank(Rank);

            }

		}

		public event Action<ActorModel> ActorLevelUp;

        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

		public	bool	isMaxLevel {
			get {
				return this.MaxLevel;
			}
		}

		public	bool	AbleChangeOption {
			get {
				return true;
			}
		}

		/// <summary>
		/// Order matters: LoadClientData is keyed by Id, which LoadServerData may have just set. If
		/// there is no Name key, Id keeps its earlier value, and a null or empty Id skips the
		/// client read.
		/// </summary>
		public override void Init(Hashtable info)
		{
			base.Init (info);

			LoadServerData(info);
			LoadClientData(Id);

		}

		/// <summary>
		/// Every key is optional, and a missing key leaves the field as it was, except
		/// ReinforceVal, which falls back to 0. Numeric values go through ToString and then Parse,
		/// so a boxed number or a numeric string are both accepted.
		/// </summary>
		private	void 	LoadServerData(Hashtable info)
		{
			if(info!=null)
			{
				if(info.ContainsKey("Name"))
				{
					Id = info["Name"] as string;
				}

				if(info.ContainsKey("Level"))
				{
					Level = int.Parse( info["Level"].ToString() );
				}

				if(info.ContainsKey("Speed"))
				{
					Speed = float.Parse( info["Speed"].ToString() );
				}

				if(info.ContainsKey("Attack"))
				{
					Attack = float.Parse( info["Attack"].ToString() );
				}

				if(info.ContainsKey("SellPrice"))
				{
					Price = int.Parse( info["SellPrice"].ToString() );
				}

				// Training costs and options are appended to the existing lists rather than
				// replacing them, so a second Init on the same object adds to what is already
				// there.
				if(info.ContainsKey("TrainingPriceInfo"))
				{
					ArrayList arrInfo=info["TrainingPriceInfo"] as ArrayList;
					foreach(var item in arrInfo)
					{
						TrainingPriceInfo.Add(item);
					}
				}

				if(info.ContainsKey("Rank"))
				{
					Rank = info["Rank"] as string;
				}

				if(info.ContainsKey("IsTrainingMax"))
				{
					// Direct unboxing: the stored value must be a boolean, not text.
					MaxLevel= (bool) info["IsTrainingMax"];
				}

				if(info.ContainsKey("Options"))
				{
					ArrayList ary=info["Options"] as ArrayList;

					if(ary!=null)
					{
						foreach(var item in ary)
						{
							OptionList.Add(item as string);
						}
					}					
				}

				if(info.ContainsKey("BestWeapon"))
				{
					best = info["BestWeapon"] as string;
				}

				if(info.ContainsKey("ReinforceVal"))
				{
					ReinforceVal = int.Parse( info["ReinforceVal"].ToString() );
				}
				else
				{
					ReinforceVal = 0;
				}
			}
		}

		/// <summary>
		/// Reads only when the local storage exists and returns a table for this id. Otherwise
		/// every client field keeps its empty-string default and prefer stays None.
		/// </summary>
		private	void	LoadClientData (string id)
		{
			if (id == null || id == string.Empty) {
				return;
			}

			if (ModelManager.Instance.LocalDataStorage != null)
			{
				Hashtable info =  ModelManager.Instance.LocalDataStorage.GetActorInfo(id);
				if (info != null) {
					if (info.ContainsKey ("SkinName"))
					{
						this.skinName = info ["SkinName"] as string;
					}
					if (info.ContainsKey ("AccessaryList"))
					{
						// Accessory names sit one level down in a nested table, and each hand slot
						// is set only when its own key is present.
						Hashtable accList = info ["AccessaryList"] as Hashtable;
						if (accList != null)
						{
							if (accList.ContainsKey ("handR_in"))
							{
								handR_in = accList ["handR_in"] as string;
							}

							if (accList.ContainsKey ("handR_out"))
							{
								handR_out = accList ["handR_out"] as string;
							}

							if (accList.ContainsKey ("handL_in"))
							{
								handL_in = accList ["handL_in"] as string;
							}

							if (accList.ContainsKey ("handL_out"))
							{
								handL_out = accList ["handL_out"] as string;
							}
						}
					}
					if (info.ContainsKey ("Pivot"))
					{
						pivot = info ["Pivot"] as string;
					}
					if (info.ContainsKey ("HitParticle"))
					{
						hitParticle = info ["HitParticle"] as string;
					}
					if (info.ContainsKey ("QuoteSoundName"))
					{
						quoteSoundName = info ["QuoteSoundName"] as string;
					}
					if (info.ContainsKey ("AttackSoundName"))
					{
						attackSoundName = info ["AttackSoundName"] as string;
					}
					if (info.ContainsKey ("JumpSoundName"))
					{
						jumpSoundName = info ["JumpSoundName"] as string;
					}
					if (info.ContainsKey ("BerserkSoundName"))
					{
						berserkSoundName = info ["BerserkSoundName"] as string;
					}
					if (info.ContainsKey ("DieSoundName"))
					{
						dieSoundName = info ["DieSoundName"] as string;
					}
					if (info.ContainsKey ("Prefer"))
					{
						// WeaponType.None is passed as the fallback value for the parse.
						this.prefer = EnumParser.Parse<WeaponType>(info ["Prefer"] as string, WeaponType.None);
					}
				}
			}	
		}	
	}
}
