/*
 * Drives the gotcha board screen: captions, inventory and ticket counts, the refresh countdown,
 * refresh price and button choice, mileage progress and summon-stone counts, plus the selection
 * animation across the controller's boards. Init caches the view's controller as GotchaController,
 * sets first values, then subscribes to inventory, refresh-timer and user-data events that
 * OnDestroy unsubscribes with the same checks. StartBlinkAnimation blocks touches with an overlay
 * popup and runs a coroutine that cycles highlights across boards, settles on the model's board,
 * animates its cell and raises GotchaAnimationEnd. Two serialized nested classes group the fixed
 * captions and the stone-count labels.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class GotchaView : ViewBase
    {
        #region InspectorMember
        [SerializeField] UILabel2 mileageLabel;
        [SerializeField] UISlider mileageSlider;
        [SerializeField] UILabel2 YGLabel;
        [SerializeField] UILabel2 refreshPrice;
        [SerializeField] UILabel2 refreshPrice2;
        [SerializeField] UILabel2 characters;
        [SerializeField] UILabel2 weapons;
        [SerializeField] UILabel2 tickets;
        [SerializeField] UILabel2 timecheck;
        [SerializeField]
        GameObject refreshBtn;
        [SerializeField]
        GameObject refreshBtn2;
        [SerializeField]
        GameObject CouponBtn;
        [SerializeField]
        UILabel2 CouponBtnLabel;

        SpriteScaler premiumPriceIcon;
        [SerializeField]
        UIAtlas mainAtlas;
        /// <summary>
        /// Popup path opened by StartBlinkAnimation as an overlay that blocks input while the
        /// animation runs.
        /// </summary>
        [SerializeField]
        string TouchBlockerPath;
        [SerializeField]
        StableLabels stableLabels;

        [SerializeField]
        public StableLabelsSummonStone stableLabelsSm;
        #endregion

        /// <summary>
        /// 갓챠 컨트롤러
        /// </summary>
        GotchaController gotchaController;
        /// <summary>
        /// 갓챠의 연출등의 이벤트
        /// </summary>
        public event Action GotchaAnimationEnd;


        public override void Init()
        {
            base.Init();
            // Captions are filled before data-driven labels; stableLabelsSm.SetDefaultLabels also
            // fills the stone counts through UpdateLabels.
            stableLabels.SetDefaultLabels();
            stableLabelsSm.SetDefaultLabels();

            ButtonDefault();

            // The as cast yields null when the controller is not a GotchaController; the blink
            // coroutine dereferences gotchaController, so the controller must be of that type.
            gotchaController = controller as GotchaController;
            SetInvenPreviews();
            SetGotchaPrice();

            // Each storage is subscribed only if present; OnDestroy repeats the same null checks
            // and handlers so a destroyed view is not called back.
            if (ModelManager.Instance.InventoryStorage != null)
            {
                ModelManager.Instance.InventoryStorage.InventoryChangedForSlot += OnInventoryChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForWeapon += OnInventoryChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForActor += OnInventoryChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForMaxSize += OnInventoryChanged;
            }

            if (ModelManager.Instance.GotchaStorage != null)
            {
                ModelManager.Instance.GotchaStorage.GotchaRefreshTimeChanged += OnRefreshTimeChanged;
            }

            if (ModelManager.Instance.UserDataStorage != null)
            {
                // SetGotchaPrice is the user-data handler, so any user-data change also redraws
                // the refresh buttons, mileage and stone counts.
                ModelManager.Instance.UserDataStorage.UserDataChangedEvent += SetGotchaPrice;
            }

            // Here the coupon button follows only the showCoupon setting, with no debug-build
            // override.
            CouponBtn.SetActive(ModelManager.Instance.SettingStorage.showCoupon);
        }

        protected override void OnDestroy()
        {
            if(ModelManager.Instance.InventoryStorage != null)
            {
                ModelManager.Instance.InventoryStorage.InventoryChangedForSlot -= OnInventoryChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForWeapon -= OnInventoryChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForActor -= OnInventoryChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForMaxSize -= OnInventoryChanged;
            }

            if(ModelManager.Instance.GotchaStorage != null)
            {
                ModelManager.Instance.GotchaStorage.GotchaRefreshTimeChanged -= OnRefreshTimeChanged;
            }

            if (ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= SetGotchaPrice;
            }
        }

        public void OnInventoryChanged()
        {
        }

        private void ButtonDefault()
        {
        }

        public void ButtonSetting(string buttonType)
        {
        }

        /// <summary>
        /// Runs on each GotchaRefreshTimeChanged and redraws only the countdown.
        /// </summary>
        public void OnRefreshTimeChanged()
        {
            SetTimePreview();
        }

        public void SetInvenPreviews()
        {
            if (ModelManager.Instance.InventoryStorage != null)
            {
                InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
                characters.text = string.Format("{0}/{1}", inventoryStorage.Actors.Count, inventoryStorage.MaxActor);
                weapons.text = string.Format("{0}/{1}", inventoryStorage.Weapons.Count, inventoryStorage.MaxWeapon);
            }

            if(ModelManager.Instance.UserDataStorage != null)
            {
                // Count and localized suffix are joined with no space between them.
                tickets.text = string.Format("{0}{1}", ModelManager.Instance.UserDataStorage.GotchaTicket, TextManager.Instance["Gotcha.TicketNum"]);
            }
        }

        private void SetTimePreview()
        {
            if (ModelManager.Instance.GotchaStorage != null)
            {
                // The cast to int truncates any fraction of a second.
                int time = (int)ModelManager.Instance.GotchaStorage.GotchaRefreshTimer;

                // Negative remaining time shows "00:00".
                if (time < 0)
                {
                    timecheck.text = String.Format("{0:00}:{1:00}", 0, 0);
                }
                else
                {
                    // Hours are discarded and only minutes and seconds are shown: 3725 seconds
                    // becomes 125, giving minute 2 and second 5, shown as "02:05".
                    time = time % 3600;
                    int minute = time / 60;
                    time = time % 60;
                    int second = time;

                    timecheck.text = String.Format("{0:00}:{1:00}", minute, second);
                }
            }
        }

        public void SetGotchaPrice()
        {
            // With no GotchaStorage nothing here is drawn, including mileage and stone counts.
            if (ModelManager.Instance.GotchaStorage != null)
            {
                refreshPrice.text = ModelManager.Instance.LocalDataStorage.GetPruductItemPriceToStirng(67);
                // During SHOP tutorial phase 0 the second refresh label shows tutorial text and
                // refreshBtn2 is forced visible whatever the crystal balance.
                if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP && TutorialManager.Instance.currentPhase == 0)
                {
                    refreshPrice2.text = TextManager.Instance["Ingame.Revivaltutorial"];
                    refreshBtn.SetActive(false);
                    refreshBtn2.SetActive(true);
                }
                else
                {
                    refreshPrice2.text = ModelManager.Instance.GotchaStorage.GotchaRefreshPrice.ToString();
                    // Exactly one refresh button is active: refreshBtn while the crystal balance
                    // is below the refresh price, refreshBtn2 once it covers it, so a price of 50
                    // with 50 crystals shows refreshBtn2.
                    if (OfflineManager.Instance.Crystal < ModelManager.Instance.GotchaStorage.GotchaRefreshPrice)
                    {                       
                        refreshBtn.SetActive(true);
                        refreshBtn2.SetActive(false);
                    }
                    else
                    {
                        refreshBtn.SetActive(false);
                        refreshBtn2.SetActive(true);
                    }
                }
                SetMileageSlider(ModelManager.Instance.GotchaStorage.GotchaMileage, ModelManager.Instance.GotchaStorage.GotchaMileageMax);
                // Stone counts are redrawn here, which is how user-data changes reach them.
                stableLabelsSm.UpdateLabels();
                CouponBtnLabel.text = TextManager.Instance["Shop.StableLabels.Coupon"];
                YGLabel.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.YGGotcha"];
            }
        }

        public void SetMileageSlider(int value, int target)
        {
            // Float division gives the fill ratio: 40 of 100 gives 0.4.
            mileageSlider.sliderValue = (float)value / (float)target;
            // Only exact equality shows the max caption; a value above target falls through to the
            // formatted value/target text.
            if (value == target)
            {
                mileageLabel.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.MileageGotchaMax"];
            }
            else
            {
                mileageLabel.text = String.Format(TextManager.Instance["Gotcha.StableLabels.Gotcha.MileageGotcha"], value, target);
            }
        }

        #region LightScriptAnimator
        public void StartBlinkAnimation(GotchaModel modelToUse, string gotchaType)
        {
            // The touch blocker opens before the coroutine starts so input stays blocked for the
            // whole animation; the coroutine closes it after its final wait.
            GUIController.Instance.OpenEntityPopup(TouchBlockerPath, new PopupEntityMetaData() { isOverlayPanel = true });
            StartCoroutine(DoBlinkAnimationCoroutine(modelToUse, gotchaType));
        }

        System.Collections.IEnumerator DoBlinkAnimationCoroutine(GotchaModel modelToUse, string gotchaType)
        {
            GotchaBoardController targetBoard = null;

            // IndexOnBoard picks the cell to animate and Grade picks the board from the
            // controller's list.
            int targetIndex = modelToUse.IndexOnBoard;
            targetBoard = gotchaController.Boards[modelToUse.Grade];

            // Only premium and ticket gotchas play the cycling highlight; every other type goes
            // straight to the final sound and cell animation.
            if (gotchaType.Equals("premium_gotcha") || gotchaType.Equals("ticket_gotcha"))
            {
                if (SoundController.Instance != null)
                {
                    SoundController.Instance.PlayEffect(SoundType.GOTCHA_1);
                }

                // Cycling starts on the board after the target; the start wraps by subtracting 3,
                // so a BoardIndex of 2 starts at 0.
                int blinkIndex = targetBoard.BoardIndex + 1;
                if (blinkIndex > 2)
                {
                    blinkIndex -= 3;
                }

                int times = 8;

                int passed = 0;

                // Each step clears every board's highlight, lights one, waits 0.1 seconds and
                // moves on, wrapping to 0 past the last board. It breaks only when more than 8
                // steps have passed and the lit board is the target by reference, so it ends with
                // the target lit. With three boards in BoardIndex order the target comes up at
                // passed 2, 5, 8 and 11, so the loop stops at 11 after 11 waits, about 1.1
                // seconds.
                while (true)
                {
                    for (int i = 0; i < gotchaController.Boards.Count; ++i)
                    {
                        gotchaController.Boards[i].SetBling(false);
                    }

                    gotchaController.Boards[blinkIndex].SetBling(true);

                    if (passed > times && targetBoard == gotchaController.Boards[blinkIndex])
                    {
                        break;
                    }

                    ++blinkIndex;
                    if (blinkIndex > gotchaController.Boards.Count - 1)
                    {
                        blinkIndex = 0;
                    }

                    yield return new WaitForSeconds(.1f);
                    ++passed;
                }
            }

            if (SoundController.Instance != null)
            {
                SoundController.Instance.PlayEffect(SoundType.GOTCHA_2);
            }

            // The final effect plays on the target board's cell, and the 3-second wait after it
            // keeps touches blocked while it shows.
            targetBoard.StartBlingAnimation(targetIndex, 20);

            yield return new WaitForSeconds(3f);

            // Unblocks touches while keeping tooltips, then clears every highlight before raising
            // GotchaAnimationEnd, so listeners see settled boards.
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            for (int i = 0; i < gotchaController.Boards.Count; ++i)
            {
                gotchaController.Boards[i].SetBling(false);
            }

            // The null check covers a view with no subscribers.
            if (GotchaAnimationEnd != null)
            {
                GotchaAnimationEnd();
            }
        }
        #endregion

        #region Serialized Classes
        /// <summary>
        /// Fixed ticket and refresh captions, filled once by Init through SetDefaultLabels.
        /// </summary>
        [Serializable]
        class StableLabels
        {
            [SerializeField]
            public UILabel2 labelTicket;
            [SerializeField]
            public UILabel2 labelSinceRefresh;
            [SerializeField]
            public UILabel2 labelDefaultRefresh;
            [SerializeField]
            public UILabel2 labelRefreshNow;
            [SerializeField]
            public UILabel2 labelRefreshNow2;

            public void SetDefaultLabels()
            {
                labelTicket.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.Ticket"];
                labelDefaultRefresh.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.DefaultRefresh"];
                labelRefreshNow.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.RefreshNow"];
                labelRefreshNow2.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.RefreshNow2"];
                labelSinceRefresh.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SinceRefresh"];
            }
        }

        /// <summary>
        /// Stone-type captions plus three count labels; the captions are set once, and the counts
        /// are redrawn by UpdateLabels from SetDefaultLabels and from every SetGotchaPrice call.
        /// </summary>
        [Serializable]
        public class StableLabelsSummonStone
        {
            [SerializeField]
            public UILabel2 StoneBuy;
            [SerializeField]
            public UILabel2 StoneHigh;
            [SerializeField]
            public UILabel2 StoneMid;
            [SerializeField]
            public UILabel2 StoneLow;

            [SerializeField]
            public UILabel2 StoneHighCount;
            [SerializeField]
            public UILabel2 StoneMidCount;
            [SerializeField]
            public UILabel2 StoneLowCount;

            public void SetDefaultLabels()
            {
                StoneBuy.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.Ticket"];
                StoneHigh.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SpecialGotcha"];
                StoneMid.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.RandomGotcha"];
                StoneLow.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.RubyGotcha"];

                UpdateLabels();
            }

            public void UpdateLabels()
            {
                // In SHOP tutorial phase 1 the high-stone count shows tutorial text instead of the
                // stored count; the mid and low counts are still updated.
                if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP && TutorialManager.Instance.currentPhase == 1)                
                {
                    StoneHighCount.text = TextManager.Instance["Ingame.Revivaltutorial"];
                }
                else if (FxRPlayerPrefs.HasKey("SummonStone_Gold"))
                {
                    StoneHighCount.text = FxRPlayerPrefs.GetInt("SummonStone_Gold").ToString();
                }

                // A count whose FxRPlayerPrefs key is absent keeps its previous text.
                if (FxRPlayerPrefs.HasKey("SummonStone_Silver"))
                {
                    StoneMidCount.text = FxRPlayerPrefs.GetInt("SummonStone_Silver").ToString();
                }

                if (FxRPlayerPrefs.HasKey("SummonStone_Ruby"))
                {
                    StoneLowCount.text = FxRPlayerPrefs.GetInt("SummonStone_Ruby").ToString();
                }
            }
        }
        #endregion
    }
}
