using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.Common
{
	/// <summary>
	/// The client's copy of the server data, by top-level key. Every applied table is merged in and
	/// each subscriber of one of its keys is told once per apply.
	/// </summary>
	[Serializable]
	public class MemoryKeyValueCache
	{
		public delegate void DataChanged(Hashtable previous, Hashtable changed);

		private class Subscription
		{
			public DataChanged Handler;
			public List<string> Keys;
		}

		// Neither field is serialized: a copied cache starts empty, as a default-constructed one does.
		private Hashtable data = new Hashtable();
		private List<Subscription> subscriptions = new List<Subscription>();

		/// <summary>
		/// The stored value, or null for a missing key.
		/// </summary>
		public object this[string key]
		{
			get
			{
				if (key == null)
					return null;
				return Data[key];
			}
		}

		private Hashtable Data
		{
			get
			{
				if (data == null)
					data = new Hashtable();
				return data;
			}
		}

		private List<Subscription> Subscriptions
		{
			get
			{
				if (subscriptions == null)
					subscriptions = new List<Subscription>();
				return subscriptions;
			}
		}

		public bool ContainsKey(string key)
		{
			return key != null && Data.ContainsKey(key);
		}

		/// <summary>
		/// Drops one key without telling the subscribers.
		/// </summary>
		public void Remove(string key)
		{
			if (key != null)
				Data.Remove(key);
		}

		/// <summary>
		/// Drops every key without telling the subscribers; subscriptions stay.
		/// </summary>
		public void Clear()
		{
			Data.Clear();
		}

		/// <summary>
		/// Merges every key of data into the cache, then notifies.
		/// </summary>
		public void Apply(Hashtable data)
		{
			Apply(data, null, null);
		}

		/// <summary>
		/// Merges the keys of response (which may be null), then the list entries: each "update" entry
		/// {Key:"List.idx", Value} replaces or appends the element whose Key is idx in cache["List"], and
		/// each "del" entry "List.idx" removes it. Then notifies once.
		/// </summary>
		public void Apply(Hashtable response, ArrayList update, ArrayList del)
		{
			Hashtable previous = new Hashtable();
			Hashtable changed = new Hashtable();

			if (response != null)
			{
				foreach (DictionaryEntry entry in response)
				{
					string key = entry.Key as string;
					if (key == null)
						continue;
					previous[key] = Data[key];
					changed[key] = entry.Value;
					Data[key] = entry.Value;
				}
			}

			if (update != null)
			{
				foreach (object item in update)
				{
					Hashtable entry = item as Hashtable;
					if (entry == null)
						continue;

					string listKey;
					string index;
					ArrayList list = FindList(entry["Key"] as string, true, previous, out listKey, out index);
					if (list == null)
						continue;

					Hashtable element = FindElement(list, index);
					if (element != null)
					{
						element["Value"] = entry["Value"];
					}
					else
					{
						element = new Hashtable(entry);
						element["Key"] = index;
						list.Add(element);
					}
					changed[listKey] = list;
				}
			}

			if (del != null)
			{
				foreach (object item in del)
				{
					string listKey;
					string index;
					ArrayList list = FindList(item as string, false, previous, out listKey, out index);
					if (list == null)
						continue;

					Hashtable element = FindElement(list, index);
					if (element != null)
						list.Remove(element);
					changed[listKey] = list;
				}
			}

			Notify(previous, changed);
		}

		public void Register(DataChanged dataChanged, params string[] keys)
		{
			Subscribe(dataChanged, keys);
		}

		public void Register(DataChanged dataChanged, List<string> keys)
		{
			Subscribe(dataChanged, keys);
		}

		public void Unregister(DataChanged dataChanged)
		{
			Subscriptions.RemoveAll(s => s.Handler == dataChanged);
		}

		/// <summary>
		/// Registering a handler again adds the new keys to its subscription, so it is still called
		/// once per apply.
		/// </summary>
		private void Subscribe(DataChanged dataChanged, IEnumerable<string> keys)
		{
			if (dataChanged == null)
				return;

			Subscription subscription = Subscriptions.Find(s => s.Handler == dataChanged);
			if (subscription == null)
			{
				subscription = new Subscription();
				subscription.Handler = dataChanged;
				subscription.Keys = new List<string>();
				Subscriptions.Add(subscription);
			}

			if (keys == null)
				return;
			foreach (string key in keys)
			{
				if (key != null && !subscription.Keys.Contains(key))
					subscription.Keys.Add(key);
			}
		}

		/// <summary>
		/// Finds the cached list named by "List.idx", creating it when asked to. The first time a list is
		/// touched in an apply its earlier contents go into previous.
		/// </summary>
		private ArrayList FindList(string fullKey, bool create, Hashtable previous, out string listKey, out string index)
		{
			listKey = null;
			index = null;
			if (fullKey == null)
				return null;

			int dot = fullKey.IndexOf('.');
			if (dot <= 0 || dot == fullKey.Length - 1)
				return null;
			listKey = fullKey.Substring(0, dot);
			index = fullKey.Substring(dot + 1);

			ArrayList list = Data[listKey] as ArrayList;
			if (list == null && !create)
				return null;
			if (!previous.ContainsKey(listKey))
				previous[listKey] = list != null ? new ArrayList(list) : Data[listKey];
			if (list == null)
			{
				list = new ArrayList();
				Data[listKey] = list;
			}
			return list;
		}

		private static Hashtable FindElement(ArrayList list, string index)
		{
			foreach (object item in list)
			{
				Hashtable element = item as Hashtable;
				if (element != null && element["Key"] != null && element["Key"].ToString() == index)
					return element;
			}
			return null;
		}

		/// <summary>
		/// Calls each subscriber whose keys meet the changed keys. A copy is walked, since a handler may
		/// apply, register or unregister while it is told; one that was unregistered meanwhile is skipped.
		/// </summary>
		private void Notify(Hashtable previous, Hashtable changed)
		{
			if (changed.Count == 0)
				return;

			List<Subscription> targets = Subscriptions.FindAll(s => s.Keys.Exists(key => changed.ContainsKey(key)));
			foreach (Subscription subscription in targets)
			{
				if (!Subscriptions.Contains(subscription))
					continue;
				try
				{
					subscription.Handler(previous, changed);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
