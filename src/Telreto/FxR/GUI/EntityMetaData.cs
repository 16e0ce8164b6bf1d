/*
 * Keeps key/value strings set in the inspector and values added at runtime in one dictionary. Init
 * copies the serialized pairs into that dictionary and empties the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	[System.Serializable]
	public class KeyValueItem
	{
		public string Key;
		public string Value;
	}

	[System.Serializable]
	public class EntityMetaData : IEnumerable
	{
		[UnityEngine.SerializeField]
		private List<KeyValueItem>	_keyValueList = new List<KeyValueItem>();

		private readonly Dictionary<string, object> _dictionary = new Dictionary<string, object>();

		public Dictionary<string, object> Dictionary { get { return _dictionary; } }

		/// <summary>
		/// True once the serialized list is empty, which holds after Init and for an object that
		/// was given no pairs.
		/// </summary>
		public bool IsInitialized { get { return _keyValueList.Count == 0; } }

		/// <summary>
		/// Reading a missing key gives null instead of throwing; setting a key replaces any value
		/// it already has.
		/// </summary>
		public object this[string key] { get { return _dictionary.ContainsKey(key) ? _dictionary[key] : null; } set { _dictionary[key] = value; } }

		public void Init()
		{
			foreach (KeyValueItem item in _keyValueList)
			{
				// If a key appears twice in the list, the later value wins.
				_dictionary[item.Key] = item.Value;
			}
			_keyValueList.Clear();
		}

		public void Add(string key, object obj)
		{
			this[key] = obj;
		}

		public IEnumerator GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}
	}
}
