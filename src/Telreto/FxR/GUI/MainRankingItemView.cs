/*
 * Fills one row of a ranking list, either from live model data (the player's own user data or a
 * friend's model) or from values passed in for the global ranking. SetItemInfo first unsubscribes
 * from whatever source the row followed before, then subscribes to the new one and calls the
 * handler once so the row fills at once. Later change events copy score, name and profile image
 * into the labels through OnMyModelChanged or OnFriendModelChanged. SetGlobalItemInfo writes the
 * given values directly and shortens names that are too wide. OnDestroy removes the subscription
 * recorded by isMine and userId.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
    public class MainRankingItemView : ViewBase
    {
        [SerializeField]
        Texture2D textureForNPC;

        [SerializeField]
        UILabel2 userName;
        [SerializeField]
        UILabel2 rank;
        [SerializeField]
        UILabel2 score;
        [SerializeField]
        UISprite partition;

        [SerializeField]
        UITexture myRankingSprite;
        [SerializeField]
        UISprite defaultImage;

        [SerializeField]
        LazyTexture profileImage;

        [SerializeField]
        UILabel2 labelInvite;
        [SerializeField]
        UILabel2 labelReward;

        [SerializeField]
        GameObject ranking;

        /// <summary>
        /// Id of the friend whose model this row listens to; kept so the next bind or OnDestroy can
        /// unsubscribe from the same entry.
        /// </summary>
        string userId = null;

        /// <summary>
        /// Records which event the row is subscribed to: true means the user data event, false
        /// means the friend model event for userId.
        /// </summary>
        bool isMine = false;

        public override void Init()
        {
        }

        //Ranking
        public void SetItemInfo(int index, bool isMine, string userId, long score)
        {
            ModelManager model = ModelManager.Instance;
            if (model == null)
            {
                return;
            }

            // Unsubscribing before rebinding keeps a reused row tied to only one source; otherwise
            // an old friend's change event would still run the handler, which reads the new
            // userId.
            if (this.isMine)
            {
                model.UserDataStorage.UserDataChangedEvent -= OnMyModelChanged;
            }
            else if (this.userId != null && model.FriendsStorage.Contains(this.userId))
            {
                model.FriendsStorage[this.userId].FriendModelChanged -= OnFriendModelChanged;
            }

            ranking.SetActive(true);
            // Rank is shown 1-based: index 0 displays "1".
            rank.text = (index + 1).ToString();

            this.userId = userId;
            this.isMine = isMine;

            if (!isMine)
            {
                model.FriendsStorage[userId].FriendModelChanged += OnFriendModelChanged;
                // Calling the handler right after subscribing fills the row now instead of waiting
                // for the first change event.
                OnFriendModelChanged();
            }
            else
            {
                model.UserDataStorage.UserDataChangedEvent += OnMyModelChanged; ;
                OnMyModelChanged();
            }
        }
        //GlobalRanking
        public void SetGlobalItemInfo(int index, bool isMine, string userId, long score, int rank, string typicalModel)
        {
            ModelManager model = ModelManager.Instance;
            if (model == null)
            {
                return;
            }

            if (this.isMine)
            {
                model.UserDataStorage.UserDataChangedEvent -= OnMyModelChanged;
            }

            ranking.SetActive(true);
            // Unlike SetItemInfo, the rank here comes from the caller and is shown as given, not
            // computed from index.
            this.rank.text = rank.ToString();

            this.userId = userId;
            this.isMine = isMine;
            userName.text = userId;

            if(FontManager.Instance != null)
            {
                // Runs before the loop below reads character widths from the label's font.
                FontManager.Instance.FontAtlasUpdate();
            }

            // Truncation sums glyph widths one character at a time. When a character pushes the
            // total past lineWidth, only the characters before it are kept and "..." is appended.
            // Example: lineWidth 100 and 30-wide glyphs reach 120 at i = 3, so the text becomes
            // the first 3 characters plus "...". Characters the font has no info for add nothing.
            float width = 0f;
            for (int i = 0; i < userName.text.Length; i++)
            {
                char temp = userName.text[i];
                CharacterInfo info;
                if (userName.font.GetCharacterInfo(temp, out info, userName.fontSize) == true)
                {
                    width  += info.width;
                    if (width > userName.lineWidth)
                    {
                        userName.text = userId.Substring(0, i) + "...";
                        break;
                    }
                }
            }

            this.score.text = score.ToString();
            this.score.alpha = 1f;

            if (myRankingSprite != null)
            {
                if (!this.isMine)
                {
                    myRankingSprite.gameObject.SetActive(false);
                }
                else
                {
                    myRankingSprite.gameObject.SetActive(true);
                }
            }
            // The picture is a local thumbnail chosen by the skin name of typicalModel, not an
            // image loaded from a URL.
            profileImage.texture = ResourceManager.Instance.LoadThumbResource(ModelManager.Instance.LocalDataStorage.GetActorSkinName(typicalModel));
            profileImage.gameObject.SetActive(true);
        }
        //SetDebug
        public void SetItemInfo(bool isDebug, int index)
        {
            if (isDebug)
            {
                rank.text = index.ToString();
            }
        }

        /// <summary>
        /// Copies the player's own score, nickname and profile image into the row and shows the
        /// my-ranking marker; the image is hidden when the stored URL is null or empty.
        /// </summary>
        void OnMyModelChanged()
        {
            UserDataStorage storage = ModelManager.Instance.UserDataStorage;
            if (storage == null)
            {
                return;
            }

            if (score != null)
            {
                score.text = storage.Score.ToString();
            }

            if (userName != null)
            {
                userName.text = storage.Nickname;
            }

            if (myRankingSprite != null)
            {
                myRankingSprite.gameObject.SetActive(true);
            }


            if (!string.IsNullOrEmpty(storage.ProfileImageUrl))
            {
                profileImage.SetTexture(storage.ProfileImageUrl);
                profileImage.gameObject.SetActive(true);
            }
            else
            {
                profileImage.gameObject.SetActive(false);
            }

            if (score != null)
            {
                score.alpha = 1f;
            }
            if (myRankingSprite != null)
            {
                myRankingSprite.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Looks up the friend by the stored userId and copies score, name and image. A friend
        /// named exactly "NPC" without an image URL gets the serialized textureForNPC; anyone else
        /// without a URL has the image hidden.
        /// </summary>
        void OnFriendModelChanged()
        {
            FriendsStorage friends = ModelManager.Instance.FriendsStorage;
            if (friends == null)
            {
                return;
            }

            FriendModel model = friends[userId];
            if (model == null)
            {
                return;
            }

            score.text = model.Score.ToString();
            score.alpha = 1f;

            if (userName != null)
            {
                userName.text = model.Name;
            }

            if (myRankingSprite != null)
            {
                myRankingSprite.gameObject.SetActive(false);
            }


            if (!string.IsNullOrEmpty(model.ProfileImageUrl))
            {
                profileImage.SetTexture(model.ProfileImageUrl);
                profileImage.gameObject.SetActive(true);
            }
            else if(!string.IsNullOrEmpty(model.Name) && model.Name.Equals("NPC"))
            {
                profileImage.OnTextureRetrieved(textureForNPC);
                profileImage.gameObject.SetActive(true);
            }
            else
            {
                profileImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removes only the subscription that isMine says is active, checking storage presence and,
        /// for friends, that the id is still in the storage.
        /// </summary>
        protected override void OnDestroy()
        {
            ModelManager model = ModelManager.Instance;
            if (model == null)
            {
                return;
            }

            if (!isMine)
            {
                if (model.FriendsStorage != null &&
                    this.userId != null &&
                    model.FriendsStorage.Contains(this.userId))
                {
                    model.FriendsStorage[this.userId].FriendModelChanged -= OnFriendModelChanged;
                }
            }
            else
            {
                if (model.UserDataStorage != null)
                {
                    model.UserDataStorage.UserDataChangedEvent -= OnMyModelChanged;
                }
            }
        }
    } // MainRankingItemView
} // Telreto.FxR.GUI
