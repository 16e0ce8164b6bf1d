/*
 * Maps the dimensions, color and alpha of BaseSlicedSpriteAdapter onto a tk2dSlicedSprite on the
 * same object, which is looked up once and cached.
 */
using UnityEngine;

namespace Telreto.FxR {
	[RequireComponent(typeof(tk2dSlicedSprite))]
	public class tk2dSlicedSpriteAdapter : BaseSlicedSpriteAdapter {
		private tk2dSlicedSprite 			_targetSprite;
		
		protected tk2dSlicedSprite targetSprite {
			get {
				if(_targetSprite == null) {
					_targetSprite = gameObject.GetComponent<tk2dSlicedSprite>();
				}
				return _targetSprite;
			}
		}

		public override Vector2 dimensions {
			get {
				return targetSprite.dimensions;
			}
			set{
				targetSprite.dimensions = value;
			}
		}

		protected Vector2 textureSize {
			get {
				if(targetSprite == null) return Vector2.zero;
				if (_targetSprite.Collection.textures [0] == null)
					return Vector2.zero;

				tk2dSpriteDefinition definition = _targetSprite.Collection.spriteDefinitions [_targetSprite.spriteId];
				Texture texture = _targetSprite.Collection.textures [0];

				// The span from uvs[0] to uvs[3] is the fraction of the first texture that the
				// sprite covers; a width span of 0.25 on a 512-pixel texture gives 128 pixels.
				Vector2[]	uvs		= definition.uvs;
				float		width	= uvs[3].x - uvs[0].x;
				float		height	= uvs[3].y - uvs[0].y;

				return new Vector2(texture.width * width, texture.height * height);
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
				// Color is a struct, so alpha is changed on a copy and written back through the
				// color setter.
				Color c = color;
				c.a = value;
				color = c;
			}
		}
	}
}
