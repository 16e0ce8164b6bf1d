using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Telreto.FxR
{
	/// <summary>
	/// Localized texts by dotted key ("Section.Key", "Section.Sub.Key"), read from the contents texts of
	/// the current locale (Texts/Lang_Korean or Texts/Lang_Chinese, see ResourceManager).
	/// text.json is nested JSON: {"Section":{"Key":"text", "Sub":{"Key":"text"}, "List":["a","b"]}}.
	/// </summary>
	public class TextManager
	{
		private static TextManager instance;

		/// <summary>
		/// Files read in order; a section found in a later file is merged over the earlier one.
		/// </summary>
		private static readonly List<string> textFileNames = new List<string>() { "text.json" };

		private Hashtable table;

		public static TextManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TextManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// The text for the key. A missing key gives the key itself, so it still reads and formats; a
		/// number or flag gives its text.
		/// </summary>
		public string this[string key]
		{
			get
			{
				object value = Find(key);
				string text = value as string;
				if (text != null)
				{
					return text;
				}
				if (value is double || value is bool)
				{
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				}
				return key;
			}
		}

		/// <summary>
		/// The value under the key (a section gives its Hashtable, a list its ArrayList), converted to T
		/// where it is not one already; default(T) when missing.
		/// </summary>
		public T GetValue<T>(string key)
		{
			object value = Find(key);
			if (value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			try
			{
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		/// <summary>
		/// Drops the loaded texts; the next lookup reads them again (after a locale or bundle change).
		/// </summary>
		public void Reset()
		{
			table = null;
		}

		private Hashtable Table
		{
			get
			{
				if (table == null)
				{
					table = Load();
				}
				return table;
			}
		}

		private static Hashtable Load()
		{
			Hashtable loaded = new Hashtable();
			try
			{
				List<string> texts = ResourceManager.Instance.LoadContentsTextResource(textFileNames);
				foreach (string text in texts)
				{
					Merge(loaded, MiniJSON.jsonDecode(text) as Hashtable);
				}
			}
			catch (Exception e)
			{
				// Without the files every lookup answers its key; Reset tries again.
				Debug.LogWarning("TextManager => Failed to load texts: " + e.Message);
			}
			return loaded;
		}

		private static void Merge(Hashtable target, Hashtable source)
		{
			if (source == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in source)
			{
				Hashtable targetSection = target[entry.Key] as Hashtable;
				Hashtable sourceSection = entry.Value as Hashtable;
				if (targetSection != null && sourceSection != null)
				{
					Merge(targetSection, sourceSection);
				}
				else
				{
					target[entry.Key] = entry.Value;
				}
			}
		}

		/// <summary>
		/// Walks the dotted key through the nested tables. At each level the whole rest of the key is
		/// tried first, so a key that itself holds dots is found too.
		/// </summary>
		private object Find(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}

			Hashtable current = Table;
			string rest = key;
			while (current != null)
			{
				if (current.ContainsKey(rest))
				{
					return current[rest];
				}
				int dot = rest.IndexOf('.');
				if (dot < 0)
				{
					return null;
				}
				current = current[rest.Substring(0, dot)] as Hashtable;
				rest = rest.Substring(dot + 1);
			}
			return null;
		}
	}
}
