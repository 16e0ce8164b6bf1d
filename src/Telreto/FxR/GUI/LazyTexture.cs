/*
 * Shows a UITexture whose image is fetched by URL through the texture storage. The texture stays
 * hidden until the fetch reports back, then it is shown with the texture, or hidden when none came
 * back.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class LazyTexture : MonoBehaviour
	{
		[SerializeField]
		private string _url;

		[SerializeField]
		private UITexture uiTexture;

		[SerializeField]
		private bool isLoaded;

		private bool isDestroyed;

		private bool isInited;

		public UITexture UITexture { get { return uiTexture; } }

		public bool IsLoaded { get { return isLoaded; } }

		public Texture texture { set { uiTexture.mainTexture = value; } }

		private void Start()
		{
			Init();
		}

		private void Init()
		{
			// Init may first run from Start, SetTexture or the callback; only that first run looks
			// up the UITexture on this object.
			if (isInited)
			{
				return;
			}
			isInited = true;
			uiTexture = GetComponent<UITexture>();
		}

		public void SetTexture(string url)
		{
			Init();
			_url = url;
			uiTexture.gameObject.SetActive(false);
			var modelManager = ModelManager.Instance;
			if (modelManager != null)
			{
				var textureModel = modelManager.TextureStorage[url];
				if (textureModel != null)
				{
					textureModel.RetrieveTexture(url, retrieved =>
					{
						// A later SetTexture call changes _url, so a slower reply for an older URL
						// is ignored.
						if (url == _url)
						{
							OnTextureRetrieved(retrieved);
						}
					});
				}
			}
		}

		public void OnTextureRetrieved(Texture2D texture)
		{
			Init();
			// Replies that arrive after destruction are ignored.
			if (isDestroyed)
			{
				return;
			}
			isLoaded = true;
			if (texture == null)
			{
				uiTexture.mainTexture = null;
				gameObject.SetActive(false);
			}
			else
			{
				uiTexture.mainTexture = texture;
				gameObject.SetActive(true);
			}
		}

		private void OnDestroy()
		{
			isDestroyed = true;
		}
	}
}
