/*
 * Popup view whose Init and OnDestroy only defer to PopupView, adding no behavior.
 */
using Telreto.FxR;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

using UnityEngine;

namespace Telreto.FxR.GUI {
	public class BackUpCodePopupView : PopupView {
		public override void Init() {
			base.Init();
        }
		protected override void OnDestroy() {
			base.OnDestroy();
		}
    }
}
