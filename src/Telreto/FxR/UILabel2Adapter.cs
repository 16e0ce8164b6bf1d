/*
 * Exposes a UILabel2 on the same GameObject through the BaseLabelAdapter members, fetching the
 * label once and caching it.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR
{
	[RequireComponent(typeof(UILabel2))]
	public class UILabel2Adapter : BaseLabelAdapter 
	{
		UILabel2 _targetLabel = null;

		protected UILabel2 targetLabel
		{
			get
			{
				if (_targetLabel == null)
				{
					_targetLabel = gameObject.GetComponent<UILabel2>();
				}
				
				return _targetLabel;
			}
		}
		
		public override string text 
		{
			get 
			{
				if (targetLabel != null)
				{
					return _targetLabel.text;
				}
				
				return string.Empty;
			}
			set 
			{
				if (targetLabel != null)
				{
					_targetLabel.text = value;
				}
			}
		}
		
		public override Vector2 relativeSize
		{
			get 
			{
				if (targetLabel != null)
				{
					return _targetLabel.relativeSize;
				}
				
				return Vector2.zero;
			}
		}

		/// <summary>
		/// Multiplies localScale by the label's relative size, so scale (20,20) and relative size
		/// (5,1) give (100,20); without a label it is just the scale.
		/// </summary>
		public override Vector2 totalLocalSize
		{
			get 
			{
				Vector2 ret = transform.localScale;
				
				if (targetLabel != null)
				{
					Vector2 s = _targetLabel.relativeSize;
					ret.x *= s.x;
					ret.y *= s.y;
				}
				
				return ret;
			}
		}

		/// <summary>
		/// Taken from the x scale alone, without reading the label.
		/// </summary>
		public override float fontSize
		{
			get 
			{
				return transform.localScale.x;
			}
		}
	}
}
