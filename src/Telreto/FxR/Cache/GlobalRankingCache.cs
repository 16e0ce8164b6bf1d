/*
 * Keeps a ranking hashtable in preferences under one key, stored as Base64 text of its UTF-8 JSON.
 * Building from a hashtable takes its "global_ranking_cache" entry and writes it out. Building
 * with no arguments decodes the stored value if the key exists. GetCache returns the in-memory
 * table only while the key is still present, so after RemoveCache it yields null even for a loaded
 * instance.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using Telreto.FxR.Util;

namespace Telreto.FxR.Cache
{
	public class GlobalRankingCache
	{
		private const string GLOBAL_RANKING_CACHE_KEY = "GlobalRankingCache.global_ranking_cache";

		private bool isInited = false;
		private Hashtable globalRankingHashtable = null;

		#region Constructor
		public GlobalRankingCache()
		{
			Init();
		}
		
		public GlobalRankingCache(Hashtable caching)
		{
			// A null argument leaves the table null and writes nothing to preferences.
			if(caching != null)
			{
				if(caching["global_ranking_cache"] != null)
				{
					globalRankingHashtable = caching["global_ranking_cache"] as Hashtable;
				}

				SaveStatus();
			}
		}

		public static void RemoveCache()
		{
			if(FxRPlayerPrefs.HasKey(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY))
			{
				FxRPlayerPrefs.DeleteKey(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY);
			}
		}
		
		private void Init()
		{
			if(isInited)
			{
				return;
			}
			isInited = true;
			if(FxRPlayerPrefs.HasKey(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY))
			{
				// Reverses SaveStatus step by step: Base64 to bytes, bytes to UTF-8 text, text to
				// a hashtable; a non-object JSON leaves the field null.
				globalRankingHashtable = 
					( MiniJSON.jsonDecode(
					 	new UTF8Encoding().GetString( Convert.FromBase64String( FxRPlayerPrefs.GetString(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY) ) ) ) as Hashtable);
			}
		}
		#endregion

		#region SaveLoad
		private void SaveStatus()
		{
			FxRPlayerPrefs.SetString(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY,
				                         Convert.ToBase64String(new UTF8Encoding().GetBytes(MiniJSON.jsonEncode(globalRankingHashtable))), false, false); 
		}
		
		public Hashtable GetCache()
		{
			if(FxRPlayerPrefs.HasKey(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY))
			{
				return this.globalRankingHashtable;
			}
			return null;
		}
		#endregion
	}
}
