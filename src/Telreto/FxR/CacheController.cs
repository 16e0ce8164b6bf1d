/*
 * Creates the cache objects. The no-argument constructor loads all three from preferences, while
 * the (Type, Hashtable) constructor saves data into just the matching cache. Fields not built stay
 * null.
 */
using UnityEngine;
using System;
using System.Collections;
using Telreto.FxR.Cache;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
	public class CacheController
	{
		private GameEndCache gameEndCache;
		private iOSPurchaseCache iOSCache;
		private GlobalRankingCache globalRankingCache;

		public CacheController ()
		{
			try
			{
				gameEndCache = new GameEndCache();
			}
			catch
			{
				// If loading throws, the stored entry is deleted so the next load starts empty,
				// and this field stays null.
				GameEndCache.RemoveCache();
			}

			try
			{
				iOSCache = new iOSPurchaseCache();
			}
			catch
			{
				iOSPurchaseCache.RemoveCache();
			}

			try
			{
				globalRankingCache = new GlobalRankingCache();
			}
			catch
			{
				GlobalRankingCache.RemoveCache();
			}
		}

		public CacheController(Type t, Hashtable data)
		{
			if( t == typeof(GameEndCache) )
			{
				gameEndCache = new GameEndCache(data);
			}
			else if( t == typeof(iOSPurchaseCache) )
			{
				iOSCache = new iOSPurchaseCache(data);
			}
			else if( t == typeof(GlobalRankingCache) )
			{
				// Wraps the data under the key the GlobalRankingCache constructor looks for.
				Hashtable tempData = new Hashtable();
				tempData.Add("global_ranking_cache",data);
				globalRankingCache = new GlobalRankingCache(tempData);
			}
		}

		public GameEndCache InstanceofGameEndCache
		{
			get { return gameEndCache; }
		}

		public iOSPurchaseCache InstanceofiOSCache
		{
			get { return iOSCache; }
		}

		public GlobalRankingCache InstanceofGlobalRankingCache
		{
			get { return globalRankingCache; }
		}

	}
}
