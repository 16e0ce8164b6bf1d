/*
 * Fills a gotcha screen's labels: inventory counts, localized captions, mileage progress with a
 * badge, and summon-stone counts read from FxRPlayerPrefs. Init sets every label once, then
 * subscribes SetInfoChange to UserDataChangedEvent so later user-data changes redraw the inventory
 * counts, mileage and stone counts. OnDestroy removes that same handler. All data comes from
 * ModelManager.Instance storages and TextManager.Instance lookups, so both must be ready before
 * Init runs.
 */
using UnityEngine;
using System;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class GotchaNewView : ViewBase
    {
        #region InspectorMember
        /// <summary>
        /// Inven_characters and Inven_weapons show "count/max" text for actors and weapons, written
        /// by SetInvenPreviews.
        /// </summary>
        [SerializeField]
        UILabel2 Inven_characters;
        [SerializeField]
        UILabel2 Inven_weapons;
        [SerializeField]
        public UILabel2 StoneShopLabel;
        /// <summary>
        /// Filled by SetMileageSlider: the label gets the formatted value/target text and the
        /// slider gets the value/target ratio.
        /// </summary>
        [SerializeField] UILabel2 mileageLabel;
        [SerializeField] UISlider mileageSlider;
        [SerializeField]
        GameObject CouponBtn;
        [SerializeField]
        UILabel2 CouponBtnLabel;

        [SerializeField]
        public UILabel2 StoneHighCount;
        [SerializeField]
        public UILabel2 StoneLowCount;

        [SerializeField]
        public UILabel2 StoneHighInfoTitle;
        [SerializeField]
        public UILabel2 StoneLowInfoTitle;

        [SerializeField]
        public UILabel2 StoneHighInfo_C;
        [SerializeField]
        public UILabel2 StoneHighName_C;
        [SerializeField]
        public UILabel2 StoneHighInfo_W;
        [SerializeField]
        public UILabel2 StoneHighName_W;

        [SerializeField]
        public UILabel2 StoneLowInfo_C;
        [SerializeField]
        public UILabel2 StoneLowName_C;
        [SerializeField]
        public UILabel2 StoneLowInfo_W;
        [SerializeField]
        public UILabel2 StoneLowName_W;

        [SerializeField]
        public UILabel2 MileageInfoText;     
        [SerializeField]
        public UILabel2 MileageAddInfoText1;
        [SerializeField]
        public UILabel2 MileageAddInfoText2;
        /// <summary>
        /// Badge is visible only while stored mileage has reached its maximum; BadgeLabel then
        /// shows how many whole maximums the mileage covers.
        /// </summary>
        [SerializeField]
        GameObject Badge;
        [SerializeField]
        UILabel2 BadgeLabel;
        #endregion

        public override void Init()
        {
            base.Init();
            SetInvenPreviews();

            StoneShopLabel.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.Ticket"];
            // First mileage draw from the current storage values; later redraws come through
            // SetInfoChange.
            SetMileageSlider(ModelManager.Instance.GotchaStorage.GotchaMileage, ModelManager.Instance.GotchaStorage.GotchaMileageMax);
            CouponBtnLabel.text = TextManager.Instance["Shop.StableLabels.Coupon"];
            // Debug builds always show the coupon button; release builds follow the showCoupon
            // setting.
            if (Debug.isDebugBuild)
            {
                CouponBtn.SetActive(true);
            }
            else
            {
                CouponBtn.SetActive(ModelManager.Instance.SettingStorage.showCoupon);
            }
            StoneHighInfoTitle.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SpecialGotcha"];
            StoneLowInfoTitle.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.RubyGotcha"];
            StoneHighInfo_C.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SpecialGotchaCharacterLabel"];
            StoneHighName_C.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SpecialGotchaCharacter"];
            StoneHighInfo_W.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SpecialGotchaWeaponLabel"];
            StoneHighName_W.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SpecialGotchaWeapon"];
            StoneLowInfo_C.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SpecialGotchaCharacterLabel"];
            StoneLowName_C.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.RubylGotchaCharacter"];
            StoneLowInfo_W.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SpecialGotchaWeaponLabel"];
            StoneLowName_W.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.RubyGotchaWeapon"];


            MileageInfoText.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.MileageGotchaInfo"];
            MileageAddInfoText1.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.MileageGotchaInfo2"];
            MileageAddInfoText2.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.MileageGotchaInfo2"];

            // Stone counts are set after the fixed captions; a label whose FxRPlayerPrefs key is
            // missing keeps its scene text.
            SetStoneCount();


            // The handler is added last, after every label has a first value, and only when
            // UserDataStorage exists; OnDestroy must remove the same delegate or the storage keeps
            // calling back into this destroyed view.
            if (ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.UserDataChangedEvent += SetInfoChange;
            }
        }

        protected override void OnDestroy()
        {
            if (ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= SetInfoChange;
            }
        }

        public void OnInventoryChanged()
        {
        }

        /// <summary>
        /// Redraws only the data-driven labels; the captions set in Init are not touched here.
        /// </summary>
        public void SetInfoChange()
        {
            SetInvenPreviews();
            SetMileageSlider(ModelManager.Instance.GotchaStorage.GotchaMileage, ModelManager.Instance.GotchaStorage.GotchaMileageMax);
            SetStoneCount();
        }

        public void SetInvenPreviews()
        {
            // Without InventoryStorage both labels keep their previous text.
            if (ModelManager.Instance.InventoryStorage != null)
            {
                InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
                Inven_characters.text = string.Format("{0}/{1}", inventoryStorage.Actors.Count, inventoryStorage.MaxActor);
                Inven_weapons.text = string.Format("{0}/{1}", inventoryStorage.Weapons.Count, inventoryStorage.MaxWeapon);
            }
        }

        public void SetMileageSlider(int value, int target)
        {
            // Float division gives the fill ratio: 30 of 100 gives 0.3.
            mileageSlider.sliderValue = (float)value / (float)target;
            mileageLabel.text = String.Format(TextManager.Instance["Gotcha.StableLabels.Gotcha.MileageGotcha"], value, target);
            
            // The badge test reads GotchaStorage directly rather than the value and target
            // arguments.
            if(ModelManager.Instance.GotchaStorage.GotchaMileage >= ModelManager.Instance.GotchaStorage.GotchaMileageMax)
            {
                Badge.SetActive(true);
                // Integer division counts whole maximums: mileage 250 with a maximum of 100 shows
                // "2".
                BadgeLabel.text = (ModelManager.Instance.GotchaStorage.GotchaMileage / ModelManager.Instance.GotchaStorage.GotchaMileageMax).ToString();
            }
            else
            {
                Badge.SetActive(false);
                BadgeLabel.text = "0";
            }
        }

        public void SetStoneCount()
        {
            // The Gold key feeds the high stone label and the Ruby key the low one; each label is
            // set only when its key exists.
            if(FxRPlayerPrefs.HasKey("SummonStone_Gold"))
            {      
                StoneHighCount.text = FxRPlayerPrefs.GetInt("SummonStone_Gold").ToString();
            }            

            if (FxRPlayerPrefs.HasKey("SummonStone_Ruby"))
            {
                StoneLowCount.text = FxRPlayerPrefs.GetInt("SummonStone_Ruby").ToString();
            }
        }


    }
}
