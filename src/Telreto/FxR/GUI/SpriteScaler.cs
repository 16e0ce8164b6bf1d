/*
 * Fits an NGUI sprite into a fixed box by setting its transform's local scale from the sprite's
 * inner rect size in the atlas. The box size is the item's local scale at construction, or the
 * width and height passed in. SetSprite with a name applies the sprite, sets its colour unless
 * told to keep it, then rescales only when an atlas was given. An empty or null name makes the
 * sprite fully transparent instead.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class SpriteScaler
	{
		private UISprite item;
		private UIAtlas atlas;
		private float fixedHeight;
		private float fixedWidth;
		
		public SpriteScaler(UISprite item, UIAtlas atlas)
		{
			this.item = item;
			fixedWidth = item.transform.localScale.x;
			fixedHeight = item.transform.localScale.y;
			this.atlas = atlas;
		}
		
		public SpriteScaler(UISprite item, float width, float height, UIAtlas atlas)
		{
			this.item = item;
			fixedWidth = item.transform.localScale.x;
			fixedHeight = item.transform.localScale.y;
			
			// These replace the scale values read just above, so the box always uses the explicit
			// size.
			fixedWidth = width;
			fixedHeight = height;
			
			this.atlas = atlas;
		}
		
		public UISprite sprite
		{
			get { return item; }
		}
		
		public void SetSprite()
		{
			item.color = new Color(0f, 0f, 0f, 0f);
		}
		
		public void SetSprite(string spritename)
		{
			SetSprite(spritename, false);
		}
		
		public void SetSprite(string spritename, bool remainColor)
		{
			if (string.IsNullOrEmpty(spritename))
			{
				SetSprite();
				return;
			}

			if (!remainColor)
			{
				item.color = new Color(255f, 255f, 255f, 255f);
			}
			item.spriteName = spritename;
			
			if (atlas != null)
			{
				AutoScale(spritename);
			}
		}
		
		private void AutoScale(string spritename)
		{
			Vector2 result = GetOriginVectorByName(spritename);
			// Too wide and relatively wider than the box: scale to fixed width. Example: 200x50
			// into 100x100 gives 100x25.
			if (result.x > fixedWidth && (result.y < fixedHeight || result.x * fixedHeight > result.y * fixedWidth))
			{
				item.transform.localScale = new Vector3(fixedWidth, result.y * (fixedWidth/result.x));
			} else if (result.x < fixedWidth && result.y < fixedHeight)
			{
				item.transform.localScale = new Vector3(result.x, result.y);
				
			} else
			{
				item.transform.localScale = new Vector3((result.x * (fixedHeight/result.y)), fixedHeight);
			}
			
		}
		
		public Vector2 GetOriginVectorByName(string name)
		{
			// The atlas must be non-null and hold this name; size is the inner rect's extent.
			float width = atlas.GetSprite(name).inner.xMax - atlas.GetSprite(name).inner.xMin;
			float height = atlas.GetSprite(name).inner.yMax - atlas.GetSprite(name).inner.yMin;
			return new Vector2(width, height);
			
		}
		
	}
}
