/*
 * Fills and shows a popup that offers a revival item after game over or a berserk item after time
 * over. SetGameOver and SetTimeOver write into the same title, description and count labels and
 * swap the visible icon, then show or hide parentRoot. When shown, each starts a countdown on a
 * progress bar that runs on real time and is skipped during tutorials. For game over it also picks
 * a revival product, the crystal one if the player can afford it and otherwise the direct-payment
 * one, and exposes it through CurProductInfo. Init hides the panel and OnDestroy stops tweens on
 * the bar.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
    public class ItemView : PopupView
    {
        [SerializeField]
        private GameObject parentRoot;

        [SerializeField]
        private tk2dSprite resurrectionIcon;

        [SerializeField]
        private tk2dSprite berserkIcon;

        [SerializeField]
        private EasyFontTextMesh situationTitle;

        [SerializeField]
        private EasyFontTextMesh infoTitle;

        [SerializeField]
        private EasyFontTextMesh infoDescription;

        [SerializeField]
        private EasyFontTextMesh infoTitle2;

        [SerializeField]
        private EasyFontTextMesh infoDescription2;

        [SerializeField]
        private EasyFontTextMesh buttonTitle;

        [SerializeField]
        private EasyFontTextMesh buttonTitle2;

        [SerializeField]
        private tk2dSprite buttonIcon2;

        [SerializeField]
        private tk2dUIProgressBar timeLeft;

        [SerializeField]
        private EasyFontTextMesh count;

        [SerializeField]
        private tk2dSlicedSprite buttonSprite;

        [SerializeField]
        private GameObject icon2;

        [SerializeField]
        private GameObject icon3;

        /// <summary>
        /// Set only when SetGameOver is shown with buttonTitle2 assigned; otherwise it keeps its
        /// earlier value, or null.
        /// </summary>
        private ShopStorage.ProductInfo curProductInfo;

        /// <summary>
        /// Checked once when the coroutine starts. If true, the countdown waits a single frame
        /// before resetting the bar.
        /// </summary>
        private bool isPauseAnimationCoroution;
        /// <summary>
        /// Written by SetGameOver only; SetTimeOver leaves it unchanged.
        /// </summary>
        private bool isEnableButton = true;

        public bool IsEnableButton
        {
            get
            {
                return isEnableButton;
            }
            set
            {
                isEnableButton = value;
            }
        }

        public ShopStorage.ProductInfo CurProductInfo
        {
            get
            {
                return curProductInfo;
            }
        }

        public bool IsPauseAnimationCoroution
        {
            get
            {
                return isPauseAnimationCoroution;
            }
            set
            {
                isPauseAnimationCoroution = value;
            }
        }

        /// <summary>
        /// The panel starts hidden until SetGameOver or SetTimeOver shows it.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (parentRoot != null)
            {
                parentRoot.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (timeLeft != null)
            {
                // Stops any HOTween tweens that target the bar, so none keep running against a
                // destroyed object.
                HOTween.Kill(timeLeft);
            }
        }

        /// <summary>
        /// isEnableButton sets both the label and the sprite: true gives the ItemUse text with the
        /// normal sprite, false gives a blank label with the gray sprite. show controls visibility,
        /// product selection and the countdown.
        /// </summary>
        public void SetGameOver(bool show, float duration, bool isEnableButton)
        {
            this.isEnableButton = isEnableButton;

            if (icon2 != null)
            {
                icon2.SetActive(true);
            }

            if (icon3 != null)
            {
                icon3.SetActive(false);
            }

            if (resurrectionIcon != null)
            {
                resurrectionIcon.gameObject.SetActive(true);
            }

            if (berserkIcon != null)
            {
                berserkIcon.gameObject.SetActive(false);
            }

            if (situationTitle != null)
            {
                situationTitle.Text = TextManager.Instance["Ingame.Info.GameOver"];
            }

            if (infoTitle != null)
            {
                infoTitle.Text = TextManager.Instance["Items.revival2.Name"];
            }

            if (infoDescription != null)
            {
                infoDescription.Text = TextManager.Instance["Items.revival2.Description"];
            }

            if (infoTitle2 != null)
            {
                infoTitle2.Text = TextManager.Instance["Items.revival3.Name"];
            }

            if (infoDescription2 != null)
            {
                infoDescription2.Text = TextManager.Instance["Items.revival3.Description"];
            }

            if (buttonTitle != null)
            {
                if (isEnableButton)
                {
                    buttonTitle.Text = TextManager.Instance["Ingame.ItemUse"];
                }
                else
                {
                    buttonTitle.Text = string.Empty;
                }
            }

            if (buttonSprite != null)
            {
                if (isEnableButton)
                {
                    buttonSprite.SetSprite("pop_itemuse_button");
                }
                else
                {
                    buttonSprite.SetSprite("pop_itemuse_button_gray");
                }
            }

            if (show && buttonTitle2 != null)
            {
                // The product id comes from the ItemController together with the score's
                // RevivalUse count, and it is first looked up as a crystal product.
                string productId = (controller as ItemController).GetProductId(ProductType.SHOP_CRYSTAL, ScoreController.Instance.ScoreModel.RevivalUse);
                curProductInfo = ModelManager.Instance.ShopStorage.RevivalProducts[productId];
                buttonIcon2.gameObject.SetActive(true);

                int crystal = OfflineManager.Instance.Crystal;

                // For example, with 30 crystals and a price of 20 the crystal product is kept and
                // its price shows next to the crystal icon. With 10 crystals the direct-payment
                // product replaces it and its price shows next to pop_icon_cny.
                if (crystal >= curProductInfo.Price)
                {
                    // During the IN_GAME_NORMAL tutorial phase the label shows tutorial text
                    // instead of a price, and both branches use the crystal icon.
                    if (TutorialController.Instance.IsTutorial && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL)
                    {
                        buttonTitle2.Text = TextManager.Instance["Ingame.Revivaltutorial"];

                        if (buttonIcon2 != null)
                        {
                            buttonIcon2.SetSprite("common_crystal");
                        }
                    }
                    else
                    {
                        buttonTitle2.Text = curProductInfo.Price.ToString();

                        if (buttonIcon2 != null)
                        {
                            buttonIcon2.SetSprite("common_crystal");
                        }
                    }
                }
                else
                {
                    productId = (controller as ItemController).GetProductId(ProductType.SHOP_DICRECT_PAYMENT, ScoreController.Instance.ScoreModel.RevivalUse);
                    curProductInfo = ModelManager.Instance.ShopStorage.RevivalProducts[productId];

                    if (TutorialController.Instance.IsTutorial && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL)
                    {
                        buttonTitle2.Text = TextManager.Instance["Ingame.Revivaltutorial"];

                        if (buttonIcon2 != null)
                        {
                            buttonIcon2.SetSprite("common_crystal");
                        }
                    }
                    else
                    {
                        buttonTitle2.Text = curProductInfo.Price.ToString();

                        if (buttonIcon2 != null)
                        {
                            buttonIcon2.SetSprite("pop_icon_cny");
                        }
                    }
                }
            }

            if (count != null)
            {
                // Shows the resurrection items left, read from the game play storage each time
                // this runs.
                count.Text = ModelManager.Instance.GamePlayStorage.ResurrectionItemLeft.ToString();
            }

            if (parentRoot != null)
            {
                parentRoot.SetActive(show);
            }

            if (show)
            {
                AnimateTimeLeft(duration);
            }
        }

        /// <summary>
        /// Unlike SetGameOver, this leaves icon2, icon3, the second labels, the button sprite, the
        /// product and isEnableButton as the last call left them.
        /// </summary>
        public void SetTimeOver(bool show, float duration)
        {
            if (berserkIcon != null)
            {
                berserkIcon.gameObject.SetActive(true);
            }

            if (resurrectionIcon != null)
            {
                resurrectionIcon.gameObject.SetActive(false);
            }

            if (situationTitle != null)
            {
                situationTitle.Text = TextManager.Instance["Ingame.Info.TimeOver"];
            }

            if (infoTitle != null)
            {
                infoTitle.Text = TextManager.Instance["Items.berserk.Name"];
            }

            if (infoDescription != null)
            {
                infoDescription.Text = TextManager.Instance["Items.berserk.Description"];
            }

            if (buttonTitle != null)
            {
                buttonTitle.Text = TextManager.Instance["Ingame.ItemUse"];
            }

            if (count != null)
            {
                count.Text = ModelManager.Instance.GamePlayStorage.BerserkItmeLeft.ToString();
            }

            if (parentRoot != null)
            {
                parentRoot.SetActive(show);
            }

            if (show)
            {
                AnimateTimeLeft(duration);
            }
        }

        private void AnimateTimeLeft(float duration)
        {
            // In a tutorial no countdown starts, so the bar keeps the value it had before.
            if (TutorialController.Instance.IsTutorial)
            {
                return;
            }

            StartCoroutine(AnimateTimeLeftCoroutine(duration));
        }

        /// <summary>
        /// The bar falls linearly from 1 toward 0 over duration seconds. For example, with a
        /// duration of 10, after 2.5 seconds the value is 0.75.
        /// </summary>
        private IEnumerator AnimateTimeLeftCoroutine(float duration)
        {
            if (isPauseAnimationCoroution)
            {
                // Any non-special yielded value waits one frame only; it does not keep waiting
                // while the flag stays true.
                yield return 1F;
            }

            if (timeLeft != null)
            {
                timeLeft.Value = 1F;
            }

            float realTimePassed = 0F;
            // realtimeSinceStartup ignores Time.timeScale, so the bar still moves while gameplay
            // time is scaled or paused.
            float previousRealTime = Time.realtimeSinceStartup;

            // With a duration of zero or less the loop never runs and the bar stays at 1. On the
            // last pass realTimePassed can exceed duration, so the value written may dip just
            // below zero.
            while (realTimePassed < duration)
            {
                realTimePassed += Time.realtimeSinceStartup - previousRealTime;
                previousRealTime = Time.realtimeSinceStartup;

                if (timeLeft != null)
                {
                    timeLeft.Value = 1F - (realTimePassed / duration);
                }

                yield return 1F;
            }
        }
    }
}
