/*
 * Runs the pre-game ready popup: it shows item counts and money from the model storages,
 * highlights the chosen shop or upgrade item, previews a hero or a friend's slot with its attack,
 * speed, ranks and option icons, and shows party bonus progress. Init subscribes to the item and
 * user-data change events, caches the friend and inventory list panels, resets the party display
 * and fills the labels once. SetPreviewActor stores slotToUse, which ShowHero, SetActiveHero and
 * OnDestroy then read. SetPartyInfo records the party type and the owned members in
 * subPartyMembers, and CheckFriendParty must come after it, testing each key in SubPartyList
 * against those members plus a friend's hero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Telreto.FxR.GUI
{
    public class ReadyPopupView : PopupView
    {
        /// <summary>
        /// Shows the user's money, written by OnMoneyRetrieved, which skips it when it is
        /// unassigned.
        /// </summary>
        [SerializeField]
        private UILabel2 rubyLabel;
        [SerializeField]
        private UILabel2 priceLabel;
        /// <summary>
        /// Count labels for the carried items, refreshed from ItemStorage by OnItemsChanged.
        /// </summary>
        [SerializeField]
        private UILabel2 berserkAmount;
        [SerializeField]
        private UILabel2 revivalAmount;
        [SerializeField]
        private UILabel2 shieldAmount;
        [SerializeField]
        private UILabel2 rubyplusAmount;
        [SerializeField]
        private UILabel2 magnetAmount;
        [SerializeField]
        private UILabel2 itemName;
        [SerializeField]
        private UILabel2 itemDescription;
        [SerializeField]
        private UILabel2 itemBuyLabel;
        /// <summary>
        /// One ring per ShopItemType, indexed by the enum value, so the list order must be BERSERK,
        /// REVIVAL, SHIELD, RUBYPLUS, MAGNET.
        /// </summary>
        [SerializeField]
        private List<UISprite> selectedRings;
        /// <summary>
        /// One ring per UpgradeItemType, indexed Time, Ruby, Score; UpgradeAmount and
        /// UpgradeAmountLv use the same order.
        /// </summary>
        [SerializeField]
        private List<UISprite> selectedUpgradeRings;
        [SerializeField]
        private List<UILabel2> UpgradeAmount;
        [SerializeField]
        private List<UILabel2> UpgradeAmountLv;
        /// <summary>
        /// Local position for the previewed hero; its z, truncated, is also added to the parent's
        /// truncated local z to form the int argument passed to ShowHero.
        /// </summary>
        [SerializeField]
        private Vector3 heroPosition;
        [SerializeField]
        private UILabel2 damage;
        [SerializeField]
        private UILabel2 attackSpeed;
        /// <summary>
        /// Option icon slots that SetSkillInfo fills in order; slots after the last placed option
        /// are hidden.
        /// </summary>
        [SerializeField]
        private List<GameObject> optionSet;
        [SerializeField]
        private UISprite actorRank;
        [SerializeField]
        private UISprite weaponRank;
        [SerializeField]
        private UILabel2 availableFriends;
        [SerializeField]
        private StableLabels stableLabels;
        /// <summary>
        /// Member icon slots; SettingPartyList resets the first four, and the party methods use one
        /// slot per party member, so the list needs at least that many entries.
        /// </summary>
        [SerializeField]
        private List<PartyMembersInfo> partyMembersList;

        [SerializeField]
        private UILabel2 bonusName;
        
        [SerializeField]
        private UILabel2 partyTitle;

        [SerializeField]
        private UILabel2 partyEffectOn;

        // 카테고리에 속하지 않은 버튼들
        [SerializeField]
        private UISlicedSprite partyOutline;
        [SerializeField]
        private UISlicedSprite partyBackground;
        [SerializeField]
        private UIButtonMessage hellButton_Hell;
        [SerializeField]
        private UIButtonMessage normalButton;
        [SerializeField]
        private UIButtonMessage normalButton_long;

        /// <summary>
        /// Outline position for a three-member party; SetPartyInfo applies the full position first
        /// and swaps in this one only when three members are needed.
        /// </summary>
        [SerializeField]
        private Vector3 threePartyOutlinePosition;
        [SerializeField]
        private Vector3 fullPartyOutlinePosition;
        [SerializeField]
        public Transform upgradeEffect1;
        [SerializeField]
        public Transform upgradeEffect2;
        [SerializeField]
        public Transform upgradeEffect3;

        [SerializeField]
        public AudioClip EffectSound;

        /// <summary>
        /// Party key from the last SetPartyInfo call; CheckFriendParty does nothing while it is
        /// null.
        /// </summary>
        string partyType;
        string heroCheckName;

        /// <summary>
        /// 파티 구성원 콘텐츠
        /// </summary>
        [SerializeField]
        private float partyBonusOn;
        [SerializeField]
        private float partyBonusOff;
        /// <summary>
        /// Background tints paired with partyBonusOn and partyBonusOff: SetBlind gives the alpha to
        /// the profile and this color to the frame of an owned or a missing member.
        /// </summary>
        [SerializeField]
        private Color fadeOff;
        [SerializeField]
        private Color fadeOn;

        [SerializeField]
        private GameObject guideBookObj;
        [SerializeField]
        private GameObject partyObj;
        /// <summary>
        /// Only the first three entries are read, as the colors for the party effect text.
        /// </summary>
        [SerializeField]
        private List<Color> optionColorList;

        private int returnIndex = -1;
        /// <summary>
        /// Keys into PartyBonusDictionary that CheckFriendParty tests in order; filled from outside
        /// through SubPartyList.
        /// </summary>
        private ArrayList subPartyList = new ArrayList();
        /// <summary>
        /// Ids of party members found in the inventory by SetPartyInfo; CheckFriendParty adds a
        /// friend's hero only for its check and removes it again unless it was already present.
        /// </summary>
        private List<string> subPartyMembers = new List<string>();

        public ArrayList SubPartyList
        {
            get { return subPartyList; }
            set { subPartyList = value; }
        }

        /// <summary>
        /// Friend list and inventory list roots, found in Init and flipped by ToggleScreen.
        /// </summary>
        private GameObject listOverlayPanel;
        private GameObject listPanel;

        // labels - states of the UI
        [System.Serializable]
        private class StableLabels{
            [SerializeField]
            public UILabel2 labelItem;
            [SerializeField]
            public UILabel2 labelPlayWithFriend;
            [SerializeField]
            public UILabel2 labelStartNormal;
            [SerializeField]
            public UILabel2 labelStartNormal_long;
            [SerializeField]
            public UILabel2 labelStartHell;
            [SerializeField]
            public UILabel2 labelStartBlockHell;
            [SerializeField]
            public UILabel2 labelNormal;
            [SerializeField]
            public UILabel2 labelNormal_long;
            [SerializeField]
            public UILabel2 labelHell;
            [SerializeField]
            public UILabel2 labelBlockHell;
            [SerializeField]
            public UILabel2 labelMenuItem;
            [SerializeField]
            public UILabel2 labelMenuUpgrade;
            [SerializeField]
            private UILabel2 guideBookLabel;

            /// <summary>
            /// Fills the fixed labels from the text table; the three start labels share one key,
            /// and the two normal labels share another.
            /// </summary>
            public void SetDefaultLabels(UILabel2 partyTitle,UILabel2 partyEffectOn) {
                labelItem.text = TextManager.Instance["GamePlay.StableLabels.Item"];
                labelPlayWithFriend.text = TextManager.Instance["GamePlay.StableLabels.PlayWithFriend"];
                labelStartNormal.text = TextManager.Instance["GamePlay.StableLabels.Start"];
                labelStartNormal_long.text = TextManager.Instance["GamePlay.StableLabels.Start"];
                labelStartHell.text = TextManager.Instance["GamePlay.StableLabels.Start"];
                labelNormal.text = TextManager.Instance["GamePlay.StableLabels.Normal"];
                labelNormal_long.text = TextManager.Instance["GamePlay.StableLabels.Normal"];
                labelHell.text = TextManager.Instance["GamePlay.StableLabels.Hell"];
                partyTitle.text = TextManager.Instance["GamePlay.StableLabels.PartyInfo.Title"];
                guideBookLabel.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.GuidebookReadyDetail"];
                labelMenuItem.text = TextManager.Instance["GamePlay.StableLabels.Item2"];
                labelMenuUpgrade.text = TextManager.Instance["GamePlay.StableLabels.UpGrade"];
                labelStartBlockHell.text = TextManager.Instance["GamePlay.StableLabels.HellLock"];
                labelBlockHell.text = TextManager.Instance["GamePlay.StableLabels.Hell"];
            }
        }

        /// <summary>
        /// 파티 구성원 타입재정의
        /// </summary>
        [System.Serializable]
        public class PartyMembersInfo
        {
            [SerializeField]
            private GameObject partymember;
            [SerializeField]
            private UITexture partymemberprofile;
            [SerializeField]
            private UISlicedSprite background;
            private bool activecheck;

            public UITexture PartyMemberProfile
            {
                get { return partymemberprofile; }
            }

            public UISprite Backgrond
            {
                get { return background; }
            }

            public GameObject PartyMember
            {
                get { return partymember; }
            }

            public bool ActiveCheck
            {
                get { return activecheck; }
                set { activecheck = value; }
            }

            /// <summary>
            /// Turns a member id into its skin name, then loads that skin's thumbnail into the
            /// profile texture.
            /// </summary>
            public void Init(string memberprofilepath)
            {
                PartyMemberProfile.mainTexture = ResourceManager.Instance.LoadThumbResource(ModelManager.Instance.LocalDataStorage.GetActorSkinName(memberprofilepath));
            }
            public void SetActive(bool check)
            {
                partymember.SetActive(check);
            }
            /// <summary>
            /// Dims or brightens one member: the alpha goes to the profile, the color to the
            /// background frame.
            /// </summary>
            public void SetBlind(float setting,Color fadecolor)
            {
                partymemberprofile.alpha = setting;
                background.color = fadecolor;
            }
            public void SetPosition()
            {
                // Adds 20 to x on each call, so repeated calls add up.
                partymember.transform.localPosition += new Vector3(20, 0, 0);
            }
        }
        /// <summary>
        /// The values double as indices into selectedRings.
        /// </summary>
        public enum ShopItemType
        {
            BERSERK = 0,
            REVIVAL = 1,
            SHIELD = 2,
            RUBYPLUS = 3,
            MAGNET = 4,
        };

        /// <summary>
        /// The values double as indices into selectedUpgradeRings, UpgradeAmount and
        /// UpgradeAmountLv.
        /// </summary>
        public enum UpgradeItemType
        {
            Time = 0,
            Ruby = 1,
            Score = 2
        };

        public override void Init()
        {
            base.Init();

            stableLabels.SetDefaultLabels(partyTitle,partyEffectOn);
            ItemStorage itemStorage = ModelManager.Instance.ItemStorage;
            if(itemStorage!=null){
                itemStorage.ItemChanged += OnItemsChanged;
            }
            UserDataStorage userDataStorage = ModelManager.Instance.UserDataStorage;
            if (userDataStorage != null)
            {
                userDataStorage.UserDataChangedEvent += OnMoneyRetrieved;
            }

            // GetComponentInChildren looks only at active objects by default, so both list
            // components must sit under active children when Init runs.
            listOverlayPanel = GetComponentInChildren<FriendListSorter>().gameObject;
            listPanel = GetComponentInChildren<InventoryListController>().gameObject;

            // Hides the member slots and party decorations before any party data is shown.
            SettingPartyList();

            // Called directly once so the money and item counts show before the first change event
            // arrives.
            OnMoneyRetrieved();
            OnItemsChanged();
        }

        // 지옥 모드 오픈조건
        public void HellModeButtonChecker(int condition)
        {
            // Hell mode opens only once BestStage passes condition: with condition 10, a best
            // stage of 10 still shows only the long normal button, while 11 shows the hell and
            // short normal buttons.
            if (ModelManager.Instance.SettingStorage.UserRecord.BestStage <= condition)
            {
                hellButton_Hell.gameObject.SetActive(false);
                normalButton.gameObject.SetActive(false);
                normalButton_long.gameObject.SetActive(true);
            }
            else
            {
                hellButton_Hell.gameObject.SetActive(true);
                normalButton.gameObject.SetActive(true);
                normalButton_long.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Hides the previewed hero through the teardown variant and detaches the item handler,
        /// each step only when its singletons and the slot are present.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (GUIController.Instance != null && GUIController.Instance.ActorWeaponPanel != null && slotToUse != null)
            {
                GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(slotToUse);
            }

            if(ModelManager.Instance != null && ModelManager.Instance.ItemStorage != null)
            {
                ModelManager.Instance.ItemStorage.ItemChanged -= OnItemsChanged;
            }
        }

        /// <summary>
        /// Slot being previewed; null until SetPreviewActor runs, and while it is null the show and
        /// hide calls do nothing.
        /// </summary>
        private SlotModel slotToUse = null;

        /// <summary>
        /// true shows the stored slot's hero again; false hides it when a slot and the panel exist.
        /// </summary>
        public void SetActiveHero(bool enable)
        {
            if (enable)
            {
                ShowHero();
            }
            else if (GUIController.Instance != null && GUIController.Instance.ActorWeaponPanel != null && slotToUse != null)
            {
                GUIController.Instance.ActorWeaponPanel.HideHero(slotToUse);
            }
        }

        /// <summary>
        /// Reads the counts fresh from ItemStorage on each call, so it serves both as the event
        /// handler and as the first fill in Init.
        /// </summary>
        private void OnItemsChanged()
        {
            ItemStorage itemStorage = ModelManager.Instance.ItemStorage;
            if (itemStorage == null) return;
            berserkAmount.text = itemStorage.BerserkCount.ToString();
            revivalAmount.text = itemStorage.RevivalCount.ToString();
            shieldAmount.text = itemStorage.ShieldCount.ToString();
            rubyplusAmount.text = itemStorage.RubyplusCount.ToString();
            magnetAmount.text = itemStorage.MagnetCount.ToString();
        }

        /// <summary>
        /// Returns early when UserDataStorage is absent.
        /// </summary>
        public void OnMoneyRetrieved()
        {
            if (ModelManager.Instance.UserDataStorage == null)
            {
                return;
            }
            if (rubyLabel != null)
            {
                rubyLabel.text = ModelManager.Instance.UserDataStorage.Money.ToString();
            }
        }

        /// <summary>
        /// Clears every upgrade ring and the five shop rings by index, then lights the one matching
        /// type.
        /// </summary>
        public void SetRings(ShopItemType type)
        {
            foreach (var item in selectedUpgradeRings)
            {
                item.enabled = false;
            }
            selectedRings[(int)ShopItemType.BERSERK].enabled = false;
            selectedRings[(int)ShopItemType.REVIVAL].enabled = false;
            selectedRings[(int)ShopItemType.SHIELD].enabled = false;
            selectedRings[(int)ShopItemType.RUBYPLUS].enabled = false;
            selectedRings[(int)ShopItemType.MAGNET].enabled = false;

            switch (type)
            {
                case ShopItemType.BERSERK:
                    selectedRings[(int)ShopItemType.BERSERK].enabled = true;
                    break;
                case ShopItemType.REVIVAL:
                    selectedRings[(int)ShopItemType.REVIVAL].enabled = true;
                    break;
                case ShopItemType.SHIELD:
                    selectedRings[(int)ShopItemType.SHIELD].enabled = true;
                    break;
                case ShopItemType.RUBYPLUS:
                    selectedRings[(int)ShopItemType.RUBYPLUS].enabled = true;
                    break;
                case ShopItemType.MAGNET:
                    selectedRings[(int)ShopItemType.MAGNET].enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Same as SetRings for the three upgrade rings, but it clears every shop ring as well.
        /// </summary>
        public void SetUpgradeRings(UpgradeItemType type)
        {
            foreach (var item in selectedRings)
            {
                item.enabled = false;
            }
            foreach (var item in selectedUpgradeRings)
            {
                item.enabled = false;
            }

            switch (type)
            {
                case UpgradeItemType.Time:
                    selectedUpgradeRings[(int)UpgradeItemType.Time].enabled = true;
                    break;
                case UpgradeItemType.Ruby:
                    selectedUpgradeRings[(int)UpgradeItemType.Ruby].enabled = true;
                    break;
                case UpgradeItemType.Score:
                    selectedUpgradeRings[(int)UpgradeItemType.Score].enabled = true;
                    break;
            }
        }

        public void SetUpgradeLevel()
        {
            // Writes the current upgrade levels from UserRecord and the shared level prefix into
            // the three slots, using the enum values as indices.
            UpgradeAmount[(int)UpgradeItemType.Time].text = ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime.ToString();
            UpgradeAmount[(int)UpgradeItemType.Ruby].text = ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby.ToString();
            UpgradeAmount[(int)UpgradeItemType.Score].text = ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore.ToString();
            UpgradeAmountLv[(int)UpgradeItemType.Time].text = TextManager.Instance["GamePlay.StableLabels.Lv"];
            UpgradeAmountLv[(int)UpgradeItemType.Ruby].text = TextManager.Instance["GamePlay.StableLabels.Lv"];
            UpgradeAmountLv[(int)UpgradeItemType.Score].text =TextManager.Instance["GamePlay.StableLabels.Lv"];
        }

        /// <summary>
        /// The caller supplies the final text for these item setters; nothing is looked up here.
        /// </summary>
        public void SetPrice(string price)
        {
            priceLabel.text = price;
        }

        public void SetItemName(string name)
        {
            itemName.text = name;
        }

        public void SetItemDescription(string des)
        {
            itemDescription.text = des;
        }

        public void SetItemBuyLabel(string des)
        {
            itemBuyLabel.text = des;
        }

        public void ToggleScreen()
        {
            // Flips each panel's own active state, so the two trade places only when one starts
            // active and the other inactive.
            if (listOverlayPanel != null && listPanel != null)
            {
                listOverlayPanel.SetActive(!listOverlayPanel.activeSelf);
                listPanel.SetActive(!listPanel.activeSelf);
            }
        }

        public void ShowHero()
        {
            if (slotToUse != null)
            {
                // Shows the stored slot at heroPosition at 0.9 scale; a hero z of 5.7 with a
                // parent z of 10.2 gives 5 + 10 = 15 for the int argument. TurnOnTargetMove gets
                // the returned transform when one comes back.
                SlotToActor slotToActor = 
                    GUIController.Instance.ActorWeaponPanel.ShowHero(slotToUse, heroPosition, .9f, 
                                                                     (int)heroPosition.z + (int)transform.parent.localPosition.z, false);

                if (slotToActor != null)
                {
                    TurnOnTargetMove(slotToActor.transform);
                }
            }
        }

        public void SetPreview(FriendModel friendToUse)
        {
            SetPreviewActor(friendToUse.Slot);
        }

        /// <summary>
        /// Swaps the preview to a new slot and fills the stats, friend count, option icons and rank
        /// sprites from it before showing the hero.
        /// </summary>
        public void SetPreviewActor(SlotModel slotToUse)
        {
            // The old slot's hero is hidden first, because the assignment below drops its
            // reference.
            if (this.slotToUse != null)
            {
                GUIController.Instance.ActorWeaponPanel.HideHero(this.slotToUse);
            }
            this.slotToUse = slotToUse;

            WeaponModel weaponModel = slotToUse.WeaponModel;
            ActorModel actorModel = slotToUse.ActorModel;
            // Missing models fall back to a cooltime of 0.28 and a speed of 100.
            float weaponSpeed = (weaponModel != null ? weaponModel.Cooltime : 0.28f);
            float actorSpeed = (actorModel != null ? actorModel.Speed : 100f);

            // Speed scales the cooltime: a cooltime of 0.28 at speed 200 gives 0.28 / 2 = 0.14,
            // printed with at most two decimals.
            attackSpeed.text = string.Format("{0:0.##}", weaponSpeed/(actorSpeed/100));

            // Without a weapon the base attack is 10, and without an actor it is 0.
            float damageWeapon = weaponModel != null ? weaponModel.Attack : 10;
            float damageActor = actorModel != null ? actorModel.Attack : 0;
            // Each part is truncated before the sum: actor 12.9, weapon 10 and bonus 3.5 give 12 +
            // 10 + 3 = 25.
            damage.text = string.Format("{0}", (int)damageActor + (int)damageWeapon + (int)slotToUse.BonusAttack);

            FriendsStorage friendStorage = ModelManager.Instance.FriendsStorage;
            // Offline, the total is fixed at 10 rather than the size of the friend list.
            if (OfflineManager.Instance.IsOfflineMode)
                availableFriends.text = string.Format("{0}/{1}", friendStorage.AvailableFriend, 10);
            else
                availableFriends.text = string.Format("{0}/{1}", friendStorage.AvailableFriend, friendStorage.Friends.Count);
            SetSkillInfo(slotToUse);

            // Rank sprites are built from the lower-cased rank and cleared when the model is
            // absent.
            actorRank.spriteName = actorModel != null ? ("common_rank_" + actorModel.Rank.ToLower()) : string.Empty;
            weaponRank.spriteName = weaponModel != null ? ("common_rank_" + weaponModel.Rank.ToLower()) : string.Empty;


            ShowHero();
        }

        /// <summary>
        /// Lays out option icons in order: actor options first, then weapon options not already on
        /// the actor. A weapon option missing from a non-null ActiveOptionList still takes a slot
        /// but is hidden. For actor [A, B], weapon [B, C, D] and active [C]: slot 0 is A, slot 1 is
        /// B, weapon B is skipped, slot 2 shows C, slot 3 is hidden for D, and the final loop hides
        /// slot 4 onward.
        /// </summary>
        private void SetSkillInfo(SlotModel slot)
        {
            int optionIndex = 0;

            ActorModel actorModel = slot.ActorModel;
            WeaponModel weaponModel = slot.WeaponModel;

            if (actorModel != null)
            {
                for (int i = 0; i < actorModel.OptionList.Count; ++i)
                {
                    optionSet[optionIndex].SetActive(true);
                    UISprite sprite = optionSet[optionIndex].transform.GetComponentInChildren<UISprite>();
                    sprite.spriteName = "pop_gotcha_icon_option_" + actorModel.OptionList[i].ToLower();
                    optionIndex++;
                }
            }

            if (weaponModel != null)
            {
                for (int i = 0; i < weaponModel.OptionList.Count; ++i)
                {
                    if (actorModel != null)
                    {
                        bool duplicated = false;
                        for (int j = 0; j < actorModel.OptionList.Count; ++j)
                        {
                            if (actorModel.OptionList[j] == weaponModel.OptionList[i])
                            {
                                duplicated = true;
                            }
                        }
                        if (duplicated)
                        {
                            continue;
                        }
                    }

                    // When ActiveOptionList is null, every weapon option not on the actor is
                    // shown.
                    if (slot.ActiveOptionList != null && slot.ActiveOptionList.Contains(weaponModel.OptionList[i]) == false)
                    {
                        optionSet[optionIndex].SetActive(false);
                        optionIndex++;
                        continue;
                    }
                    else
                    {
                        optionSet[optionIndex].SetActive(true);
                        UISprite sprite = optionSet[optionIndex].transform.GetComponentInChildren<UISprite>();
                        sprite.spriteName = "pop_gotcha_icon_option_" + weaponModel.OptionList[i].ToLower();
                    }
                  
                    optionIndex++;
                }
            }

            // Hides slots left over from an earlier preview that had more options.
            for (int i = optionIndex; i < optionSet.Count; ++i)
            {
                optionSet[i].SetActive(false);
            }


        }


        /// <summary>
        /// Party visuals stay off until SetPartyInfo turns them on.
        /// </summary>
        public void SettingPartyList() //초기화 
        {
            guideBookObj.SetActive(false);

            for (int tr = 0; tr < 4; tr++)
            {
                partyMembersList[tr].SetActive(false);
                partyMembersList[tr].SetBlind(partyBonusOff, fadeOff);
            }

            partyBackground.enabled = false;
            bonusName.enabled = false;
            partyEffectOn.enabled = false;
            partyOutline.enabled = false;
        }

        /// <summary>
        /// Shows the guide book panel in place of the party panel.
        /// </summary>
        public void SetGuideBook()
        {
             partyObj.SetActive(false);
             guideBookObj.SetActive(true);
        }

        /// <summary>
        /// Shows bonus info for partyType; activecount is the number of members the party needs.
        /// With a null partyType, only partyObj is turned on and the stored type is cleared.
        /// </summary>
        public void SetPartyInfo(string partyType, int activecount)
        {
            partyObj.SetActive(true);
            List<SlotModel> slotlist = ModelManager.Instance.InventoryStorage.SlotList;
            ModelManager.Instance.PartyStorage.GetPartyList();
            Dictionary<string, PartyStorage.PartyModel> partyModelDictionary = ModelManager.Instance.PartyStorage.PartyBonusDictionary;
            this.partyType = partyType;
            int count = 0;

            if (partyType != null)
            {
                // partyType must be a key in the dictionary, or the indexer throws
                // KeyNotFoundException.
                ArrayList membersID = partyModelDictionary[partyType].Members;
                bonusName.enabled = true;
                partyEffectOn.enabled = true;
                bonusName.text = partyModelDictionary[partyType].PartyName.ToString();
                partyEffectOn.text = SetPartyEffect(partyModelDictionary[partyType].BonusType, partyModelDictionary[partyType].Cycle, partyModelDictionary[partyType].Plus, partyModelDictionary[partyType].Multiplied);
                 partyBackground.enabled = true;
                // The full position is set first so a three-member position from an earlier call
                // does not linger.
                partyOutline.transform.localPosition = fullPartyOutlinePosition;

                if (activecount == 3)
                {
                    partyOutline.transform.localScale = new Vector3(194, 78, 1);
                    partyOutline.transform.localPosition = threePartyOutlinePosition;
                }
              
                // This assumes a TelretoTween exists under the outline; without one, the Call
                // throws.
                var tween = partyOutline.GetComponentInChildren<TelretoTween>();
                tween.Call("PartyOutline");

                // Clears the ownership flags on every slot before marking, so count and
                // returnIndex below reflect only this party.
                for (int tc = 0; tc < partyMembersList.Count; tc++)
                {
                    partyMembersList[tc].ActiveCheck = false;
                }
                returnIndex = -1;

                // Each member slot shows that member's thumbnail and is brightened and marked
                // owned when an inventory slot's actor id matches; each match is appended to
                // subPartyMembers.
                for (int tr = 0; tr < membersID.Count; tr++)                  //초기화
                {
                    partyMembersList[tr].SetActive(true);
                    partyMembersList[tr].Init(membersID[tr].ToString());
                    for (int ts = 0; ts < slotlist.Count; ts++)
                    {
                        if (slotlist[ts].ActorModel != null && membersID[tr].ToString() == slotlist[ts].ActorModel.Id) //출근체크
                        {
                            partyMembersList[tr].SetBlind(partyBonusOn, fadeOn);
                            partyMembersList[tr].ActiveCheck = true;
                            subPartyMembers.Add(membersID[tr].ToString());
                        }
                    }
                }

                // This scans every slot, and slots outside this party count as not owned. returnIndex
                // ends up as the last slot that is not owned, and stays -1 if all are owned.
                for (int ti = 0; ti < partyMembersList.Count; ti++)
                {
                    if (partyMembersList[ti].ActiveCheck == true){
                        count++;
                    }
                    else
                    {
                        returnIndex = ti;
                    }
                }

                // Every member must be owned: with activecount 3 and three marked slots the
                // outline lights, and a missing member leaves it as SettingPartyList set it.
                if (count == activecount) //파티조건 달성여부 체크
                {
                    partyOutline.enabled =true;
                }
            }
        }

        /// <summary>
        /// Re-checks party bonuses as if the friend's hero heroid were on the team; it returns at
        /// once unless heroid and a stored partyType are both set.
        /// </summary>
        public void CheckFriendParty(string heroid)
        {
            if (heroid != null && partyType != null)
            {
                Dictionary<string, PartyStorage.PartyModel> partyModelDictionary = ModelManager.Instance.PartyStorage.PartyBonusDictionary;
                subPartyMembers.Add(heroid);
                bool Condition = false;
                int count = 0;
                // Distinct keeps first occurrences, so a newly added hero id stays last in the
                // list.
                List<string> deleteCloneList = subPartyMembers.Distinct().ToList();
                // Copies of the hero already present before it was added, so this is 0 when the
                // hero was new.
                count = subPartyMembers.Count(x => x == heroid) - 1;
                subPartyMembers = deleteCloneList;

                // Parties are tried in SubPartyList order; each one repaints the member slots and
                // bonus name, and the first party whose members are all present stops the loop.
                // Example: members so far [a, b] with hero c and party [a, b, c] lights the
                // outline.
                foreach (var v in subPartyList)
                {
                    List<string> members = partyModelDictionary[v.ToString()].Members.Cast<string>().ToList();

                    int activeParty = 0; //active Unit of indivisual func.

                    // Members of this party that are owned or are the friend's hero.
                    List<string> dummySub = subPartyMembers.Where(x => members.Contains(x)).ToList();
                    activeParty = dummySub.Count;
                    int add = 0;
                    foreach (string memberid in members)
                    {
                        if (dummySub.Contains(memberid))
                        {
                            partyMembersList[add].Init(memberid);
                            partyMembersList[add].SetBlind(partyBonusOn, fadeOn);
                            partyMembersList[add].ActiveCheck = true;
                        }
                        else
                        {
                            partyMembersList[add].Init(memberid);
                            partyMembersList[add].SetBlind(partyBonusOff, fadeOff);
                            partyMembersList[add].ActiveCheck = false;
                        }
                        add++;
                    }

                    bonusName.text = partyModelDictionary[v.ToString()].PartyName;
                    if (activeParty == members.Count)
                    {
                        partyOutline.enabled = true;
                        Condition = true;
                        break;
                    }
                }
                // A hero that was not already a member is removed again, which works because it is
                // still last after de-duplication.
                if (count == 0)
                {
                    subPartyMembers.RemoveAt(subPartyMembers.Count - 1);
                }

                // With no complete party the outline goes off, while the slots and bonus name show
                // the last party tried.
                if (Condition == false){
                    partyOutline.enabled = false;
                }
            }
        }

        /// <summary>
        /// Builds the effect text from the bonus type's name plus a colored tier text. AttackBonus
        /// grades the int plus value, PartyAttack the cycle and the listed rate types the
        /// multiplier; other types get only the name and a space.
        /// </summary>
        private string SetPartyEffect(PartyStorage.PartyBonusType type, float cycle, int plus,float multi)
        {
            string effectString = TextManager.Instance["Guidebook.Party." + type.ToString() + ".Name"]+ " ";

            Color[] colorList = { optionColorList[0], optionColorList[1], optionColorList[2] };

            switch (type)
            {
                case PartyStorage.PartyBonusType.AttackBonus:
                    
                    effectString += AddSuffix(type, plus , colorList);
                    break;
                case PartyStorage.PartyBonusType.CriticalRaise:
                case PartyStorage.PartyBonusType.CooltimeDecrease:
                case PartyStorage.PartyBonusType.RangeIncrease:
                case PartyStorage.PartyBonusType.BerserkScoreBonus:
                case PartyStorage.PartyBonusType.KillScoreBonus:
                case PartyStorage.PartyBonusType.AttackRaise:
                case PartyStorage.PartyBonusType.GainExpensiveRuby:
                    effectString += AddSuffix(type, multi, colorList);
                    break;
                case PartyStorage.PartyBonusType.PartyAttack:
                    effectString += AddSuffix(type, cycle, colorList);
                    break;
            }

            return effectString;
        }

        /// <summary>
        /// number arrives boxed, so the is checks pick the float or int ladder from the caller's
        /// argument type; any other type yields an empty string.
        /// </summary>
        private string AddSuffix(PartyStorage.PartyBonusType type, object number, Color[] colors)
        {
            if (number is float)
            {
                float checkValue = (float)number;
                // Thresholds come from the text table and are checked from High down to Middle,
                // with Low as the fallback. For example, with High.Upper 2 and Middle.Upper 1.5,
                // the value 1.7 shows the Middle text. float.Parse reads the dot-kept text in the
                // invariant culture and throws on a missing or malformed entry.
                if (checkValue >= float.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"], System.Globalization.CultureInfo.InvariantCulture))
                {
                    return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"], colors);
                }
                if (checkValue >= float.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"], System.Globalization.CultureInfo.InvariantCulture))
                {
                    return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"], colors);
                }
                else
                {
                    return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"], colors);
                }
            }
            else if (number is int)
            {
                int checkValue = (int)number;
                // Same High, Middle, Low ladder on integers: with High.Upper 20 and Middle.Upper
                // 10, a plus of 10 shows Middle and 9 shows Low. int.Parse here uses the current
                // culture.
                if (checkValue >= int.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"]))
                {
                    return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"], colors);
                }

                if (checkValue >= int.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"]))
                {
                    return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"], colors);
                }
                else
                {
                    return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"], colors);
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
