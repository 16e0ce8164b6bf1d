/*
 * Forwards mainTexture reads and writes to the TelretoSimpleTexture on the same object through
 * BaseTextureAdapter, caching that component after its first lookup.
 */
using UnityEngine;

using Telreto.FxR.GUI;

namespace Telreto.FxR {
	[RequireComponent(typeof(TelretoSimpleTexture))]
	public class TelretoSimpleTextureAdapter : BaseTextureAdapter {
		private TelretoSimpleTexture _texture;
		
		protected TelretoSimpleTexture texture {
			get {
				if(_texture == null) {
					_texture = GetComponent<TelretoSimpleTexture>();
				}
				return _texture;
			}
		}

		public override Texture mainTexture {
			get {
				return texture.mainTexture;
			}
			set {
				texture.mainTexture = value;
			}
		}
	}
}
