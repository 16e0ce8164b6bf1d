using UnityEngine;

namespace Telreto.FxR
{
	/// <summary>
	/// Common face of the texture kinds (UITexture, TelretoSimpleTexture).
	/// </summary>
	public abstract class BaseTextureAdapter : MonoBehaviour
	{
		public abstract Texture mainTexture { get; set; }
	}
}
