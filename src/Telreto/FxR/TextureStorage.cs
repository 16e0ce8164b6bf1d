/*
 * Caches one TextureModel per URL. The indexer returns the cached model or creates one on a new
 * GameObject grouped under a "Texture Models" root, and the cache is emptied when a new level
 * loads.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR
{
	public class TextureStorage		: StorageBase
	{
		private readonly Dictionary<string, TextureModel> _textureModelDictionary
															= new Dictionary<string, TextureModel>();

		public override void Init() { }

		public TextureModel this[string url]
		{
			get
			{
				if (_textureModelDictionary.ContainsKey(url)) {
					return _textureModelDictionary[url];
				}
				return MakeTextureModel(url);
			}
		}

		public TextureModel MakeTextureModel(string url)
		{
			var	gameObjectFind	= GameObject.Find("Texture Models");
			if (gameObjectFind == null) {
				gameObjectFind	= new GameObject("Texture Models");
			}
			var	gameObject		= new GameObject("TextureModel (" + url + ")");
			gameObject.transform.parent
								= gameObjectFind.transform;
			var	texModel		= gameObject.AddComponent<TextureModel>();
			texModel.Init(null);
			texModel.Url		= url;

			// Add throws on an existing URL, so a direct caller must check first, as the indexer
			// does.
			_textureModelDictionary.Add(url, texModel);

			return texModel;
		}

		private void OnLevelWasLoaded()
		{
			// Only the lookup is cleared; the GameObjects created earlier are not destroyed here.
			_textureModelDictionary.Clear();
		}
	}
}
