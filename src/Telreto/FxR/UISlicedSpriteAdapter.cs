/*
 * Maps the BaseSlicedSpriteAdapter members onto a UISlicedSprite on the same object, found once
 * and cached.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR
{
	[RequireComponent(typeof(UISlicedSprite))]
	public class UISlicedSpriteAdapter : BaseSlicedSpriteAdapter 
	{
		UISlicedSprite _targetSprite = null;
		
		protected UISlicedSprite targetSprite
		{
			get
			{
				if (_targetSprite == null)
				{
					_targetSprite = gameObject.GetComponent<UISlicedSprite>();
				}
				
				return _targetSprite;
			}
		}
		
		public override Vector2 dimensions
		{
			get
			{
				return new Vector2(transform.localScale.x, transform.localScale.y);
			}
			// The Vector2 converts to a Vector3 with z 0, so setting dimensions also sets the z
			// scale to 0.
			set
			{
				transform.localScale = value;
			}
		}
		
		public override Color color
		{
			get { return targetSprite.color; }
			set { targetSprite.color = value; }
		}
		
		public override float alpha
		{
			get { return targetSprite.alpha; }
			set { targetSprite.alpha = value; }
		}
	}
}
