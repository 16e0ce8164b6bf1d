using UnityEngine;

namespace Telreto.FxR
{
	/// <summary>
	/// Common face of the sprite kinds (UISprite, tk2dSprite); color and alpha are properties so a
	/// tween can drive them.
	/// </summary>
	public abstract class BaseSpriteAdapter : MonoBehaviour
	{
		public abstract Color color { get; set; }

		public abstract float alpha { get; set; }
	}
}
