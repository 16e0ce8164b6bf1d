/*
 * Saves a hashtable as formatted JSON under the "GameEndCache" preference key when built from
 * data. An instance built with no arguments holds no string, so GetCache returns null for it.
 * RemoveCache deletes the stored key without needing an instance.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Util;

namespace Telreto.FxR.Cache
{
	public class GameEndCache
	{
		public const long NULL_GAMEID = -1L;
		private bool isInited = false;
		private string _CACHE_STRING = null;
		
		#region Constructor
		public GameEndCache()
		{
			Init();
		}
		
		public GameEndCache(Hashtable caching)
		{
			_CACHE_STRING = MiniJSON.jsonEncode(caching);
			_CACHE_STRING = JsonTools.FormatJson(_CACHE_STRING);
			SaveStatus();
		}
		
		private void Init()
		{
			if(isInited)
			{
				return;
			}
			isInited = true;
			_CACHE_STRING = null;
		}
		#endregion
		
		#region SaveLoad
		private void SaveStatus()
		{
			FxRPlayerPrefs.SetString("GameEndCache",_CACHE_STRING, false, false);
		}

		public Hashtable GetCache()
		{
			if(isExist == false) return null;
			Hashtable t = new Hashtable();
			// If the decoded JSON is not an object, the cast gives null and that is returned.
			t = MiniJSON.jsonDecode(_CACHE_STRING) as Hashtable;
			return t;
		}
		
		public static void RemoveCache()
		{
			if(FxRPlayerPrefs.HasKey("GameEndCache"))
			{
				FxRPlayerPrefs.DeleteKey("GameEndCache");
			}
		}
		#endregion
		
		bool isExist
		{
			get
			{
				if(_CACHE_STRING == null) return false;
				return true;
			}
		}
	}
}
