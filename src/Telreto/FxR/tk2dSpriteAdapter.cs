/*
 * Maps the color and alpha of BaseSpriteAdapter onto a cached tk2dSprite on the same object;
 * setting alpha copies the color struct, changes only its alpha and writes it back.
 */
using UnityEngine;

namespace Telreto.FxR {
	[RequireComponent(typeof(tk2dSprite))]
	public class tk2dSpriteAdapter : BaseSpriteAdapter {
		private tk2dSprite			_targetSprite;
		
		protected tk2dSprite targetSprite {
			get {
				if(_targetSprite == null) {
					_targetSprite = gameObject.GetComponent<tk2dSprite>();
				}
				return _targetSprite;
			} 
		}

		public override Color color {
			get {
				return targetSprite.color;
			}
			set {
				targetSprite.color = value;
			}
		}

		public override float alpha {
			get {
				return color.a;
			}
			set {
				Color c = color;
				c.a = value;
				color = c;
			}
		}
	}
}
