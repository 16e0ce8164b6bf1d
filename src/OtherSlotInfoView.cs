/*
 * Popup showing another user's profile: a title, a thumbnail of the user's representative hero
 * skin, a "rank.name | score" line, and placeholders for empty slots. Init runs before use so the
 * empty-slot labels carry the localized text. SetVisibleEmpty then turns on the placeholder for a
 * slot index.
 */
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;

public class OtherSlotInfoView : PopupView
{
        [SerializeField] private UILabel2 title;
        [SerializeField] private UISprite userIcon;
        [SerializeField] private UILabel2 mainInfo;
        [SerializeField] private LazyTexture profileImage;
        [SerializeField] private List<UILabel2> emptyLabel;
        [SerializeField] private List<GameObject> emptyObject;
        [SerializeField] private List<Color> rankColor;

        /// <summary>
        /// Inspector-set colors in the s, a, b, c order that SetInfoView in OtherCharacterInfoView
        /// indexes.
        /// </summary>
        public List<Color> RankColor { get { return rankColor; } }

        private string emptyString;
        public override void Init()
        {
            base.Init();
            emptyString = TextManager.Instance["Main.StableLabels.EmptySlot"];
            foreach (var x in emptyLabel)
                x.text = emptyString;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
          
        }

        public void SetTitleInfo(string rank, string name , string score , string typicalModel)
        {
            title.text = TextManager.Instance["Main.StableLabels.UserInformation"];
            profileImage.texture =
                ResourceManager.Instance.LoadThumbResource(
                    ModelManager.Instance.LocalDataStorage.GetActorSkinName(typicalModel));

            // Rank 7, name "Runner" and score 1500 give "7.Runner | 1500".
            mainInfo.text = string.Format("{0}.{1} | {2}", rank, name, score);
        }

        public void SetVisibleEmpty(int index)
        {
            // Only activates the placeholder; nothing here turns it off again.
            emptyObject[index].SetActive(true);
        }
}
