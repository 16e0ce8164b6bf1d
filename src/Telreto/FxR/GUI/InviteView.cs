/*
 * Invite popup view. Init sets the title, SetBannerImage passes a URL to the lazily loaded banner
 * texture, and SetInviteNum prints the invited count against the maximum from the SMS invite
 * storage.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class InviteView : ViewBase
	{
		[SerializeField]
		private UILabel2 title;

		[SerializeField]
		private UILabel2 invitelabel;
		[SerializeField]
		private UILabel2 inviteNum;
		[SerializeField]
		private LazyTexture inviteBanner;

		public override void Init()
		{
			base.Init();
			
			title.text = TextManager.Instance["Invite.TryInvitePopup.Title"];
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
        public void SetBannerImage(string url)
        {
            inviteBanner.SetTexture(url);
        }
		public void SetInviteNum()
		{
		    invitelabel.text = TextManager.Instance["Invite.InviteLabel"];
            // The format receives the invited count first and the maximum second.
            inviteNum.text = string.Format(TextManager.Instance["Invite.InviteSMSFriendNum"], ModelManager.Instance.SmsInviteStorage.InvitedCount, ModelManager.Instance.SmsInviteStorage.InviteMaxNum);

		}      
	}
}
