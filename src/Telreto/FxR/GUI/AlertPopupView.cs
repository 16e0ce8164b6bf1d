/*
 * Switches an alert popup between layout variants by activating exactly one GameObject from the
 * serialized types list, chosen by index or by AlertPopupType.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class AlertPopupView : PopupView {
		public const int SingleButtonType = 0;
		public const int DoubleButtonType = 1;

		[SerializeField]
		List<GameObject> types;

		public override void ShowStyle(int type) {
			// An index past the end of the list leaves the current variant untouched.
			if(types.Count <= type) {
				// error
				return;
			}

			foreach(GameObject obj in types) {
				obj.SetActive(false);
			}

			this.types[type].SetActive(true);
		}
		/// <summary>
		/// SINGLE maps to index 0 and DOUBLE to 1; any other value changes nothing.
		/// </summary>
		public override void ShowStyle(AlertPopupType type) {
			if(type == AlertPopupType.SINGLE) {
				ShowStyle(SingleButtonType);
			} else if(type == AlertPopupType.DOUBLE) {
				ShowStyle(DoubleButtonType);
			}
		}
	}
}
