/*
 * Fills the post-game ranking popup. Init shows the player's name and score, then AddFriend lists
 * the friends whose score the player reached in this game. The count AddFriend leaves in cnt is
 * used to position and animate the view. The two buttons either return to the main page or open
 * the boast popup with the previous score.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



namespace Telreto.FxR.GUI

{
    public class ResultRankingPopupController : PopupController
    {

        private ResultRankingPopupView resultRankingPopupView;
        /// <summary>
        /// Number of friends found by AddFriend; it is reset to 0 in Init, so calling AddFriend
        /// again without Init keeps counting.
        /// </summary>
        public int cnt;
        private int PrvScore;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            
            cnt = 0;
            resultRankingPopupView = (ResultRankingPopupView)view;
            resultRankingPopupView.ReadySetting();
            
            int UserScore = (int)ModelManager.Instance.GamePlayStorage.CurrentGameResult.totalScore;
            string UserName = ModelManager.Instance.UserDataStorage.Nickname;
            // "prv_score" is the key that ResultRankingEntityMetaData.PrvScore writes.
            PrvScore = (int)metaData["prv_score"];
            resultRankingPopupView.PrintMyInfo(UserName, UserScore);
            // Must run before SettingPosition and Animation, which both take the final cnt.
            AddFriend(UserScore, PrvScore);
            resultRankingPopupView.SettingPosition(cnt);
            resultRankingPopupView.Animation(cnt);
        }
                

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        public void AddFriend(int UserScore, int PrvScore)
        {
            List<FriendModel> list = ModelManager.Instance.FriendsStorage.Friends;
            // Sorts the storage's own Friends list in place: higher score first, and on equal
            // scores the UserId that string.Compare ranks larger comes first.
            list.Sort(delegate(FriendModel item, FriendModel rankingItem)
            {
                int compare = rankingItem.Score - item.Score;
                if (compare == 0)
                {
                    return string.Compare(rankingItem.UserId, item.UserId);
                }
                if (0 > compare)
                    return -1;
                else
                    return 1;

            });

            for (int i = 0; i < list.Count; i++)
            {
                // Keeps friends with PrvScore <= score < UserScore; e.g. with a previous score of
                // 300 and a current one of 500, friends at 450 and 300 are kept, but not those at
                // 500 or 200.
                if (list[i].Score < UserScore && list[i].Score >= PrvScore) 
                {
                    // The first four matches fill slots 0 to 3; each further match calls
                    // PrintCount with the running total instead.
                    if (cnt < 4)
                    {
                        resultRankingPopupView.PrintFriendInfo((FriendModel)list[i], cnt);
                        ++cnt;
                    }
                    else
                    {
                        resultRankingPopupView.PrintCount(cnt);
                        ++cnt;
                        
                    }
                    
                }                
            }
            
        }

        public void OnConfirmButton()
        {
            GUIController.Instance.CloseEntityAllPopups();
            GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", null);
        }

        public void OnBoastButton()
        {
            GUIController.Instance.CloseEntityAllPopups();
            // The previous score is forwarded so the boast popup gets the same value this popup
            // used.
            BoastToFriendPopupEntityMetaData metaData = new BoastToFriendPopupEntityMetaData();
            metaData.PrvScore = PrvScore;
            GUIController.Instance.OpenEntityPopup("Popup/BoastToFriendPopup/BoastToFriendPanel", metaData);        

        }
    }
}
