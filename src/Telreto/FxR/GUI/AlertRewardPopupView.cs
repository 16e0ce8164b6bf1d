/*
 * Extends the alert popup with a reward text label, set only when the label is assigned.
 */
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI {
	public class AlertRewardPopupView : AlertPopupView {
		[UnityEngine.SerializeField]
		UILabel2 rewardlabel;

		public void SetRewardMessage(string value) {
			if(rewardlabel != null) {
				rewardlabel.text = value;
			}
		}
	}
}
