/*
 * Present-box picker: a list of TreasureBox entries sharing two atlases and one ColorSet. Init
 * runs first, since each box builds its SpriteScaler wrappers and copies its colors there. Opening
 * a box swaps in the open box sprite and picks an award icon from the common atlas or, for item
 * awards, the main atlas. Icon and label are then colored by whether the player selected that box.
 * DisableAllBoxCollider stops clicks on every box, and DisableTreasure dims a single one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentGotchaView : ViewBase
    {
        [SerializeField] private List<TreasureBox> treasures;
        [SerializeField] private UIAtlas commonAtlas;
        [SerializeField] private UIAtlas mainAtlas;
        [SerializeField] private ColorSet colorSet;

        public override void Init()
        {
            base.Init();
            foreach (var x in treasures)
                x.Init(commonAtlas, mainAtlas, colorSet);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void DisableAllBoxCollider()
        {
            foreach (var t in treasures)
            {
                t.DisableCollider();
            }
        }

        public void OpenTreasure(int index, AwardTypeEnum type, int amount, bool selected)
        {
            // An index at or past the end only logs "OutOfBound"; nothing opens.
            if (index < treasures.Count)
            {
                treasures[index].OpenTreasure(type, amount, selected);
            }
            else
            {
                Debug.Log("OutOfBound");
            }
        }

        public void DisableTreasure(int index)
        {
            treasures[index].DisableBox();
        }

        /// <summary>
        /// One box's sprites and colors, serialized inline in the view's inspector list.
        /// </summary>
        [Serializable]
        public class TreasureBox
        {
            [SerializeField] private BoxCollider boxCollider;
            [SerializeField] private UISprite treasureBox;
            [SerializeField] private UISprite awardIcon;
            [SerializeField] private UILabel2 awardLabel;
            [SerializeField] private UISprite labelBackground;
            [SerializeField] private UISprite mainAtlasIcon;
            [SerializeField] private UISprite shadow;

            /// <summary>
            /// Optional object shown when the box opens; null is allowed.
            /// </summary>
            [SerializeField] private GameObject opened; 
            
            /// <summary>
            /// Created in Init and used by OpenTreasure, so Init comes first.
            /// </summary>
            private SpriteScaler _treasureBoxSprite;
            private SpriteScaler _awardIcon;
            private SpriteScaler _awardItemIcon;
            private Color selectedColor;
            private Color unselectedLabelColor;
            private Color selectedOutlineColor;
            private Color unselectedOutlineColor;
            private Color unselected;
            private Color unselectedItemColor;

            /// <summary>
            /// Sets up sprites only; the color fields keep their default values unless the
            /// three-argument form copies them from a ColorSet.
            /// </summary>
            public void Init(UIAtlas commonAtlas, UIAtlas mainAtlas)
            {
                _treasureBoxSprite = new SpriteScaler(treasureBox, commonAtlas);
                _awardIcon = new SpriteScaler(awardIcon, commonAtlas);
                _awardItemIcon = new SpriteScaler(mainAtlasIcon, mainAtlas);
            }

            public void Init(UIAtlas commonAtlas, UIAtlas mainAtlas, ColorSet colorSet)
            {
                Init(commonAtlas, mainAtlas);
                selectedColor = colorSet.SelectedColor;
                unselectedLabelColor = colorSet.UnselectedColor;
                selectedOutlineColor = colorSet.SelectedOutlineColor;
                unselectedOutlineColor = colorSet.UnSelectedOutlineColor;
                unselectedItemColor = colorSet.UnSelectedItemColor;
                unselected = colorSet.UnselectedBoxColor;
            }

            public void DisableCollider()
            {
                boxCollider.enabled = false;
            }

            public void OpenTreasure(AwardTypeEnum type, int amount, bool selected)
            {
                if(opened != null)
                    opened.SetActive(true);
                _treasureBoxSprite.SetSprite("Present_Box_Open", true);

                if (mainAtlasIcon != null)
                {
                    // Selected boxes use selectedColor for icons and label text. Unselected ones
                    // use unselectedItemColor for icons and unselectedLabelColor for text.
                    mainAtlasIcon.color = selected ? selectedColor : unselectedItemColor;
                }

                if (awardIcon != null)
                {
                    awardIcon.color = selected ? selectedColor : unselectedItemColor;
                    // For the five item awards Match gives null, and that null is passed on as the
                    // sprite name.
                    _awardIcon.SetSprite(Match(type));
                }

                if (labelBackground != null)
                {
                    // The label background shows only on the selected box.
                    labelBackground.enabled = selected;
                }

                if (awardLabel != null)
                {
                    // Amount 5 produces the type text, a space, "5", then the unit text with no
                    // space before it.
                    awardLabel.text = string.Format("{0} {1}{2}", EnumToText.AwardTypeToString(type), amount.ToString(), EnumToText.EaTypeToString(type));

                    awardLabel.color = selected ? selectedColor : unselectedLabelColor;
                    awardLabel.effectColor = selected ? selectedOutlineColor : unselectedOutlineColor;
                }

                // Match returns null only for the five item awards. For those, the main-atlas icon
                // gets MatchItem's sprite. For every other type, SetSprite is called with no name.
                if(Match(type) == null) _awardItemIcon.SetSprite(MatchItem(type));
                else _awardItemIcon.SetSprite();
            }

            public void DisableBox()
            {
                // Tints the box with the ColorSet's unselected box color and hides its shadow.
                treasureBox.color = unselected;

                shadow.enabled = false;
            }

            private string Match(AwardTypeEnum what)
            {
                switch (what)
                {
                    case AwardTypeEnum.Ap:
                        return "common_ap";
                    case AwardTypeEnum.Cash:
                        return "common_crystal";
                    case AwardTypeEnum.Money:
                        return "common_ruby";
                    case AwardTypeEnum.Berserk:
                    case AwardTypeEnum.Revival:
                    case AwardTypeEnum.Shield:
                    case AwardTypeEnum.Rubyplus:
                    case AwardTypeEnum.Magnet:
                        return null;
                    case AwardTypeEnum.Gotcha_ticket:
                        return "pop_icon_ticket";
                    case AwardTypeEnum.Gotcha_Mileage:
                        return "mileage_gotcha_button_icon";
                    // Types not listed fall back to the ruby icon.
                    default:
                        return "common_ruby";
                }
            }

            private string MatchItem(AwardTypeEnum what)
            {
                // Through OpenTreasure this sees only the five types that Match maps to null, each
                // listed here, so the default is not reached that way.
                switch (what)
                {
                    case AwardTypeEnum.Berserk:
                        return "shop_berserk";
                    case AwardTypeEnum.Revival:
                        return "shop_resurrection";
                    case AwardTypeEnum.Shield:
                        return "shop_shield";
                    case AwardTypeEnum.Rubyplus:
                        return "shop_rubyplus";
                    case AwardTypeEnum.Magnet:
                        return "shop_magnet";
                    default:
                        return "shop_berserk";
                }
            }
        }

        /// <summary>
        /// Inspector colors copied into each TreasureBox: UnselectedColor feeds the label text,
        /// UnselectedBoxColor the dimmed box and UnSelectedItemColor the icons.
        /// </summary>
        [Serializable]
        public class ColorSet
        {
            [SerializeField] private Color selectedColor;
            [SerializeField] private Color unselectedColor;
            [SerializeField] private Color selectedOutlineColor;
            [SerializeField] private Color unselectedOutlineColor;
            [SerializeField] private Color unselectedBoxColor;
            [SerializeField] private Color unselectedItemColor;
            
            public Color SelectedColor { get { return selectedColor; } }
            public Color UnselectedColor { get { return unselectedColor; } }
            public Color SelectedOutlineColor { get { return selectedOutlineColor; } }
            public Color UnSelectedOutlineColor { get { return unselectedOutlineColor; } }
            public Color UnselectedBoxColor { get { return unselectedBoxColor; } } 
            public Color UnSelectedItemColor { get { return unselectedItemColor; } }
        }
    }
}
