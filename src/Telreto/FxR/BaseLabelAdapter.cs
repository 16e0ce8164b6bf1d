using UnityEngine;

namespace Telreto.FxR
{
	/// <summary>
	/// Common face of the label kinds (UILabel2, EasyFontTextMesh), so views can set text and read
	/// sizes without knowing which one the object carries.
	/// </summary>
	public abstract class BaseLabelAdapter : MonoBehaviour
	{
		public abstract string text { get; set; }

		/// <summary>
		/// Size of the text in units of the font size.
		/// </summary>
		public abstract Vector2 relativeSize { get; }

		/// <summary>
		/// Size of the text in local units.
		/// </summary>
		public abstract Vector2 totalLocalSize { get; }

		public abstract float fontSize { get; }
	}
}
