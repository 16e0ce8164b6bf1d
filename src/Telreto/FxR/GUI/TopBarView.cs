/*
 * Top bar view that shows the player's money and cash and the localised labels of its buttons.
 * Init subscribes OnMoneyRetrieved to the user-data change event, calls it once to fill the
 * labels, loads the button texts and shows the friend-invite button; OnDestroy removes the
 * subscription. SetHidableActive shows or hides the extra buttons and switches the bar background
 * to match.
 */
using System.Collections;
using UnityEngine;
using Telreto.FxR.GUI;
using Hashtable = System.Collections.Hashtable;

namespace Telreto.FxR.GUI
{
    public class TopBarView : ViewBase
    {
        [SerializeField]
        private UILabel2 rubyLabel;
        [SerializeField]
        private UILabel2 crystalLabel;
        [SerializeField]
        private GameObject hidables;
        [SerializeField]
        private UISlicedSprite background;
        [SerializeField]
        private UILabel2 guideBookLabel;
        [SerializeField]
        private UILabel2 mailBoxLabel;
        [SerializeField]
        private UILabel2 friendInviteLabel;
        [SerializeField]
        private UILabel2 noticeLabel;
        [SerializeField]
        private UILabel2 helpLabel;

        [SerializeField]
        private GameObject friendInviteButton;

        /// <summary>
        /// Exposes the mailbox badge and its count text for other code to update.
        /// </summary>
        public Transform MailboxNotification { get { return mailboxNotification; } }
        public string MailboxNotificationCount { get { return mailboxNotificationCount.text; } set { mailboxNotificationCount.text = value; } }

        [SerializeField]
        private Transform mailboxNotification;
        [SerializeField]
        private UILabel2 mailboxNotificationCount;

        public override void Init()
        {
            base.Init();
            UserDataStorage userDataStorage = ModelManager.Instance.UserDataStorage;
            if (userDataStorage != null)
            {
                userDataStorage.UserDataChangedEvent += OnMoneyRetrieved;
            }
            // Called once here as well, so the labels are filled before any change event arrives.
            OnMoneyRetrieved();

            LoadLabel();

            friendInviteButton.SetActive(true);
        }

        private void LoadLabel()
        {
            guideBookLabel.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.Guidebook"];
            mailBoxLabel.text = TextManager.Instance["TopBar.MessagePop"];
            friendInviteLabel.text = TextManager.Instance["TopBar.FriendPop"];
            noticeLabel.text = TextManager.Instance["TopBar.NoticePop"];
            helpLabel.text = TextManager.Instance["TopBar.HelpPop"];
        }

        /// <summary>
        /// Money goes to the ruby label and Cash to the crystal label. Either label may be
        /// unassigned and is then skipped, and nothing happens without a UserDataStorage.
        /// </summary>
        public void OnMoneyRetrieved()
        {
            if (ModelManager.Instance.UserDataStorage == null)
            {
                return;
            }

            if (rubyLabel != null)
            {
                rubyLabel.text = ModelManager.Instance.UserDataStorage.Money.ToString ();
            }



            if (crystalLabel != null)
            {
                crystalLabel.text = ModelManager.Instance.UserDataStorage.Cash.ToString ();
            }
        }


        //付属ボタンの表示、非表示
        public void SetHidableActive(bool enable)
        {
            hidables.SetActive(enable);

            // The background sprite follows the hidables state, so the bar's look matches whether
            // the extra buttons are visible.
            if (enable)
            {
                background.spriteName = "header_bar";
            }
            else
            {
                background.spriteName = "header_bar_ready";
            }
        }

        protected override void OnDestroy()
        {
            // Both ModelManager and its storage are checked, since either may be gone when the
            // view is destroyed.
            if (ModelManager.Instance != null && ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= OnMoneyRetrieved;
            }

        }

    }
}
