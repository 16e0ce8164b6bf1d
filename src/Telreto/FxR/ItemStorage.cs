/*
 * Tracks counts of five consumable items, read from OfflineManager, and raises ItemChanged after
 * each recount. Changes to score or item cache keys trigger a recount. When the GetItem key
 * changes, the granted amounts are first added to OfflineManager by numeric item id. The three
 * Apply flags are plain state that callers set and read.
 */
using System;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;
namespace Telreto.FxR{
	public class ItemStorage : StorageBase {
		public event Action ItemChanged;

		protected virtual void OnItemChanged()
		{
			// Copies the delegate to a local first, so the null check and the call both use the
			// same subscriber list.
			Action itemChanged = this.ItemChanged;
			if (itemChanged != null) {
				itemChanged ();
			}
		}

		int berserkCount;
		public int BerserkCount{
			get {
				return this.berserkCount;
			}
		}

		int revivalCount;
		public int RevivalCount{
			get {
				return this.revivalCount;
			}
		}

		int shieldCount;
		public int ShieldCount{
			get {
				return this.shieldCount;
			}
		}

		int rubyplusCount;
		public int RubyplusCount{
			get {
				return this.rubyplusCount;
			}
		}

		int magnetCount;
		public int MagnetCount{
			get {
				return this.magnetCount;
			}
		}

		bool shieldApply;
		public bool ShieldApply{
			get {
				return this.shieldApply;
			}
			set{
				this.shieldApply = value;
			}
		}

		bool rubyplusApply;
		public bool RubyplusApply{
			get {
				return this.rubyplusApply;
			}
			set{
				this.rubyplusApply = value;
			}
		}

		bool magnetApply;
		public bool MagnetApply{
			get {
				return this.magnetApply;
			}
			set{
				this.magnetApply = value;
			}
		}

		public override void Init(){
			base.Init ();
			
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			cache.Register (this.OnSingleChanged, new string[]{ "ScoreInfo", "berserk", "revival", "shield", "rubyplus", "magnet" });
			cache.Register (this.OnSessionChanged, new string[]{ "GetItem" });
		}
		
		public void OnDestroy(){
			ApiManager apiManager = ApiManager.Instance;
			if (apiManager != null && apiManager.Cache != null) {
				apiManager.Cache.Unregister (this.OnSingleChanged);
				apiManager.Cache.Unregister (this.OnSessionChanged);
			}
		}

		/// <summary>
		/// Both arguments are ignored. All five counts are re-read from OfflineManager whichever
		/// key changed.
		/// </summary>
		void OnSingleChanged(Hashtable previous, Hashtable changed)
		{
			this.berserkCount = OfflineManager.Instance.GetItemCount ("berserk");
			this.revivalCount = OfflineManager.Instance.GetItemCount ("revival");
			this.shieldCount = OfflineManager.Instance.GetItemCount ("shield");
			this.rubyplusCount = OfflineManager.Instance.GetItemCount ("rubyplus");
			this.magnetCount = OfflineManager.Instance.GetItemCount ("magnet");
			this.OnItemChanged ();
		}
		
		void OnSessionChanged(Hashtable previous, Hashtable changed)
		{
			ArrayList items = ApiManager.Instance.Cache ["GetItem"] as ArrayList;
			if (items != null) {
				foreach (Hashtable item in items) {
					// Cached numbers arrive boxed as double, so they must be unboxed to double
					// before narrowing to int. A Key of 3.0 maps to "shield".
					switch ((int)(double)item["Key"]) {
					case 1:
						OfflineManager.Instance.InsertItem ("berserk", (int)(double)item ["Value"]);
						break;
					case 2:
						OfflineManager.Instance.InsertItem ("revival", (int)(double)item ["Value"]);
						break;
					case 3:
						OfflineManager.Instance.InsertItem ("shield", (int)(double)item ["Value"]);
						break;
					case 4:
						OfflineManager.Instance.InsertItem ("rubyplus", (int)(double)item ["Value"]);
						break;
					case 5:
						OfflineManager.Instance.InsertItem ("magnet", (int)(double)item ["Value"]);
						break;
					}
					// Runs once per granted entry, including entries with unknown keys, so
					// ItemChanged fires once for each item in the list.
					this.OnSingleChanged (previous, changed);
				}
			}
		}
	}
	//ItemStorage
}
