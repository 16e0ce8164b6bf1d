/*
 * Runs the main shop popup. It fills the static tab labels, keeps the ruby and crystal balances in
 * step with user data, resizes a background behind a special label, and shows an optional event
 * title read from the API cache. Init subscribes OnMoneyRetrieved to the user-data change event
 * and hooks the label's text callback. OnDestroy removes both, so the destroyed view is not called
 * afterwards.
 */
using System;
using System.Collections;
using UnityEngine;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class ShopPopupView : PopupView
    {
        [SerializeField] UILabel2 rubyLabel;
        [SerializeField] UILabel2 crystalLabel;
        [SerializeField] UILabel2 specialLabel;
        [SerializeField] UISlicedSprite specialBackground;

        [SerializeField] GameObject slots;
        [SerializeField] GameObject slots_Package;

        [Serializable]
        class StableLabels
        {
            [SerializeField] public UILabel2 labelRuby;
            [SerializeField] public UILabel2 labelCrystal;
            [SerializeField] public UILabel2 labelCoin;
            [SerializeField] public UILabel2 labelCoupon;
            [SerializeField] public UILabel2 labelPackage;


            public void SetStableLabels()
            {
                labelRuby.text = TextManager.Instance["Shop.StableLabels.Ruby"];
                labelCoin.text = TextManager.Instance["Shop.StableLabels.Coin"];
                labelCrystal.text = TextManager.Instance["Shop.StableLabels.Crystal"];
                labelCoupon.text = TextManager.Instance["Shop.StableLabels.Coupon"];
                labelPackage.text = TextManager.Instance["Shop.StableLabels.Package"];
            }
        }
        [SerializeField] StableLabels stableLabels;

        [SerializeField] GameObject couponButton;
        [SerializeField] GameObject eventTitleParent;
        [SerializeField] UILabel2 eventTitle;

        public GameObject Slots
        {
            get
            {
                if (slots != null)
                {
                    return slots;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Like Slots, this returns a real null when the package container is missing or destroyed.
        /// </summary>
        public GameObject Slots_Package
        {
            get
            {
                if (slots_Package != null)
                {
                    return slots_Package;
                }
                else
                {
                    return null;
                }
            }
        }
        public override void Init()
        {
            base.Init();
            stableLabels.SetStableLabels();

            var userData = ModelManager.Instance.UserDataStorage;
            if (userData != null)
            {
                userData.UserDataChangedEvent += OnMoneyRetrieved;
            }

            if (specialLabel != null)
            {
                specialLabel.textChanged = OnSpecialLabelChanged;
            }

            // Called once directly so the balances show before any change event fires.
            OnMoneyRetrieved();

            var cache = ApiManager.Instance.Cache;
            // When config_ui is cached, the event title is shown only for a non-empty shop_title
            // string. If the cached value is not a Hashtable, neither the title nor the coupon
            // button is touched.
            if (cache.ContainsKey("config_ui"))
            {
                var value = cache["config_ui"] as System.Collections.Hashtable;
                if (value != null)
                {
                    var title = value.ContainsKey("shop_title") ? value["shop_title"] as string : null;
                    eventTitleParent.SetActive(!string.IsNullOrEmpty(title));
                    eventTitle.text = title;

                    // The coupon button is hidden here and in the branch without config_ui.
                    couponButton.SetActive(false);
                }
            }
            else
            {
                eventTitleParent.SetActive(false);
                couponButton.SetActive(false);
            }
        }

        public void OnMoneyRetrieved()
        {
            // Skips the update while user data is not loaded.
            if (ModelManager.Instance.UserDataStorage == null)
            {
                return;
            }
            if (rubyLabel != null)
            {
                // The ruby label shows Money and the crystal label shows Cash.
                rubyLabel.text = ModelManager.Instance.UserDataStorage.Money.ToString();
            }
            if (crystalLabel != null)
            {
                crystalLabel.text = ModelManager.Instance.UserDataStorage.Cash.ToString();
            }
        }

        public void OnSpecialLabelChanged(string prev, string text)
        {
            Vector2 relativeSize = specialLabel.relativeSize;
            // Scales the background to the label's scale times its relative size plus one. For
            // example, scale 20 and relative width 3 give 80. The background's own z scale is
            // kept.
            specialBackground.transform.localScale = new Vector3(specialLabel.transform.localScale.x * (relativeSize.x + 1), specialLabel.transform.localScale.y * (relativeSize.y + 1), specialBackground.transform.localScale.z);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Both the manager and its storage are null-checked, so teardown does not throw when
            // either is absent.
            if (ModelManager.Instance != null && ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= OnMoneyRetrieved;
            }

            if (specialLabel != null)
            {
                specialLabel.textChanged = null;
            }
        }
    }
}
