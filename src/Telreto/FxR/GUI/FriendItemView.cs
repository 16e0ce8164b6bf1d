/*
 * Fills one row of a friend list from a FriendModel. The row shows the name, score and a fixed
 * message. It also shows the slot actor's level and localized name, coloured by rank, plus a rank
 * sprite and an optional profile picture. For the FRIEND_My tab, SetItemInfo also enables the row
 * button through SetWingButtonEnable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class FriendItemView : ViewBase
    {
        [SerializeField] 
        LazyTexture face;

        [SerializeField]
        UILabel2           message;

        [SerializeField]
        UILabel2           score      ;

        [SerializeField]
        UILabel2            name        ;

        [SerializeField]
        UILabel2           characterName;

        [SerializeField]
        UISprite           buttonSprite;

        [SerializeField]
        GameObject button;

        [SerializeField]
        UISprite RankSprite;

        [SerializeField]
        UISprite BadgeSprite;

        /// <summary>
        /// Indexed by the result of ModelUtil.ToIntRank, so it needs an entry for every rank index
        /// that conversion returns.
        /// </summary>
        [SerializeField]
        List<Color> rankColors;

        [SerializeField]
        Color disabled ;

        /// <summary>
        /// Opaque white, the button tint when enabled; the serialized disabled colour is used
        /// otherwise.
        /// </summary>
        Color enabledColor = new Color(1, 1, 1, 1);

        public FriendItemView()
        { }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// A null model leaves the row unchanged. For tab types other than FRIEND_My, the button
        /// keeps whatever state it had. For example, Level 12 and Id 5 give "Lv.12 " followed by
        /// the text of "Hero.5.Name".
        /// </summary>
        public void SetItemInfo(FriendModel friendModelToUse, FriendController.FriendTapMenu friendType)
        {

            if (friendModelToUse != null)
            {
                name.text = friendModelToUse.Name;
                score.text = friendModelToUse.Score.ToString();
                message.text = TextManager.Instance["Friend.FriendMessage.Version"];
                SetRank(friendModelToUse.Slot.ActorModel.Rank);
                this.characterName.text = string.Format("Lv.{0} {1}", friendModelToUse.Slot.ActorModel.Level,
                    TextManager.Instance["Hero." + friendModelToUse.Slot.ActorModel.Id + ".Name"]);

                
                // A null or empty URL hides the picture object instead of loading a texture.
                if (!string.IsNullOrEmpty(friendModelToUse.ProfileImageUrl))
                {
                    face.SetTexture(friendModelToUse.ProfileImageUrl);
                    face.gameObject.SetActive(true);
                }
                else
                {
                    face.gameObject.SetActive(false);
                }

                if (friendType == FriendController.FriendTapMenu.FRIEND_My)
                {
                    SetWingButtonEnable(true, friendType);
                }
                

            }
        }

        /// <summary>
        /// Turning the BoxCollider off makes the button ignore taps, and the sprite tint shows
        /// which state it is in. The button object must carry a BoxCollider for GetComponent to
        /// find.
        /// </summary>
        public void SetWingButtonEnable(bool enable, FriendController.FriendTapMenu friendType)
        {
            button.GetComponent<BoxCollider>().enabled = enable;
            buttonSprite.color = enable ? enabledColor : disabled;
        }

        /// <summary>
        /// The rank string gives both a colour index and a lower-cased sprite name; for example,
        /// "SS" gives "common_rank_ss". The colour is rebuilt from r, g and b only, so the label
        /// always gets full opacity.
        /// </summary>
        private void SetRank(string rank) {
            int intrank = ModelUtil.ToIntRank(rank);
            Color rankColor = rankColors[intrank];
            characterName.color = new Color(rankColor.r, rankColor.g, rankColor.b);
            string RankString = "common_rank_" + rank.ToLower();

            RankSprite.spriteName = RankString;
            RankSprite.gameObject.SetActive(true);
        }
    }
}
