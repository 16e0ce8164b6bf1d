/*
 * Draws one entry of the quest or achievement list from a QuestContainer and keeps its buttons,
 * progress bar, status icons and reward preview consistent with the quest's state. Init must run
 * before SetItemInfo, because it builds the SpriteScaler helpers that draw the reward and check
 * icons. SetItemInfo first sets the colliders and block overlay for the chosen tab, then calls the
 * five-argument SetButtonEnable to decide which buttons and panels are visible, and finally draws
 * the reward. The countdown setters and setProgressBarValue can be called afterwards. The
 * countdown setters only write while the tab has left the day label enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// 퀘스트 항목 클래스
    /// </summary>
    public class QuestItemView : ViewBase
    {
        [SerializeField] UILabel2 message;
        [SerializeField] UILabel2 questDday;
        [SerializeField] UILabel2 questRewardCount;
        [SerializeField] UILabel2 questTypeLabel;

        [SerializeField] UILabel2 instantlyCompleteLabel;
        [SerializeField] UILabel2 instantlyCompletePrice;

        [SerializeField] UILabel2 achievementCompleteLabel;
        [SerializeField] UILabel2 progressValue;

        [SerializeField] GameObject succeedButton;
        [SerializeField] GameObject refreshButton;
        [SerializeField] GameObject instantlyCompleteButton;

        [SerializeField] UISprite rewardIcon;
        [SerializeField] UITexture portrait;
        [SerializeField] UISprite checkIcon;
        [SerializeField] UISprite questType;

        [SerializeField] UIAtlas mainAtlas;

        [SerializeField] UISlider progress;

        [SerializeField] UISprite buttonSprite;

        [SerializeField] GameObject button;
        [SerializeField] UISprite block;


        [SerializeField] List<Color> questTypeColors;

        /// <summary>
        /// 성공완료창 on / off
        /// </summary>
        [SerializeField] GameObject questSuccess;

        /// <summary>
        /// 보상 SpriteScaler
        /// </summary>
        private SpriteScaler presentIcon;

        /// <summary>
        /// 퀘스트 체크 SpriteScaler
        /// </summary>
        private SpriteScaler questCheckIcon;

        private Color[] colors;

        /// <summary>
        /// 초기화
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Both helpers draw from mainAtlas. SetItemInfo and SetButtonEnable go through them,
            // so calling either before Init dereferences a null helper.
            presentIcon = new SpriteScaler(rewardIcon, mainAtlas);
            questCheckIcon = new SpriteScaler(checkIcon, mainAtlas);
            instantlyCompleteLabel.text = TextManager.Instance["BottomBar.FastAchievementsLabel"];
            // Copies the serialized list into the colors array in the same order.
            int i = 0;
            colors = new Color[questTypeColors.Count];
            foreach(Color color in questTypeColors)
            {
                colors[i] = color;
                ++i;
            }
        }

        /// <summary>
        /// 퀘스트 정보를 셋팅한다.
        /// </summary>
        /// <param name="questContainerToUse">퀘스트 컨테이너</param>
        public void SetItemInfo(QuestContainer questContainerToUse, QuestController.QuestTapType _tapType)
        {
            // A null container leaves the row exactly as it was.
            if(questContainerToUse != null)
            {
                message.text = questContainerToUse.Description;

                // Resets the reward area so nothing from a previous quest survives: icon visible,
                // portrait hidden, no sprite and no count.
                rewardIcon.gameObject.SetActive(true);
                portrait.gameObject.SetActive(false);
                
                presentIcon.SetSprite(null);
                questRewardCount.text = string.Empty;
                
                if(_tapType == QuestController.QuestTapType.TapQuest)
                {
                    instantlyCompleteButton.SetActive(false);
					block.gameObject.SetActive(false);
                    questDday.enabled = true;
                    // There are three quest-tab states. A quest that is neither activated, paid
                    // nor succeeded shows the block overlay and disables both button colliders.
                    // One that is not activated but is paid or succeeded disables the colliders
                    // without the overlay. An activated quest enables them. SetButtonEnable may
                    // later re-enable the succeed collider.
                    if(!questContainerToUse.QuestActivated && !questContainerToUse.IsPaidReward && !questContainerToUse.QuestSucceed)
                    {
                        block.gameObject.SetActive(true);
                        refreshButton.GetComponent<Collider>().enabled = false;
                        succeedButton.GetComponent<Collider>().enabled = false;
                    }
                    else if(!questContainerToUse.QuestActivated)
                    {
                        refreshButton.GetComponent<Collider>().enabled = false;
                        succeedButton.GetComponent<Collider>().enabled = false;
                    }
                    else
                    {
                        refreshButton.GetComponent<Collider>().enabled = true;
                        succeedButton.GetComponent<Collider>().enabled = true;
                    }
                    // Set before SetButtonEnable, which replaces it with the lock sprite for an
                    // inactive, unfinished quest.
                    questType.spriteName = "quest_icon_default";
                    SetButtonEnable(questContainerToUse.ProgressCompleted, questContainerToUse.QuestActivated, questContainerToUse.QuestSucceed
                                    , questContainerToUse.IsPaidReward, _tapType);
                }
                else
                {
					// Achievement tab: no countdown, no overlay, and all three buttons clickable.
					// Disabling the day label here also makes the SetDate methods ignore later
					// calls.
					questDday.enabled = false;
					block.gameObject.SetActive(false);
                    refreshButton.GetComponent<Collider>().enabled = true;
                    succeedButton.GetComponent<Collider>().enabled = true;
                    instantlyCompleteButton.GetComponent<Collider>().enabled = true;
                    
                    // The instant-complete price comes from the shop product keyed by the
                    // container's ProductId.
                    ShopStorage.ProductInfo achievementCompletedProduct = ModelManager.Instance.ShopStorage.AchievementCompleteProducts[questContainerToUse.ProductId];
                    
                    instantlyCompletePrice.text = achievementCompletedProduct.Price.ToString();
                    questType.spriteName = "quest_icon_default";
                    SetButtonEnable(questContainerToUse.ProgressCompleted, questContainerToUse.QuestActivated, questContainerToUse.QuestSucceed
                                    , questContainerToUse.IsPaidReward, _tapType);
                }
                
                if(questContainerToUse.Rewards != null)
                {
                    // More than one reward collapses to a single generic present icon centred at
                    // the origin with no count. Exactly one reward shifts the icon 40 units left
                    // to make room for its count. Zero rewards keep the cleared state.
                    if(questContainerToUse.Rewards.Count > 1)
                    {
                        presentIcon.SetSprite("common_present_fp");
                        questRewardCount.enabled = false;
                        rewardIcon.transform.localPosition = new Vector3(0, 0, 0);
                    }
                    else if(questContainerToUse.Rewards.Count > 0)
                    {
                        questRewardCount.enabled = true;
                        rewardIcon.transform.localPosition = new Vector3(-40, 0, 0);
                        // The loop body runs once here, since Count is 1. The pair's key says what
                        // the reward is, and its value is the count text shown as is.
                        foreach(KeyValuePair<QuestContainer.RewardData, string> reward in questContainerToUse.Rewards)
                        {
                            QuestContainer.RewardData data = reward.Key;

                            // Currency-like rewards each pick a fixed atlas sprite; the gold
                            // summon stone uses summonstone_1, while silver and ruby stones both
                            // use summonstone_2. A type not listed keeps the cleared icon with no
                            // sprite and no count.
                            switch(data.rewardType)
                            {
                            case RewardType.ruby: 
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("common_ruby");
                                questRewardCount.text = reward.Value;
                                break;
                            case RewardType.crystal: 
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("common_crystal");
                                questRewardCount.text = reward.Value;
                                break;
                            case RewardType.ap: 
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("common_ap");
                                questRewardCount.text = reward.Value;
                                break;
                            case RewardType.gotcha_Ticket:
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("common_gotcha_ticket");
                                questRewardCount.text = reward.Value;
                                break;
                            case RewardType.gotcha_Mileage:
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("mileage_gotcha_button_icon");
                                questRewardCount.text = reward.Value;
                                break;

                            case RewardType.present_Point:
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("common_present");
                                questRewardCount.text = reward.Value;
                                break;
                            case RewardType.summon_Stone_Gold:
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("summonstone_1");
                                questRewardCount.text = reward.Value;
                                break;
                            case RewardType.summon_Stone_Silver:
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("summonstone_2");
                                questRewardCount.text = reward.Value;
                                break;
                            case RewardType.summon_Stone_Ruby:
                                rewardIcon.enabled = true;
                                presentIcon.SetSprite("summonstone_2");
                                questRewardCount.text = reward.Value;
                                break;

                            // Item rewards hide the atlas icon by default. Characters and weapons
                            // show a thumbnail in the portrait instead, while useable items turn
                            // the atlas icon back on with their own sprite.
                            case RewardType.item:
                                rewardIcon.enabled = false;
                                questRewardCount.enabled = true;
                                questRewardCount.text = reward.Value;
                                switch(data.inventoryType)
                                {
                                case InventoryType.character: 
									// The portrait appears only when the actor data exists and has
									// a SkinName. Otherwise neither portrait nor icon is visible,
									// only the count.
									System.Collections.Hashtable actorInfo = ModelManager.Instance.LocalDataStorage.GetActorInfo(data.itemId);
									if(actorInfo != null)
									{
										if(actorInfo.ContainsKey("SkinName"))
										{
											portrait.mainTexture = ResourceManager.Instance.LoadThumbResource(actorInfo["SkinName"] as string);
											portrait.gameObject.SetActive(true);
										}
									}
                                    rewardIcon.enabled = false;
                                    break;
                                case InventoryType.weapon: 
                                    portrait.gameObject.SetActive(true);
                                    portrait.mainTexture = ResourceManager.Instance.LoadThumbResource(WeaponModel.GetKeyImageFromID(data.itemId));
                                    rewardIcon.enabled = false;
                                    break;
                                case InventoryType.useable://아이템
                                    rewardIcon.enabled = true;
                                    // Useable item types not listed keep the icon enabled but with
                                    // no sprite.
                                    switch(data.useableItemType)
                                    {
                                    case UseableItemType.berserk:
                                        presentIcon.SetSprite("shop_berserk");
                                        break;
                                    case UseableItemType.revival:
                                        presentIcon.SetSprite("shop_resurrection");
                                        break;
                                    case UseableItemType.shield:
                                        presentIcon.SetSprite("shop_shield");
                                        break;
                                    case UseableItemType.rubyplus:
                                        presentIcon.SetSprite("shop_rubyplus");
                                        break;
                                    case UseableItemType.magnet:
                                        presentIcon.SetSprite("shop_magnet");
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 컨펌 / 리프레쉬 버튼 셋팅
        /// </summary>
        public void SetButtonEnable(bool enable, bool refreshEnable)
        {
            // When completed, only the succeed button shows, progress is forced to 100% and the
            // done check icon is used. When not completed, the refresh button follows
            // refreshEnable and the quest-type label shows only while refresh is hidden. In that
            // case the progress bar is left as it was.
            if(enable)
            {
                succeedButton.SetActive(true);
                refreshButton.SetActive(false);
                instantlyCompleteButton.SetActive(false);
                questTypeLabel.enabled = false;
                setProgressBarValue(1f);
                questCheckIcon.SetSprite("Quest_Icon_Done");
            }
            else
            {
                succeedButton.SetActive(false);
                refreshButton.SetActive(refreshEnable);
                questTypeLabel.enabled = !refreshEnable;
                questCheckIcon.SetSprite("quest_Icon_question");
            }
        }
        
        /// <summary>
        /// Chooses the visible buttons and status icons from the quest's flags. Every completed
        /// state fills the progress bar and uses the done icon, while an incomplete state leaves
        /// the bar untouched and uses the question icon.
        /// </summary>
        public void SetButtonEnable( bool isProgressCompleted, 
                                     bool questActived, 
                                     bool questSuccessCheck, 
                                     bool isPaidReward, 
                                     QuestController.QuestTapType type)
        {
            if(type == QuestController.QuestTapType.TapQuest)
            {
                // Checks run in this order on the quest tab. A paid reward shows only the success
                // panel. Otherwise a succeeded or activated quest shows the succeed button, and a
                // completed quest that is neither shows no button.
                if(isProgressCompleted)
                {
                    if(isPaidReward)
                    {
                        succeedButton.SetActive(false);
                        refreshButton.SetActive(false);
                        questSuccess.SetActive(true);
                        setProgressBarValue(1f);
                        questCheckIcon.SetSprite("Quest_Icon_Done");
                    }
                    else if(questSuccessCheck)
                    {
                        succeedButton.SetActive(true);
                        refreshButton.SetActive(false);
                        questSuccess.SetActive(false);
                        // For example, a quest that is completed and succeeded but not activated
                        // had both colliders disabled by SetItemInfo. This line makes the succeed
                        // button clickable again.
                        succeedButton.GetComponent<Collider>().enabled = true;
                        
                        setProgressBarValue(1f);
                        questCheckIcon.SetSprite("Quest_Icon_Done");
                    }
                    else if(questActived)
                    {
                        succeedButton.SetActive(true);
                        refreshButton.SetActive(false);
                        questSuccess.SetActive(false);
                        setProgressBarValue(1f);
                        questCheckIcon.SetSprite("Quest_Icon_Done");
                    }
                    else
                    {
                        succeedButton.SetActive(false);
                        refreshButton.SetActive(false);
                        questSuccess.SetActive(false);
                        setProgressBarValue(1f);
                        questCheckIcon.SetSprite("Quest_Icon_Done");
                    }
                }
                else
                {
                    // Activated incomplete quests offer refresh. Inactive ones show no buttons and
                    // switch the type icon to the lock sprite.
                    if(questActived)
                    {
                        succeedButton.SetActive(false);
                        refreshButton.SetActive(true);
                        questSuccess.SetActive(false);
                        
                        questCheckIcon.SetSprite("quest_Icon_question");
                    }
                    else
                    {
                        succeedButton.SetActive(false);
                        refreshButton.SetActive(false);
                        questSuccess.SetActive(false);
                        
                        questCheckIcon.SetSprite("quest_Icon_question");
                        questType.spriteName = "quest_icon_lock";
                    }
                }
            }
            else
            {
                // The achievement tab never offers refresh. Completed achievements hide instant
                // completion and show the success panel once paid, or the succeed button
                // otherwise. Incomplete ones show only the instant-complete button.
                refreshButton.SetActive(false);
                if(isProgressCompleted)
                {
                    instantlyCompleteButton.SetActive(false);
                    if(isPaidReward)
                    {
                        succeedButton.SetActive(false);
                        questSuccess.SetActive(true);
                        setProgressBarValue(1f);
                        questCheckIcon.SetSprite("Quest_Icon_Done");
                    }
                    else if(questSuccessCheck)
                    {
                        succeedButton.SetActive(true);
                        questSuccess.SetActive(false);
                        setProgressBarValue(1f);
                        questCheckIcon.SetSprite("Quest_Icon_Done");
                    }
                    else
                    {
                        succeedButton.SetActive(true);
                        questSuccess.SetActive(false);
                        setProgressBarValue(1f);
                        questCheckIcon.SetSprite("Quest_Icon_Done");
                    }
                }
                else
                {
                    succeedButton.SetActive(false);
                    questSuccess.SetActive(false);
                    instantlyCompleteButton.SetActive(true);
                    questCheckIcon.SetSprite("quest_Icon_question");
                }
            }
        }
        
        /// <summary>
        /// Each SetDate variant fills a localized template with its parts. It writes only while the
        /// day label is enabled, which SetItemInfo turns off on the achievement tab.
        /// </summary>
        public void SetDateDayType(string dd)
        {
            string date = string.Format(TextManager.Instance["Quest.DaySetDays"], dd);
            if(questDday.enabled) questDday.text = date;
        }

        public void SetDateType(string hh, string mm)
        {
            string date = string.Format(TextManager.Instance["Quest.DaySet"], hh, mm);
            if(questDday.enabled) questDday.text = date;
        }
        
        public void SetDateMinuteType(string mm)
        {
            string date = string.Format(TextManager.Instance["Quest.DaySetMinute"], mm);
            if(questDday.enabled) questDday.text = date;
        }
        
        public void SetDateTypeSecond(string ss)
        {
            string date = string.Format(TextManager.Instance["Quest.DaySetSecond"], ss);
            if(questDday.enabled) questDday.text = date;
        }

        /// <summary>
        /// Expects a fraction from 0 to 1. The label shows the floored percentage; for example,
        /// 0.456 shows 45%.
        /// </summary>
        public void setProgressBarValue(float progressValue)
        {
            progress.sliderValue = progressValue;
            
            this.progressValue.text = Mathf.Floor(progressValue * 100) + "%";
        }

        /// <summary>
        /// Passes the text and colours straight to StringUtil.Coloring and returns its result.
        /// </summary>
        private string addStringColor(string colorTargetString, Color[] stirngForColor)
        {
            return StringUtil.Coloring (colorTargetString, stirngForColor);
        }

    }
}
