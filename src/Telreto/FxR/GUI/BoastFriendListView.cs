/*
 * View whose Init and OnDestroy only call the ViewBase versions, adding no behavior of its own.
 */
using Telreto.FxR;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

using UnityEngine;


namespace Telreto.FxR.GUI {
	public class BoastFriendListView : ViewBase {
        
		public override void Init() {
			base.Init();
        }

		protected override void OnDestroy() {
			base.OnDestroy();
        }

    }
}
