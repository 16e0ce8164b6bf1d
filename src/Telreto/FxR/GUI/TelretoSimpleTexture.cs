using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// A texture drawn by the renderer on this object, without a UI widget: the texture goes to the
	/// renderer's material when there is one.
	/// </summary>
	public class TelretoSimpleTexture : MonoBehaviour
	{
		[SerializeField]
		private Texture _mainTexture;

		public Texture mainTexture
		{
			get
			{
				return _mainTexture;
			}
			set
			{
				_mainTexture = value;

				Renderer target = GetComponent<Renderer>();
				if (target != null && target.material != null)
				{
					target.material.mainTexture = value;
				}
			}
		}
	}
}
