/*
 * Passes color and alpha through to a UISprite on the same GameObject, which is looked up once and
 * then cached.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR
{
	[RequireComponent(typeof(UISprite))]
	public class UISpriteAdapter : BaseSpriteAdapter 
	{
		UISprite _targetSprite = null;

		protected UISprite targetSprite
		{
			get
			{
				if (_targetSprite == null)
				{
					_targetSprite = gameObject.GetComponent<UISprite>();
				}
			
				return _targetSprite;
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
