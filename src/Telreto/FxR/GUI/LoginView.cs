using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class LoginView : ViewBase
	{
		[SerializeField]
		private Transform loginButton;

		[SerializeField]
		private Transform guestButton;

		[SerializeField]
		private UILabel2 labelKakao;

		[SerializeField]
		private UILabel2 labelGuestPlay;

		[SerializeField]
		private UILabel2 labelCopyright;

		[SerializeField]
		private UISlider progress;


		public override void Init()
		{
			base.Init();

			// The labels are filled only when all three are assigned.
			if (labelKakao != null && labelGuestPlay != null && labelCopyright != null)
			{
				labelKakao.text = TextManager.Instance["Login.StableLabels.LoginWithKakao"];
				labelGuestPlay.text = TextManager.Instance["Login.StableLabels.GuestPlay"];
				labelCopyright.text = TextManager.Instance["Login.StableLabels.Copyright"];
			}

			if (progress != null)
			{
                progress.gameObject.SetActive(false);
            }
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}


		public void SetLoginButtonVisibility(bool show)
		{
			SetButtonVisibility(loginButton, show);
		}

		public void SetProgressValue(float to)
		{
			// Any nonzero value shows the slider at that value, so 0.5 shows it at half. Exactly 0
			// hides it again.
			if (progress != null && to != 0)
			{
                progress.gameObject.SetActive(true);
				progress.sliderValue = to;
			}
            else if (progress != null)
            {
                progress.gameObject.SetActive(false);
            }
		}


	}
}
