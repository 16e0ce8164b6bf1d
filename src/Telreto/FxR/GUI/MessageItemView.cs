/*
 * One row of the message and present inbox. SetItemInfo resets the row's buttons, shows the
 * sender's face for friend senders, and sets the message and amount. It chooses an icon or
 * portrait from the reward type, and for items from the inventory and usable-item types, then
 * shows the remaining time. It subscribes to the present's OnTimerChanged so the countdown keeps
 * refreshing; that delegate is cleared when the row is rebound and when it is destroyed. If a
 * character or weapon item cannot be resolved locally, it calls the versionInvalidate callback,
 * marks the controller and shows a "Rabbit" fallback thumbnail.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Telreto.FxR.GUI
{
	public class MessageItemView : ViewBase
	{
		[SerializeField]
		private LazyTexture face;
		[SerializeField]
		private UILabel2 left;
		[SerializeField]
		private UILabel2 message;

		[SerializeField]
		private UISprite spriteIcon;
		[SerializeField]
		private UITexture portrait;
		[SerializeField]
		private UIAtlas mainAtlas;

		[SerializeField]
		private UILabel2 amount;

		[SerializeField]
		private UILabel2 receiveLabel;

		[SerializeField]
		private GameObject deleteButton;

		[SerializeField]
		private GameObject itemInfo;
		[SerializeField]
		private GameObject aVoteButton;
		[SerializeField]
		private GameObject bVoteButton;

		[SerializeField]
		private GameObject receiveButton;

        [SerializeField]
        UILabel2 teamALabel;
        [SerializeField]
        UILabel2 teamBLabel;

		/// <summary>
		/// Created in Init from spriteIcon and mainAtlas; it sets the icon by sprite name, or with
		/// no name for unknown types.
		/// </summary>
		SpriteScaler presentIcon;

		/// <summary>
		/// Present shown by this row, kept so its OnTimerChanged delegate can be cleared later.
		/// </summary>
		PresentModel presentToUse;

        public string WinThumNailUrl;

		public override void Init()
        {
            base.Init();
			presentIcon = new SpriteScaler(this.spriteIcon, this.mainAtlas);

            teamALabel.text = TextManager.Instance["WinVote.TeamA"];
            teamBLabel.text = TextManager.Instance["WinVote.TeamB"];

            // The result is null when the controller is not a MessageItemController; it is used
            // only on the unresolved-item paths in SetItemInfo.
            messageItemController = this.controller as MessageItemController;
        }

        private int prvMinute = -1;
        private int prvDay;
        private int prvHour;

        private MessageItemController messageItemController;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clears the timer delegate so later ticks no longer call SetLeft on a destroyed row.
            if (this.presentToUse)
            {
                this.presentToUse.OnTimerChanged = null;
            }
        }

        public void SetItemInfo(PresentModel presentToUse, Action versionInvalidate)
        {
            // Every bind starts from the same button state: item info and receive button shown,
            // vote and delete buttons hidden.
            this.itemInfo.SetActive(true);
            this.aVoteButton.SetActive(false);
            this.bVoteButton.SetActive(false);
            this.receiveButton.SetActive(true);
            this.deleteButton.SetActive(false);

            // Assigning null drops every handler on the previous present, not only the one this
            // row added.
            if (this.presentToUse)
            {
                this.presentToUse.OnTimerChanged = null;
            }

            if (presentToUse != null)
            {
                string name = string.Empty;

                // A face is shown only for friend senders that are found in FriendsStorage; all
                // other senders hide it.
                if (presentToUse.SenderType == PresentModel.SenderTypeEnum.Friend)
                {
                    FriendModel friend = ModelManager.Instance.FriendsStorage[presentToUse.Sender];
                    if (friend != null)
                    {
                        this.face.gameObject.SetActive(true);
                        this.face.SetTexture(friend.ProfileImageUrl);
                        name = friend.Name;
                    }
                    else
                    {
                        this.face.gameObject.SetActive(false);
                    }
                }
                else
                {
                    this.face.gameObject.SetActive(false);
                }

                this.message.text = presentToUse.Message;
                this.SetAmount(presentToUse);
                // Receivable is the default; the none and coupon reward types switch the label to
                // the delete text below.
                this.SetReceivable(true);

                this.spriteIcon.enabled = true;
                this.portrait.gameObject.SetActive(false);

                switch (presentToUse.RewardType)
                {
                    // These three types share one message icon and cannot be received, only
                    // deleted.
                    case RewardType.none:
                    case RewardType.online_Promotion_Coupon:
                    case RewardType.in_Game_Coupon:
                        this.SetReceivable(false);
                        this.presentIcon.SetSprite("Present_Icon_Message");
                        break;
                    case RewardType.ruby:
                        this.presentIcon.SetSprite("common_ruby");
                        break;
                    case RewardType.crystal:
                        this.presentIcon.SetSprite("common_crystal");
                        break;
                    case RewardType.ap:
                        this.presentIcon.SetSprite("common_ap");
                        break;
                    case RewardType.gotcha_Ticket:
                        this.presentIcon.SetSprite("common_gotcha_ticket");
                        break;
                    case RewardType.gotcha_Mileage:
                        this.presentIcon.SetSprite("mileage_gotcha_button_icon");
                        break;
                    case RewardType.present_Point:
                        this.presentIcon.SetSprite("common_present");
                        break;
                    case RewardType.summon_Stone_Gold:
                        this.presentIcon.SetSprite("summonstone_1");
                        break;
                    case RewardType.summon_Stone_Silver:
                        this.presentIcon.SetSprite("summonstone_2");
                        break;
                    case RewardType.summon_Stone_Ruby:
                        this.presentIcon.SetSprite("summonstone_2");
                        break;
                    case RewardType.item:
                        switch (presentToUse.InventoryType)
                        {
                            case InventoryType.none:
                                this.presentIcon.SetSprite();
                                break;
                            case InventoryType.character:
                                // Looks up the actor by item id and uses its SkinName entry to
                                // choose the thumbnail; if the actor is not found, the row uses
                                // the fallback.
                                Hashtable actor = ModelManager.Instance.LocalDataStorage.GetActorInfo(presentToUse.Item_id);
                                if (actor != null)
                                {
                                    if (actor.ContainsKey("SkinName"))
                                    {
                                        this.portrait.mainTexture = ResourceManager.Instance.LoadThumbResource(actor["SkinName"] as string);
                                    }
                                }
                                else
                                {
                                    versionInvalidate();

                                    this.messageItemController.IsVersionValidate = false;
                                    this.portrait.mainTexture = ResourceManager.Instance.LoadThumbResource("Rabbit");
                                }

                                // Characters and weapons show a portrait instead of the icon and
                                // hide the amount label.
                                this.portrait.gameObject.SetActive(true);
                                this.spriteIcon.enabled = false;
                                this.amount.enabled = false;
                                break;
                            case InventoryType.weapon:
                                this.portrait.gameObject.SetActive(true);
                                // The weapon thumbnail comes from the key image for the item id; a
                                // null texture is treated as an unresolved item.
                                Texture resource = ResourceManager.Instance.LoadThumbResource(WeaponModel.GetKeyImageFromID(presentToUse.Item_id));
                                if (resource != null)
                                {
                                    this.portrait.mainTexture = resource;
                                }
                                else
                                {
                                    versionInvalidate();

                                    this.messageItemController.IsVersionValidate = false;
                                    this.portrait.mainTexture = ResourceManager.Instance.LoadThumbResource("Rabbit");
                                }

                                this.spriteIcon.enabled = false;
                                this.amount.enabled = false;
                                break;
                            case InventoryType.useable:
                                switch (presentToUse.UseableItemType)
                                {
                                    case UseableItemType.none:
                                        this.presentIcon.SetSprite();
                                        break;
                                    case UseableItemType.berserk:
                                        this.presentIcon.SetSprite("shop_berserk");
                                        break;
                                    case UseableItemType.revival:
                                        this.presentIcon.SetSprite("shop_resurrection");
                                        break;
                                    case UseableItemType.shield:
                                        this.presentIcon.SetSprite("shop_shield");
                                        break;
                                    case UseableItemType.rubyplus:
                                        this.presentIcon.SetSprite("shop_rubyplus");
                                        break;
                                    case UseableItemType.magnet:
                                        this.presentIcon.SetSprite("shop_magnet");
                                        break;
                                }


                                break;
                        }

                        break;
                    default:
                        this.presentIcon.SetSprite();
                        break;
                }

                // Shows the remaining time at once; later updates come from the timer delegate
                // below.
                SetLeft(presentToUse);

                // Stored before subscribing so that OnDestroy and the next bind can clear this
                // present's delegate.
                this.presentToUse = presentToUse;

                this.presentToUse.OnTimerChanged += () => {
                    SetLeft(presentToUse);
                };
            }
        }

        void SetAmount(PresentModel presentToUse)
        {
            // The amount label is hidden below 1 (for example 0), although its text is still
            // written.
            this.amount.enabled = presentToUse.Amount >= 1;
            this.amount.text = string.Format("{0}", presentToUse.Amount);
        }

        void SetLeft(PresentModel presentToUse)
        {
            // The cast truncates and the +1 rounds up, so 59.4 seconds becomes 60 and shows "1
            // minute". Only the largest non-zero unit is shown: 90062 seconds gives 1 day. An
            // ExpireTimer of 0 shows 1 second.
            int remainSecond = (int)presentToUse.ExpireTimer + 1;
            int remainDay = remainSecond / (24 * 60 * 60);
            remainSecond = remainSecond % (24 * 60 * 60);

            int remainHour = remainSecond / (60 * 60);
            remainSecond = remainSecond % (60 * 60);

            int remainMin = remainSecond / 60;
            remainSecond = remainSecond % 60;
            if (remainDay > 0)
            {
                this.left.text = string.Format("{0}{1} {2}", remainDay, TextManager.Instance["Common.Time.Day"], TextManager.Instance["Common.Time.Remain"]);
            }
            else
            {
                if (remainHour > 0)
                {
                    this.left.text = string.Format("{0}{1} {2}", remainHour, TextManager.Instance["Common.Time.Hour"], TextManager.Instance["Common.Time.Remain"]);
                }
                else
                {
                    if (remainMin > 0)
                    {
                        this.left.text = string.Format("{0}{1} {2}", remainMin, TextManager.Instance["Common.Time.Minute"], TextManager.Instance["Common.Time.Remain"]);
                    }
                    else
                    {
                        this.left.text = string.Format("{0}{1} {2}", remainSecond, TextManager.Instance["Common.Time.Second"], TextManager.Instance["Common.Time.Remain"]);
                    }
                }
            }
        }

        /// <summary>
        /// Changes only the label text, between the receive and delete strings; button visibility
        /// is not touched.
        /// </summary>
        private void SetReceivable(bool enable)
        {
            if (enable)
            {
                this.receiveLabel.text = TextManager.Instance["Message.StableLabels.Receive"];
            }
            else
            {
                this.receiveLabel.text = TextManager.Instance["Main.StableLabels.MessageDelete"];
            }
        }
    }
}
