/*
 * Fills one invite row from an SMS contact model and sets whether its button can be pressed. A
 * contact counts as invited when its number equals the storage's current send number or appears in
 * the saved number list, and that result is written back onto the model.
 */
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class InviteItemView : ViewBase
	{
		[SerializeField]
		private LazyTexture face;
		[SerializeField]
		private UILabel2 message;
		[SerializeField]
		private UILabel2 inviteLabel;
        [SerializeField]
        private UILabel2 name;
        [SerializeField]
		private UISprite buttonSprite;
		[SerializeField]
		private GameObject button;
		[SerializeField]
		private Color disabled;

		private Color enabledColor = new Color(1f, 1f, 1f, 1f);
        
		public override void Init()
		{
			base.Init();
		}


		public void SetItemInfo(SMSInviteModel smsInviteModelToUse)
		{
			if(smsInviteModelToUse != null)
			{
				if (smsInviteModelToUse.SMSNumber == ModelManager.Instance.SmsInviteStorage.CurrentSendInviteNum)
				{
					smsInviteModelToUse.IsInvited = true;
				}

				//친구 초대메시지 프리팹이 새로생길때 메시지 보냈던 번호들 확인
				if (ModelManager.Instance.SmsInviteStorage.InviteSaveNumList !=null)
				{
					foreach (string number in ModelManager.Instance.SmsInviteStorage.InviteSaveNumList)
					{
						if (smsInviteModelToUse.SMSNumber == number)
						{
							smsInviteModelToUse.IsInvited = true;
							break;
						}
					}
				}
                
				// Invited rows get a disabled button and the invited message; the others stay
				// tappable.
				if (smsInviteModelToUse.IsInvited)
				{
                    SetButtonEnable(false);
                    message.text = string.Format(TextManager.Instance["Invite.Invited"], smsInviteModelToUse.SMSNumber);
                    name.text = smsInviteModelToUse.SMSName;
				}
				else
				{
                    SetButtonEnable(true);

                    message.text = string.Format(TextManager.Instance["Invite.NotInvited"], smsInviteModelToUse.SMSNumber);
                    name.text = smsInviteModelToUse.SMSName;
                }
			}

            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            Hashtable configUiTable = cache["config_ui"] as Hashtable;

            // Only the presence of the key in the cached config_ui table matters. It disables the
            // button even for rows not yet invited, and this check also runs when the model is
            // null.
            if(configUiTable != null && configUiTable.ContainsKey("disable_invite"))
            {
                SetButtonEnable(false);
            }
        }


		/// <summary>
		/// Turning off the BoxCollider blocks taps; the sprite colour only shows the state.
		/// </summary>
		public void SetButtonEnable(bool enable)
		{
			button.GetComponent<BoxCollider>().enabled = enable;
			buttonSprite.color = enable ? enabledColor : disabled;
		}
	}
}
