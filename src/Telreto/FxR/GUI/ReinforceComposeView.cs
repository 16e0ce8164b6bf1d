/*
 * Drives a two-tab panel for reinforcing or composing an actor or weapon. It fills localized
 * labels, shows or hides info groups, and displays 3D previews of the two chosen slots. Init must
 * run first, because it caches the inventory storage whose current selection (target ids and equip
 * type), reinforce rate and compose rank setInfo reads. setInfo takes a tab index and a price and
 * rewrites the stat, price and success-rate labels from that selection. SetPreview swaps the
 * preview model at position 1 or 2 and records it in one of four saved fields, which OnDestroy
 * reads to hide any previews still shown.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Telreto.FxR.GUI
{
    public class ReinforceComposeView : ViewBase
    {
        //강화 조명 합성 탭 부분을 수정하기 위해 필요한 필드와 멤버 함수들입니다.
        private InventoryStorage inventoryStorage;

        [SerializeField] private UILabel2 tabLabel1;
        [SerializeField] private UILabel2 tabLabel2;

        [SerializeField] private UILabel2 procStart;

        //강화 대상 1 정보 메시지
        [SerializeField] private UILabel2 selectTarget1;

        //강화 대상 2 정보 메시지
        [SerializeField] private UILabel2 selectTarget2;

        //대상 표시 위치
        [SerializeField] private Vector3 selectPosition1;
        [SerializeField] private Vector3 selectPosition2;

        /// <summary>
        /// selectInfoList and selectInfoNameList are indexed in parallel by the slot number passed
        /// to SetSelectInfoList, so both need an entry for every slot used.
        /// </summary>
        [SerializeField] private List<UISprite> selectInfoList;
        [SerializeField] private List<UILabel2> selectInfoNameList;
        /// <summary>
        /// Indexed by ModelUtil.ToIntRank of a rank string, so it must hold a color at every index
        /// that method can return for the ranks in use.
        /// </summary>
        [SerializeField] private List<Color> rankColor;

        [SerializeField] private GameObject reinforceInfo;
        [SerializeField] private GameObject composeInfo;

        [SerializeField] private GameObject reinforceInfo_Actor; //Actor의 경우 공격력C 힘P 순발력P 주무기군A 공격력 변화 D
        [SerializeField] private GameObject reinforceInfo_Weapon;

        [SerializeField] private GameObject composeInfo_Grade;

        //강화 정보 Actor 항목에 해당하는 라벨입니다. F
        [SerializeField] private UILabel2 ActorInfoLabel_Atk;
        [SerializeField] private UILabel2 ActorInfoLabel_Agi;
        [SerializeField] private UILabel2 ActorInfoLabel_Mwp;

        //강화 정보 Weapon 항목에 해당하는 라벨입니다. G
        [SerializeField] private UILabel2 WeaponInfoLabel_Atk;
        [SerializeField] private UILabel2 WeaponInfoLabel_Agi;
        [SerializeField] private UILabel2 WeaponInfoLabel_Twp;

        //강화 시 공격력 항목에 해당하는 라벨입니다. D
        [SerializeField] private UILabel2 ActorInfo_Atk;
        [SerializeField] private UILabel2 ActorInfo_Agi;
        [SerializeField] private UILabel2 ActorInfo_Mwp;

        //강화 시 변하는 공격력이 얼마인지 표시하는 공간입니다. 바뀔 수 있습니다.
        [SerializeField] private UILabel2 ActorInfo_plusAtk;
        [SerializeField] private UILabel2 ActorInfo_plusAgi;

        [SerializeField] private UILabel2 WeaponInfo_Atk;
        [SerializeField] private UILabel2 WeaponInfo_Agi;
        [SerializeField] private UILabel2 WeaponInfo_Twp;
        [SerializeField] private UILabel2 WeaponInfo_plusAtk;

        //Compose 탭에서 공용으로 사용하는 필드입니다.
        [SerializeField] private UILabel2 selectNameInfo;

        //합성 시 등급 정보가 표시되는 필드입니다.
        [SerializeField] private UILabel2 ComposeGradeInfo;
        [SerializeField] private UILabel2 ComposeGradeInfoSub;

        [SerializeField] private UILabel2 PriceInfo; //비용 정보 라벨
        [SerializeField] private GameObject HelpInfo; //강화 조합의 경우 도움말 아이콘
        [SerializeField] private UILabel2 HelpInfoLabel; //강화 조합의 경우 도움말 라벨

        [SerializeField] private UILabel2 successRateInfoLabel;
        [SerializeField] private UILabel2 successRateInfo; //확률 정보 라벨

        [SerializeField] private GameObject EmptySlot1;
        [SerializeField] private GameObject EmptySlot2;
        [SerializeField] private UILabel2 EmptySlotLabel1;
        [SerializeField] private UILabel2 EmptySlotLabel2;

        [SerializeField] private UILabel2 labelInfo1;
        [SerializeField] private UILabel2 labelInfo2;
        [SerializeField] private UILabel2 labelInfo3;

        /// <summary>
        /// Each position keeps at most one hero preview and one weapon preview. SetPreview hides
        /// both before showing a new one, and OnDestroy hides whatever these fields still
        /// reference.
        /// </summary>
        private SlotToActor savedHero1;
        private GUIWeapon savedWeapon1;
        private SlotToActor savedHero2;
        private GUIWeapon savedWeapon2;

        public override void Init()
        {
            // Base initialization runs before any label is touched.
            base.Init();

            inventoryStorage = ModelManager.Instance.InventoryStorage;
            // Both reinforce stat groups start hidden and are shown by setInfo only once a first
            // target is selected.
            SetReinforceInfo_Actor(false);
            SetReinforceInfo_Weapon(false);

            ActorInfoLabel_Atk.text = TextManager.Instance["Gotcha.InfoLabel.Attack"];
            ActorInfoLabel_Agi.text = TextManager.Instance["Gotcha.InfoLabel.Speed"];
            ActorInfoLabel_Mwp.text = TextManager.Instance["Gotcha.InfoLabel.MainWeapon"];

            WeaponInfoLabel_Atk.text = TextManager.Instance["Gotcha.InfoLabel.Attack"];
            WeaponInfoLabel_Agi.text = TextManager.Instance["Gotcha.InfoLabel.Cooltime"];
            WeaponInfoLabel_Twp.text = TextManager.Instance["Gotcha.InfoLabel.WeaponType"];

            EmptySlotLabel1.text = TextManager.Instance["Main.StableLabels.EmptySlot"];
            EmptySlotLabel2.text = TextManager.Instance["Main.StableLabels.EmptySlot"];

            successRateInfoLabel.text = TextManager.Instance["ReinforceCompose.probabilityResult"];

            // Starts on the reinforce wording and also enables the help icon and zeroes price and
            // rate, which the next two lines repeat.
            SetLabelInfo(0);
            PriceInfo.text = "0";
            successRateInfo.text = "0%";
            // Uses the rank "C" as the placeholder grade, the same default setInfo restores when
            // the compose selection is fully cleared.
            ComposeGradeInfo.text = string.Format(TextManager.Instance["ReinforceCompose.composeAdvent1"], "C");
            ComposeGradeInfoSub.text = TextManager.Instance["ReinforceCompose.composeAdvent2"];
        }

        protected override void OnDestroy()
        {
            // During teardown the controller or its panel may already be gone, so previews are
            // hidden only when both still exist. The ForOnDestroy variants are used here instead
            // of HideHero and HideWeapon.
            if (GUIController.Instance != null && GUIController.Instance.ActorWeaponPanel != null)
            {
                if (savedHero1 != null)
                {
                    GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(savedHero1);
                }

                if (savedWeapon1 != null)
                {
                    GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy(savedWeapon1);
                }

                if (savedHero2 != null)
                {
                    GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(savedHero2);
                }

                if (savedWeapon2 != null)
                {
                    GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy(savedWeapon2);
                }
            }
        }

        /// <summary>
        /// Write-only properties that forward text to their labels; there is no getter.
        /// </summary>
        public string TabLabel1
        {
            set => tabLabel1.text = value;
        }

        public string TabLabel2
        {
            set => tabLabel2.text = value;
        }

        public string ProcStart
        {
            set => procStart.text = value;
        }

        public string SelectTarget1
        {
            set => selectTarget1.text = value;
        }

        public string SelectTarget2
        {
            set => selectTarget2.text = value;
        }

        /// <summary>
        /// Shows the rank badge and name for slot num. The sprite name is the prefix plus the
        /// lowercased rank, so rank "A" gives "common_rank_a". The name color comes from rankColor
        /// at ToIntRank(rank). A null rank throws at ToLower.
        /// </summary>
        public void SetSelectInfoList(int num, string rank, string name)
        {
            SetSelectInfoList(num, true);
            selectInfoList[num].spriteName = "common_rank_" + rank.ToLower();
            selectInfoNameList[num].text = name;
            selectInfoNameList[num].color = rankColor[ModelUtil.ToIntRank(rank)];

            // Only slot 0 also copies its name and color into the shared selectNameInfo label.
            if (num == 0)
            {
                selectNameInfo.text = name;
                selectNameInfo.color = rankColor[ModelUtil.ToIntRank(rank)];
            }
        }

        /// <summary>
        /// Toggles the badge and name of a slot together; the other overload calls this to enable
        /// them before filling them in.
        /// </summary>
        public void SetSelectInfoList(int num, bool enable)
        {
            selectInfoList[num].gameObject.SetActive(enable);
            selectInfoNameList[num].gameObject.SetActive(enable);
        }

        public void SetReinforceInfo(bool enable)
        {
            reinforceInfo.SetActive(enable);
        }

        public void SetComposeInfo(bool enable)
        {
            composeInfo.SetActive(enable);
        }

        public void SetReinforceInfo_Actor(bool enable)
        {
            reinforceInfo_Actor.SetActive(enable);
        }

        public void SetReinforceInfo_Weapon(bool enable)
        {
            reinforceInfo_Weapon.SetActive(enable);
        }

        public void SetComposeInfo_Grade(bool enable)
        {
            composeInfo_Grade.SetActive(enable);
        }

        public void SetHelpInfo(bool enable)
        {
            HelpInfo.SetActive(enable);
        }

        /// <summary>
        /// Only 0 and 1 map to a slot; any other value changes nothing.
        /// </summary>
        public void SetEmptySlot(int num, bool enable)
        {
            if (num == 0)
            {
                EmptySlot1.SetActive(enable);
            }
            else if (num == 1)
            {
                EmptySlot2.SetActive(enable);
            }
        }

        /// <summary>
        /// num 0 selects reinforce wording and any other value selects compose wording. Either way
        /// the help icon is enabled and price and rate are reset, so values from the other tab do
        /// not carry over.
        /// </summary>
        public void SetLabelInfo(int num)
        {
            SetHelpInfo(true);
            if (num == 0) //강화
            {
                labelInfo1.text = TextManager.Instance["ReinforceCompose.reinforceObject"];
                labelInfo2.text = TextManager.Instance["ReinforceCompose.reinforceMaterial"];
                labelInfo3.text = TextManager.Instance["ReinforceCompose.reinforceResult"];
                HelpInfoLabel.text = TextManager.Instance["ReinforceCompose.reinforceInformation"];
            }
            else
            {
                labelInfo1.text = TextManager.Instance["ReinforceCompose.composeObject"];
                labelInfo2.text = TextManager.Instance["ReinforceCompose.composeMaterial"];
                labelInfo3.text = TextManager.Instance["ReinforceCompose.composeResult"];
                HelpInfoLabel.text = TextManager.Instance["ReinforceCompose.composeInformation"];
            }

            PriceInfo.text = "0";
            successRateInfo.text = "0%";
        }

        /// <summary>
        /// tabMenuIdx 0 is the reinforce tab and any other value is compose. The price argument is
        /// shown only in branches where a first target exists.
        /// </summary>
        public void setInfo(int tabMenuIdx, int price)
        {
            //강화 탭
            if (tabMenuIdx == 0)
            {
                if (inventoryStorage.selectState.selectTarget1_Id != null) //강화 대상1이 정해지면
                {
                    // The selection's equip type picks the actor or weapon stat group, and the
                    // other group is hidden so only one is visible.
                    if (inventoryStorage.selectState.Type == InventoryStorage.EquipType.Actor) //대상이 Actor일 경우
                    {
                        SetReinforceInfo_Actor(true);
                        SetReinforceInfo_Weapon(false);

                        // If the lookup returns null, the actor group stays visible with its
                        // previous values and the price label is not updated.
                        ActorModel actor = inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget1_Id);

                        if (actor != null)
                        {
                            // If Attack is a floating value, Convert.ToInt32 rounds to nearest
                            // with ties to even, so 12.5 shows as 12 and 13.5 as 14, rather than
                            // truncating.
                            ActorInfo_Atk.text = System.Convert.ToInt32(actor.Attack).ToString(); //대상의 력을 출력
                            ActorInfo_Agi.text = System.Convert.ToInt32(actor.Speed).ToString();
                            ActorInfo_Mwp.text = EnumToText.WeaponTypeToString(actor.prefer);
                            // The preview values come from recalculating attack and speed at
                            // ReinforceVal + 1 for the same id and level. The actor attack call
                            // passes 0 as its last argument, where the weapon call passes 1.
                            ActorInfo_plusAtk.text = System.Convert.ToInt32(
                                OfflineManager.Instance.GetCalcAttack(actor.Id,actor.Level,actor.ReinforceVal + 1, 0))
                                .ToString(); //대상의 강화 +1 시 데미지를 계산하여 출력
                            ActorInfo_plusAgi.text = System.Convert
                                .ToInt32(OfflineManager.Instance.GetCalcSpeed(actor.Id,actor.Level,
                                    actor.ReinforceVal + 1)).ToString(); //대상의 강화 +1 시 속도를 계산하여 출력

                            PriceInfo.text = price.ToString(); //가격 표시
                        }
                    } //대상이 Actor일 경우

                    else //대상이 Weapon일 경우
                    {
                        SetReinforceInfo_Weapon(true);
                        SetReinforceInfo_Actor(false);

                        WeaponModel weapon =
                            inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget1_Id);

                        if (weapon != null)
                        {
                            WeaponInfo_Atk.text = System.Convert.ToInt32(weapon.Attack).ToString(); //대상의 공격력을 출력
                            // Cooltime is printed directly rather than through Convert.ToInt32, so
                            // any fractional digits appear as they are.
                            WeaponInfo_Agi.text = weapon.Cooltime.ToString();
                            WeaponInfo_Twp.text = EnumToText.WeaponTypeToString(weapon.type);
                            // Unlike the actor preview, this result is printed as returned,
                            // without conversion to int.
                            WeaponInfo_plusAtk.text = OfflineManager.Instance
                                .GetCalcAttack(weapon.Id,weapon.Level,weapon.ReinforceVal + 1,1).ToString();
                            //대상의 강화 +1 시 데미지를 계산하여 출력
                            PriceInfo.text = price.ToString(); //가격 표시
                        }
                    } //대상이 Weapon일 경우

                    // The success rate appears only once a second target (the material) is also
                    // chosen. Otherwise price and rate are zeroed, overwriting the price just
                    // written, so the price shows only when both targets are set.
                    if (inventoryStorage.selectState.selectTarget2_Id != null)
                    {
                        successRateInfo.text =
                            ModelManager.Instance.InventoryStorage.GetReinforceRate() + "%"; //확률 표시
                    }
                    else
                    {
                        PriceInfo.text = "0"; //가격 표시
                        successRateInfo.text = "0%"; //확률 표시
                    }
                } //강화 대상1이 정해지면

                else //강화 대상1이 정해지지 않으면
                {
                    // With no first target, both stat groups are hidden and the shared name label
                    // is cleared.
                    SetReinforceInfo_Actor(false);
                    SetReinforceInfo_Weapon(false);
                    selectNameInfo.text = string.Empty;
                    PriceInfo.text = "0"; //가격 표시
                    successRateInfo.text = "0%"; //확률 표시
                } //강화 대상1이 정해지지 않으면
            } //강화 탭

            //합성 탭
            else
            {
                if (inventoryStorage.selectState.selectTarget1_Id != null) //합성 대상1이 정해지면
                {
                    SetComposeInfo_Grade(true);
                    // The predicted grade text and its color both come from GetComposeRank, the
                    // color from rankColor at that rank's index.
                    ComposeGradeInfo.text =
                        string.Format(TextManager.Instance["ReinforceCompose.composeAdvent1"],
                            ModelManager.Instance.InventoryStorage.GetComposeRank());
                    ComposeGradeInfo.color = rankColor[
                        ModelUtil.ToIntRank(ModelManager.Instance.InventoryStorage.GetComposeRank())];

                    PriceInfo.text = price.ToString(); //가격 표시
                } //합성 대상1이 정해지면

                if (inventoryStorage.selectState.selectTarget2_Id != null) //합성 대상2이 정해지면
                {
                    // Compose has no rate lookup; the rate is the fixed text "100%" whenever a
                    // second target is set.
                    successRateInfo.text = "100%"; //확률 표시
                } //합성 대상2이 정해지면

                // The grade group is hidden and reset only when both targets are clear. If only
                // the first is cleared, the earlier grade text and price stay shown.
                if (inventoryStorage.selectState.selectTarget1_Id == null && inventoryStorage.selectState.selectTarget2_Id == null)
                {
                    SetComposeInfo_Grade(false);
                    selectNameInfo.text = string.Empty;
                    PriceInfo.text = "0"; //가격 표시
                    successRateInfo.text = "0%"; //확률 표시

                    // Only the text returns to the "C" placeholder; the color set from the last
                    // compose rank remains.
                    ComposeGradeInfo.text =
                        string.Format(TextManager.Instance["ReinforceCompose.composeAdvent1"], "C"); //C 표공간 돌려놓기
                }
            } //합성 탭
        }

        /// <summary>
        /// positionNum 1 uses the first position's fields and position, and any other value uses
        /// the second. Existing previews at that position are hidden first, so passing a null
        /// slotToUse just clears it. useWeapon picks between a weapon preview from
        /// slotToUse.WeaponModel and a hero preview of the slot.
        /// </summary>
        public void SetPreview(int positionNum, SlotModel slotToUse, bool useWeapon)
        {
            if (positionNum == 1)
            {
                if (savedHero1 != null)
                {
                    GUIController.Instance.ActorWeaponPanel.HideHero(savedHero1);
                }

                if (savedWeapon1 != null)
                {
                    GUIController.Instance.ActorWeaponPanel.HideWeapon(savedWeapon1);
                }

                if (slotToUse != null)
                {
                    if (useWeapon)
                    {
                        // Shown at scale 0.8 with an integer depth from the truncated z of
                        // selectPosition1 plus the truncated z of the parent's local position. For
                        // example, 3.7 and -1.2 give 3 + -1 = 2, because casts to int truncate
                        // toward zero.
                        savedWeapon1 = GUIController.Instance.ActorWeaponPanel.ShowWeapon(slotToUse.WeaponModel,
                            selectPosition1,
                            0.8f,
                            (int)selectPosition1.z + (int)transform.parent.localPosition.z);

                        // The saved field takes the call's result even when it is null, and target
                        // movement starts only when an object came back.
                        if (savedWeapon1 != null)
                        {
                            TurnOnTargetMove(savedWeapon1.transform);
                        }
                    }
                    else
                    {
                        savedHero1 = GUIController.Instance.ActorWeaponPanel.ShowHero(slotToUse, selectPosition1, 0.8f,
                            (int)selectPosition1.z + (int)transform.parent.localPosition.z);

                        if (savedHero1 != null)
                        {
                            TurnOnTargetMove(savedHero1.transform);
                        }
                    }
                }
            }
            else
            {
                // The second position hides its own saved hero and weapon in the same way before
                // showing a new preview.
                if (savedHero2 != null)
                {
                    GUIController.Instance.ActorWeaponPanel.HideHero(savedHero2);
                }

                if (savedWeapon2 != null)
                {
                    GUIController.Instance.ActorWeaponPanel.HideWeapon(savedWeapon2);
                }

                if (slotToUse != null)
                {
                    if (useWeapon)
                    {
                        // Uses selectPosition2 for placement, with the same scale and the same
                        // depth expression as the first position.
                        savedWeapon2 = GUIController.Instance.ActorWeaponPanel.ShowWeapon(slotToUse.WeaponModel,
                            selectPosition2,
                            0.8f,
                            (int)selectPosition1.z + (int)transform.parent.localPosition.z);

                        if (savedWeapon2 != null)
                        {
                            TurnOnTargetMove(savedWeapon2.transform);
                        }
                    }
                    else
                    {
                        // The hero preview at the second position follows the same show, save and
                        // move steps as the weapon preview above.
                        savedHero2 = GUIController.Instance.ActorWeaponPanel.ShowHero(slotToUse, selectPosition2, 0.8f,
                            (int)selectPosition1.z + (int)transform.parent.localPosition.z);

                        if (savedHero2 != null)
                        {
                            TurnOnTargetMove(savedHero2.transform);
                        }
                    }
                }
            }
        }
    }
}
