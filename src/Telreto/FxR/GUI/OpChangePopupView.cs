/*
 * Popup for an option change: a currency sprite with a price, and the option list drawn in one of
 * two layouts. SetSkill picks the layout from the number of options. It sets each icon from the
 * lowercased option name and each label from the "Option." text key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class OpChangePopupView : PopupView
    {
        /// <summary>
        /// Currency icon whose sprite name comes from SetSprite.
        /// </summary>
        [SerializeField] private UISprite valuable;

        [SerializeField] private UILabel2 price;

        /// <summary>
        /// Layout used when exactly one option is shown; opInfo1 and opInfo2 together form the
        /// two-option layout.
        /// </summary>
        [SerializeField] private GameObject opInfoOnly;

        [SerializeField] private GameObject opInfo1;
        [SerializeField] private GameObject opInfo2;

        //icon.
        [SerializeField] private UISprite opInfoOnly_icon;

        [SerializeField] private UILabel2 opInfoOnly_name;

        [SerializeField] private UISprite opInfo1_icon;
        [SerializeField] private UILabel2 opInfo1_name;

        [SerializeField] private UISprite opInfo2_icon;
        [SerializeField] private UILabel2 opInfo2_name;

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetSprite(string spriteName)
        {
            valuable.spriteName = spriteName;
        }

        public void SetPrice(float price)
        {
            // Uses default number formatting: 150 gives "x 150", 2.5 gives "x 2.5".
            this.price.text = string.Format("x {0}", price);
        }

        public void  SetSkill(List<string> op)
        {
            // One option shows only the single layout and two show both rows. Any other count,
            // including 0 or 3, hides all three.
            if (op.Count == 1)
            {
                opInfo1.SetActive(false);
                opInfo2.SetActive(false);
                opInfoOnly.SetActive(true);

                // The icon name lowercases the option, but the text key keeps its case. "Fire"
                // looks up "Option.Fire" and uses sprite "pop_gotcha_icon_option_fire".
                opInfoOnly_icon.spriteName = "pop_gotcha_icon_option_" + op[0].ToLower();
                opInfoOnly_name.text = TextManager.Instance["Option." + op[0]];
            }

            else if (op.Count == 2)
            {
                opInfo1.SetActive(true);
                opInfo2.SetActive(true);
                opInfoOnly.SetActive(false);

                opInfo1_icon.spriteName = "pop_gotcha_icon_option_" + op[0].ToLower();
                opInfo1_name.text = TextManager.Instance["Option."+ op[0]];

                opInfo2_icon.spriteName = "pop_gotcha_icon_option_" + op[1].ToLower();
                opInfo2_name.text = TextManager.Instance["Option." + op[1]];
            }
            else
            {
                opInfo1.SetActive(false);
                opInfo2.SetActive(false);
                opInfoOnly.SetActive(false);
            }
        }
    }
}
