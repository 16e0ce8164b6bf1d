/*
 * Drives a result popup that shows the player's score beside up to four friends, then fades the
 * friends out and moves the player into the centre. A caller runs ReadySetting to hide everything,
 * SettingPosition to lay out the friend slots, PrintMyInfo once, PrintFriendInfo once per friend,
 * and then Animation. Friends past the fourth get no slot and are counted in a badge instead.
 * FriendItem holds one friend slot's object, picture and labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Common;
namespace Telreto.FxR.GUI
{
    public class ResultRankingPopupView : PopupView
    {
        /// <summary>
        /// Number of friend slots. Indexes 0 to 3 of frienditem are used, so the list needs at
        /// least this many entries.
        /// </summary>
        public const int MaxItem = 4;
        /// <summary>
        /// Base time in seconds. The tweens run for Duration / 1.5, about 2.67 s.
        /// </summary>
        public const float Duration = 4f;
        [SerializeField] List<FriendItem> frienditem;
        [SerializeField] GameObject friendcount;
        [SerializeField] GameObject pointcount;
        [SerializeField] GameObject user;
        [SerializeField] UILabel2 boastcount;
        [SerializeField] UILabel2 boastpoint;
        [SerializeField] LazyTexture userprofile;
        [SerializeField] UILabel2 usernickname;
        [SerializeField] UILabel2 userscore;
        [SerializeField] UISlicedSprite friendcountsprite;
        [SerializeField] UILabel2 friendcountlabel;
        [SerializeField] UISprite backgroundrayout;
        /// <summary>
        /// Labels whose text comes only from TextManager keys and is set once in Init.
        /// </summary>
        [Serializable]
        class StableLabels
        {
            [SerializeField] UILabel2 title;
            [SerializeField] UILabel2 boastLabel;
            [SerializeField] UILabel2 boastPoint;
            [SerializeField] UILabel2 boastButtonLabel;
            [SerializeField] UILabel2 okaysButtonLabel;

            public void SetStableLabels()
            {
                title.text = TextManager.Instance["Boast.StableLabels.MainTitle"];
                boastLabel.text = TextManager.Instance["Boast.StableLabels.BoastLabel"];
                boastPoint.text = TextManager.Instance["Boast.StableLabels.BoastPoint"];
                boastButtonLabel.text = TextManager.Instance["Boast.StableLabels.Title"];
                okaysButtonLabel.text = TextManager.Instance["Boast.StableLabels.OkaysButtonLabel"];
            }
        }
        [SerializeField] StableLabels stableLabels;

        public override void Init()
        {
            base.Init();
            stableLabels.SetStableLabels();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Hides every friend slot, the overflow count badge, the background layout sprite and the
        /// point count, so the animation can reveal them later.
        /// </summary>
        public void ReadySetting()
        {
            for (int i = 0; i < frienditem.Count; i++)
            {
                frienditem[i].SetActive(false);
            }
            friendcount.SetActive(false);
            backgroundrayout.enabled = false;
            pointcount.SetActive(false);

        }
        public void SettingPosition(int cnt)
        {
            // With four or more friends, the slots keep their inspector positions.
            if (cnt < MaxItem)
            {
                Vector3 frienditempos = new Vector3(0, 110, -1f);
                // The start x is chosen so that slots 120 apart centre on 0. For cnt 3 the slots
                // land at -120, 0 and 120; for cnt 2 they land at -60 and 60.
                switch (cnt)
                {
                    case 1: frienditempos.x = 0; break;
                    case 2: frienditempos.x = -60f; break;
                    case 3: frienditempos.x = -120f; break;
                }
                for (int i = 0; i < cnt; i++)
                {
                    frienditem[i].SetPosition(frienditempos);
                    frienditempos.x += 120f;
                }
            }
        }
        public void PrintMyInfo(string UserNickName, int UserScore)
        {
            userprofile.SetTexture(ModelManager.Instance.UserDataStorage.ProfileImageUrl);
            usernickname.text = UserNickName;
            userscore.text = UserScore.ToString();
        }
        public void PrintFriendInfo(FriendModel friendmodel, int cnt)
        {
            // cnt is the friend's zero-based index. Indexes 0 to 3 fill a slot, and any later
            // index only refreshes the count badge.
            if (cnt < MaxItem)
            {
                frienditem[cnt].SetActive(true);
                frienditem[cnt].Init(friendmodel);
            }
            else
            {
                PrintCount(cnt);
            }
        }
        public void PrintCount(int cnt)
        {
            // Turns the last index into the number of friends beyond the shown ones. For example,
            // index 5 gives 5 - 4 + 1 = 2.
            cnt = cnt - MaxItem + 1;
            // 4명 이상.
            friendcount.SetActive(true);
            string cntstr = cnt.ToString();
            string msg = string.Format(TextManager.Instance["Boast.Count"], cntstr);
            friendcountlabel.text = msg;
        }
        public void Animation(int cnt)
        {
            StartCoroutine(AnimationCoroutine(cnt));
        }
        public IEnumerator AnimationCoroutine(int cnt)
        {
            // The player's target is fixed at (0, 110, 0), the same row the friend slots use. Only
            // the copied vector changes here; the tween below applies it.
            Vector3 userlocalpos = user.transform.localPosition;
            userlocalpos.x = 0;
            userlocalpos.y = 110;
            userlocalpos.z = 0;
            boastcount.text = cnt.ToString();
            // Points are two per friend, so 3 friends give 6.
            boastpoint.text = (cnt * 2).ToString();
            yield return new WaitForSeconds(1f);
            // The count badge exists only for four or more friends, so only then is it faded out.
            if (cnt >= MaxItem)
            {
                Holoville.HOTween.HOTween.To(friendcountsprite, (Duration / 1.5f), new Holoville.HOTween.TweenParms().Prop("alpha", 0.0f));
                Holoville.HOTween.HOTween.To(friendcountlabel, (Duration / 1.5f), new Holoville.HOTween.TweenParms().Prop("alpha", 0.0f));
            }
            // Any cnt of 3 or more is set to MaxItem, so the loop runs over all four slots.
            // Smaller values animate just the first cnt slots.
            if (cnt > MaxItem - 2)
                cnt = MaxItem;
            for (int i = 0; i < cnt; i++)
            {
                frienditem[i].Animation(Duration);
            }
            Holoville.HOTween.HOTween.To(user.transform, (Duration / 1.5f), new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(userlocalpos.x, userlocalpos.y, userlocalpos.z)));
            // Waits about 2.76 s, a little longer than the 2.67 s tweens, so the background and
            // point count appear after the movement ends.
            yield return new WaitForSeconds((Duration / 1.45f));
            backgroundrayout.enabled = true;
            pointcount.SetActive(true);
        }

    }
    /// <summary>
    /// One friend slot in the result popup, serialized inline so its references are set in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class FriendItem
    {
        [SerializeField] GameObject friend;
        [SerializeField] LazyTexture friendprofile;
        [SerializeField] UISprite frienddefaultprofile;
        [SerializeField] UILabel2 friendnickname;
        [SerializeField] UILabel2 friendscore;

        public LazyTexture FriendProfile
        {
            get
            {
                return friendprofile;
            }
        }
        public UISprite FrienDefaultProfile
        {
            get
            {
                return frienddefaultprofile;
            }
        }
        public UILabel2 FriendNickname
        {
            get
            {
                return friendnickname;
            }
        }
        public UILabel2 FriendScore
        {
            get
            {
                return friendscore;
            }
        }

        public void Init(FriendModel friendmodel)
        {
            friendprofile.SetTexture(friendmodel.ProfileImageUrl);
            friendnickname.text = friendmodel.Name;
            friendscore.text = friendmodel.Score.ToString();
        }
        /// <summary>
        /// Fades the default picture, the loaded picture, the name and the score to transparent
        /// together over duration / 1.5 seconds.
        /// </summary>
        public void Animation(float duration)
        {
            Holoville.HOTween.HOTween.To(FrienDefaultProfile, (duration / 1.5f), new Holoville.HOTween.TweenParms().Prop("alpha", 0.0f));
            Holoville.HOTween.HOTween.To(FriendProfile.UITexture, (duration / 1.5f), new Holoville.HOTween.TweenParms().Prop("alpha", 0.0f));
            Holoville.HOTween.HOTween.To(FriendNickname, (duration / 1.5f), new Holoville.HOTween.TweenParms().Prop("alpha", 0.0f));
            Holoville.HOTween.HOTween.To(FriendScore, (duration / 1.5f), new Holoville.HOTween.TweenParms().Prop("alpha", 0.0f));
        }
        public void SetPosition(Vector3 newposition)
        {
            friend.transform.localPosition = newposition;
        }
        public void SetActive(bool setting)
        {
            friend.SetActive(setting);
        }
    }
}
