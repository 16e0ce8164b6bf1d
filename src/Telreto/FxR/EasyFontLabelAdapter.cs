/*
 * Adapts an EasyFontTextMesh on the same object to BaseLabelAdapter, looking it up once and
 * returning empty or zero values when it is absent.
 */
using UnityEngine;

namespace Telreto.FxR {
	[RequireComponent(typeof(EasyFontTextMesh))]
	public class EasyFontLabelAdapter : BaseLabelAdapter {
		private EasyFontTextMesh 			_targetLabel;
		
		protected EasyFontTextMesh targetLabel {
			get {
				if(_targetLabel == null) {
					_targetLabel = gameObject.GetComponent<EasyFontTextMesh>();
				}
				return _targetLabel;
			}
		}

		public override string text {
			get {
				if(targetLabel != null) {
					// The targetLabel getter has just filled the cache, so the field is read
					// directly.
					return _targetLabel.Text;
				}
				return string.Empty;
			}
			set {
				if(targetLabel != null) {
					_targetLabel.Text = value;
				}
			}
		}

		public override Vector2 relativeSize {
			get {
				if(targetLabel != null) {
					// Gives the size in font-size units: a maxDistance of 120 at FontSize 30 gives
					// x = 4, and Abs keeps both parts positive.
					return new Vector2(Mathf.Abs(_targetLabel.maxDistance / _targetLabel.FontSize), Mathf.Abs(_targetLabel.maxHeight / _targetLabel.FontSize));
				}
				return Vector2.zero;
			}
		}

		public override Vector2 totalLocalSize {
			get {
				if(targetLabel != null) {
					return new Vector2(Mathf.Abs(_targetLabel.maxDistance), Mathf.Abs(_targetLabel.maxHeight));
				}
				return Vector2.zero;
			}
		}

		public override float fontSize {
			get {
				if(targetLabel != null) {
					return _targetLabel.FontSize;
				}
				return 0f;
			}
		}
	}
}
