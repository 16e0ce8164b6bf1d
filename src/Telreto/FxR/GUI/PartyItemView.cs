/*
 * Fills one row of the party or friend list from a FriendModel: rank colour and icon, level and
 * localized hero name, friend grade, name, face, score, and a cooldown timer that dims the row.
 * Init must run before SetItemInfo, because it records the label positions that SetItemInfo swaps
 * between and subscribes to the storage's timer event. OnDestroy removes that subscription.
 * SetItemInfo keeps the model so the timer handler can redraw only the countdown, and NPC friends
 * take a separate path that loads a local thumbnail and hides grade and score.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class PartyItemView : ViewBase
    {
        #region Serialize fields
        [SerializeField] List<GameObject> gameObjectsForActor;
        [SerializeField] LazyTexture face;
        [SerializeField] UILabel2 friendname;
        [SerializeField] UISprite background;
        [SerializeField]private UILabel2 itemname;
        [SerializeField]private UILabel2 friendGrade;
        [SerializeField]private UILabel2 timer;
        [SerializeField]private UILabel2 score;
        [SerializeField]private UISprite rankIcon;

        [SerializeField]private List<Color> rankColors;
        [SerializeField]private Color disabledFriend;
        #endregion

        /// <summary>
        /// Last model passed to SetItemInfo. It stays null until the first call, so timer events
        /// that arrive earlier do nothing.
        /// </summary>
        private FriendModel tempFriendModel;
        /// <summary>
        /// Original position of the grade label, captured in Init. When no grade is shown, the name
        /// label is moved here to take the grade's place.
        /// </summary>
        private Vector3 storedGradeVector;
        /// <summary>
        /// Original position of the name label, restored whenever a grade number is shown.
        /// </summary>
        private Vector3 storedFriendNameVector;

        #region Public methods
        public override void Init()
        {
            base.Init();
            storedGradeVector = friendGrade.transform.localPosition;
            storedFriendNameVector = friendname.transform.localPosition;
            timer.enabled = false;
            background.color = new Color(1,1,1,1);

            if( ModelManager.Instance.FriendsStorage != null )
            {
                ModelManager.Instance.FriendsStorage.FriendTimerChanged += this.OnTimerChanged;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if( ModelManager.Instance.FriendsStorage != null )
            {
                ModelManager.Instance.FriendsStorage.FriendTimerChanged -= this.OnTimerChanged;
            }
        }

        public void SetItemInfo(FriendModel friendModel)
        {
			tempFriendModel = friendModel;
			// Cleared first so a reused row does not keep the previous friend's face texture.
			face.texture = null;
			SetRank(friendModel.Slot.ActorModel.Rank);
            itemname.text = string.Format("Lv.{0} {1}",friendModel.Slot.ActorModel.Level, TextManager.Instance["Hero."+friendModel.Slot.ActorModel.Id+".Name"]); 
            if (friendModel.FriendType != (int)FriendsStorage.FriendsType.NPC_FRIEND)
            {
                if (ModelManager.Instance.FriendsStorage != null)
                {
                    if (ModelManager.Instance.FriendsStorage.Countable)
                    {
                        // Stays 0 when UserDataStorage is missing. Otherwise the storage indexer's
                        // value is offset by 2 when this friend scored below the user and by 1
                        // otherwise. For example, an indexer value of 3 shows 5 for a lower score
                        // and 4 for an equal or higher one.
                        int nowGrade = 0;
                        if (ModelManager.Instance.UserDataStorage != null)
                        {
                            if (friendModel.Score < ModelManager.Instance.UserDataStorage.Score)
                            {
                                nowGrade = ModelManager.Instance.FriendsStorage[friendModel] + 2;
                            }
                            else
                            {
                                nowGrade = ModelManager.Instance.FriendsStorage[friendModel] + 1;

                            }
                        }

                        friendGrade.text = nowGrade.ToString();
                        friendname.transform.localPosition = storedFriendNameVector;
                    }
                    else
                    {
                        friendGrade.text = string.Empty;
                        friendname.transform.localPosition = storedGradeVector;
                    }

                    friendname.text = string.Format("{0}", friendModel.Name);
                    if (!string.IsNullOrEmpty(friendModel.ProfileImageUrl))
                    {
                        face.SetTexture(friendModel.ProfileImageUrl);
                        face.gameObject.SetActive(true);
                    }
                    else
                    {
                        face.gameObject.SetActive(false);
                    }
                    score.text = string.Format(TextManager.Instance["Party.Score"], friendModel.Score);
                    score.enabled = true;
                }

            }
            else
            {
                // NPC friends have no grade or score, and the face comes from the hero skin's
                // local thumbnail rather than a profile URL.
                friendname.text = string.Format("{0}", friendModel.Name); 

                friendGrade.text = string.Empty;
                friendname.transform.localPosition = storedGradeVector;

                face.texture =  ResourceManager.Instance.LoadThumbResource(friendModel.Slot.ActorModel.skinName);;
                face.gameObject.SetActive(true);

                score.enabled = false;
            }
            // Runs after the name and score texts are set, because truncation measures their
            // rendered widths.
            this.FriendNameCut(friendModel.Name);
            this.SetTimer(friendModel);
        }


        private void SetTimer(FriendModel friendModel)
        {
            // While AP can be sent, the row is plain white with no timer. Otherwise it is tinted
            // with disabledFriend and shows the remaining time rounded up in its largest non-zero
            // unit.
            if (friendModel.ApSendable)
            {
                timer.enabled = false;
                background.color = new Color(1,1,1,1);
            }
            else
            {
                // Worked example: 3700 becomes 3699, which is 1 h 1 min 39 s, so the label reads 2
                // plus the hour text. 90 becomes 89, which is 1 min 29 s, shown as 2 minutes. A
                // value of 1 is not decremented and shows 2 seconds. At 0 no branch matches and
                // the previous text stays.
                int leftTime = (int)friendModel.ApSentTimer;
                if (leftTime > 1)
                {
                    leftTime--;
                }
                int hour = leftTime / 3600;
                leftTime = leftTime % 3600;
                int minute = leftTime / 60;
                leftTime = leftTime % 60;
                int second = leftTime;


                if (hour > 0)
                {
                    this.timer.text = string.Format("{0}{1}", hour + 1, TextManager.Instance["Common.Time.Hour"]);
                }
                else
                {
                    if (minute > 0)
                    {
                        this.timer.text =string.Format("{0}{1}", minute + 1, TextManager.Instance["Common.Time.Minute"]);	
                    }
                    else
                    {
                        if (second > 0)
                        {
                            this.timer.text = string.Format("{0}{1}", second + 1, TextManager.Instance["Common.Time.Second"]);
                        }
                    }
                }
                background.color = disabledFriend;
                timer.enabled = true;
            }
        }


        /// <summary>
        /// Drops two characters from the end of the name and appends "..." until the name and score
        /// labels together measure at most 11 in relative width. Each recursive pass trims the
        /// already shortened name, so only one ellipsis is ever shown.
        /// </summary>
        private void FriendNameCut(string friendName)
		{
            if (friendname.relativeSize.x + score.relativeSize.x > 11f)
            {
                friendName = friendName.Remove(friendName.Length - 2, 2);

                friendname.text = string.Format("{0}...", friendName);
                if (friendname.relativeSize.x + score.relativeSize.x > 11f)
                {
                    this.FriendNameCut(friendName);
                }
            }
		}
        #endregion

        #region Private methods

        private void OnTimerChanged()
        {
            if( tempFriendModel != null )
            {
                this.SetTimer( tempFriendModel );
            }
        }
		private void SetRank(string rank)
		{
            // The integer rank indexes rankColors, so the list needs an entry for every value
            // ToIntRank can return.
            int rankInt = ModelUtil.ToIntRank(rank);

            Color color = rankColors[rankInt];
            // Rebuilt from r, g and b only, so the label is fully opaque whatever alpha the
            // configured colour has.
            itemname.color = new Color(color.r, color.g, color.b);
			// The sprite name follows the rank string; for example, rank "S" selects
			// common_rank_s.
			string rankImage = "common_rank_" + rank.ToLower();
			rankIcon.spriteName = rankImage;
			rankIcon.gameObject.SetActive (true);
		}
		#endregion

    }
}
