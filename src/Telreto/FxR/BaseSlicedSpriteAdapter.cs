using UnityEngine;

namespace Telreto.FxR
{
	/// <summary>
	/// Sprite adapter for sliced sprites (UISlicedSprite, tk2dSlicedSprite), which can also be resized.
	/// </summary>
	public abstract class BaseSlicedSpriteAdapter : BaseSpriteAdapter
	{
		public abstract Vector2 dimensions { get; set; }
	}
}
