/*
 * Localizes the random-name button and the caution label, skipping any label that is not assigned,
 * before base initialization runs; teardown only calls the base.
 */
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI {
public class NicknamePopupView : PopupView {

				[SerializeField]
				private UILabel2					randomNameButtonLabel;
				[SerializeField]
				private UILabel2					cautionLabel;

		public override void Init ()
		{
						if(randomNameButtonLabel != null)
						{
								randomNameButtonLabel.text = TextManager.Instance["Settings.AutoUserIdSetting"];
						}

			if(cautionLabel != null)
			{
				cautionLabel.text = TextManager.Instance["Settings.UserIdSettingAdd.Contents"];
			}

						base.Init ();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
}
}
