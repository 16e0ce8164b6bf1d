/*
 * Reads and writes mainTexture on a UITexture on the same GameObject, fetching that component once
 * and caching it.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR
{
	[RequireComponent(typeof(UITexture))]
	public class UITextureAdapter : BaseTextureAdapter 
	{
		UITexture _texture = null;
		
		protected UITexture texture
		{
			get
			{
				if (_texture == null)
				{
					_texture = GetComponent<UITexture>();
				}
			
				return _texture;
			}
		}
		
		public override Texture mainTexture
		{
			get
			{
				return texture.mainTexture;
			}
			set
			{
				texture.mainTexture = value;
			}
		}
	}
}
