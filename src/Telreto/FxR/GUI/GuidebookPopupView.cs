/*
 * Drives a guidebook popup with three tabs for the Actor, Weapon and Party item types. Init fills
 * the four caption labels from TextManager, then runs the base PopupView setup. SetCountLabel
 * writes the unlock count for the current type, and SelectButton highlights one tab. The
 * highlighting goes through the nested TabButtons, which swaps each button's sprite name and label
 * colour; the outer SelectButton delays that work by one frame with a coroutine on this component.
 * TabButtons and its ButtonSet entries are plain serializable data filled in the Unity inspector
 * and owned by this view.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// GuidebookPopupView
    /// </summary>
    public class GuidebookPopupView : PopupView
    {
        /// <summary> 図鑑数表示 </summary>
        [SerializeField] private UILabel2 countLabel;
        /// <summary> ボタン </summary>
        [SerializeField] private TabButtons tabButtons;
        /// <summary> 図鑑ラベル </summary>
        [SerializeField] private UILabel2 guidebookLabel;
        /// <summary> キャラクターラベル </summary>
        [SerializeField] private UILabel2 actorLabel;
        /// <summary> 武器ラベル </summary>
        [SerializeField] private UILabel2 weaponLabel;
        /// <summary> パーティラベル </summary>
        [SerializeField] private UILabel2 partyLabel;

        /// <summary> 初期化 </summary>
        public override void Init()
        {
            // Each caption is optional: a label left unassigned in the inspector is skipped
            // instead of throwing.
            if (this.guidebookLabel != null)
            {
                this.guidebookLabel.text = TextManager.Instance["Guidebook.GuidebookLabel"];
            }
            if (this.actorLabel != null)
            {
                this.actorLabel.text = TextManager.Instance["Guidebook.ActorLabel"];
            }
            if (this.weaponLabel != null)
            {
                this.weaponLabel.text = TextManager.Instance["Guidebook.WeaponLabel"];
            }
            if (this.partyLabel != null)
            {
                this.partyLabel.text = TextManager.Instance["Guidebook.PartyLabel"];
            }
            // The captions are written before the base PopupView Init runs, so they are already in
            // place while the base setup executes.
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// ボタン選択
        /// </summary>
        /// <param name="type"></param>
        public void SelectButton(GuidebookListController.GuidebookItemType type)
        {
            // The coroutine runs on this MonoBehaviour, so Unity stops it if the popup is
            // destroyed or deactivated before the next frame, and the tabs then keep their
            // previous look.
            base.StartCoroutine(this.SelectButtonCoroutine(type));
        }

        /// <summary>
        /// ボタン選択
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private IEnumerator SelectButtonCoroutine(GuidebookListController.GuidebookItemType type)
        {
            // In Unity, yielding a plain value resumes on the next frame, so the tab highlight
            // appears one frame after SelectButton is called.
            yield return 1;
            this.tabButtons.SelectButton(type);
            yield break;
        }

        /// <summary>
        /// 図鑑ラベル
        /// </summary>
        /// <param name="counted">開放数</param>
        /// <param name="maxsize">全体数</param>
        public void SetCountLabel(int counted, int maxsize, GuidebookListController.GuidebookItemType type)
        {
            // Party shows only the total. For example, counted 3 and maxsize 10 give "10" for
            // Party and "3/10" for Actor or Weapon.
            if (type == GuidebookListController.GuidebookItemType.Party)
            {
                this.countLabel.text = string.Format("{0}", maxsize);
            }
            else
            {
                this.countLabel.text = string.Format("{0}/{1}", counted, maxsize);
            }
        }

        /// <summary>
        /// ボタン
        /// </summary>
        [Serializable]
        private class TabButtons
        {
            /// <summary> キャラクターボタン </summary>
            [SerializeField] private ButtonSet characterButton;
            /// <summary> 武器ボタン </summary>
            [SerializeField] private ButtonSet weaponButton;
            /// <summary> パーティボタン </summary>
            [SerializeField] private ButtonSet partyButton;
            /// <summary> 選択色 </summary>
            [SerializeField] private Color selectedLabel;
            /// <summary> 非選択色 </summary>
            [SerializeField] private Color deselectedLabel;

            /// <summary>
            /// ボタン選択
            /// </summary>
            /// <param name="type"></param>
            public void SelectButton(GuidebookListController.GuidebookItemType type)
            {
                // At most one of the three tabs matches the given type; it gets the on sprite and
                // the selected colour, and the others get the off sprite and the deselected
                // colour. A type other than these three leaves every tab off.
                this.characterButton.button.spriteName = ButtonEnable(type == GuidebookListController.GuidebookItemType.Actor);
                this.characterButton.label.color = LabelColorEnable(type == GuidebookListController.GuidebookItemType.Actor);

                this.weaponButton.button.spriteName = ButtonEnable(type == GuidebookListController.GuidebookItemType.Weapon);
                this.weaponButton.label.color = LabelColorEnable(type == GuidebookListController.GuidebookItemType.Weapon);

                this.partyButton.button.spriteName = ButtonEnable(type == GuidebookListController.GuidebookItemType.Party);
                this.partyButton.label.color = LabelColorEnable(type == GuidebookListController.GuidebookItemType.Party);
            }

            /// <summary>
            /// ボタン選択
            /// </summary>
            /// <param name="enable"></param>
            /// <returns></returns>
            private string ButtonEnable(bool enable)
            {
                if (enable)
                {
                    return "common_tap_on";
                }
                return "common_tap_off";
            }

            /// <summary>
            /// ラベル選択
            /// </summary>
            /// <param name="enable"></param>
            /// <returns></returns>
            private Color LabelColorEnable(bool enable)
            {
                // Both colours come from serialized fields, so they are set per prefab in the
                // inspector rather than in code.
                if (enable)
                {
                    return this.selectedLabel;
                }
                return this.deselectedLabel;
            }

            /// <summary>
            /// セレクタセット
            /// </summary>
            [Serializable]
            private class ButtonSet
            {
                /// <summary>
                /// The fields are public so that TabButtons can set the sprite name and label
                /// colour directly.
                /// </summary>
                [SerializeField]
                public UISprite button;
                [SerializeField]
                public UILabel2 label;
            }
        }
    }
}
