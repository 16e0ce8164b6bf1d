/*
 * An in-memory store with a PlayerPrefs-style API, kept as a serialized list of string key/value
 * pairs on a persistent object. The typed setters convert numbers to strings and route them
 * through SetString. The getters parse them back, and every lookup scans the list for the first
 * matching key.
 */
using System.Collections.Generic;

using UnityEngine;

using Telreto.FxR.Util;

namespace Telreto.FxR.Util
{
public class DummyPlayerPrefs : MonoBehaviour
{
    [System.Serializable]
    public class KeyValue
    {
        public string key;
        public string value;
    }

	private static DummyPlayerPrefs instance;

    public List<KeyValue> Prefs = new List<KeyValue>();

    protected static string lookupName = "DummyPlayerPrefs";

    public static DummyPlayerPrefs Instance
    {
        
        get
        {
            // While no instance is cached, each access searches the scene again, so an object
            // added later is still found.
            if(instance == null)
            {
                GameObject go = GameObject.Find(lookupName);
                
                if(go != null)
                    instance = go.GetComponent<DummyPlayerPrefs>();

                return instance;
            }
            else
                return instance;
        }
    }

    /// <summary>
    /// True only when the object exists and the component itself is enabled.
    /// </summary>
    public static bool Enabled
    {
        get
        {
            return Instance != null && Instance.enabled;
        }
    }

    void Awake()
    {
        // Keeps the object, and so the stored pairs, alive across scene loads. Nothing here writes
        // them to disk.
        Object.DontDestroyOnLoad(this);
    }

    #region Setter/Getter
	
    public void SetInt(string key, int value)
    {
        SetString(key, value.ToString());
    }
    
    /// <summary>
    /// A missing key gives 0. A stored value that isn't an integer, such as "1.5" written by
    /// SetFloat under the same key, makes int.Parse throw.
    /// </summary>
    public int GetInt(string key)
    {
        string value = GetString(key);

        if (value != null)
        {
            return int.Parse(value);
        }            

        return 0;
    }
    
    public void SetFloat(string key, float value)
    {
        SetString(key, value.ToString());
    }
    
    public float GetFloat(string key)
    {
        string value = GetString(key);
        if (value != null)
            return float.Parse(value);
        return 0f;
    }
    
    /// <summary>
    /// SetString updates the first entry with an equal key, or else appends one. Through this path
    /// each key appears at most once.
    /// </summary>
    public void SetString(string key, string value)
    {
        KeyValue keyValue = Prefs.Find(item => item.key == key);

        if(keyValue != null)
        {
            keyValue.value = value;            
        }            
        else
        {
            keyValue = new KeyValue { key = key, value = value };
            Prefs.Add(keyValue);            
        }
    }
    
    /// <summary>
    /// Returns null for a missing key, so callers can tell absence apart from a stored empty
    /// string.
    /// </summary>
    public string GetString(string key)
    {
        KeyValue keyValue = Prefs.Find(item => item.key == key);
        if(keyValue == null)
            return null;

        return keyValue.value;
    }
    #endregion

    #region Player Prefs Implementation
    
    public bool HasKey(string key)
    {
        KeyValue keyValue = Prefs.Find(item => item.key == key);

        if(keyValue == null)
            return false;

        return true;
    }

    /// <summary>
    /// Removes only the first entry with the key; a missing key is ignored.
    /// </summary>
    public void DeleteKey(string key)
    {
        KeyValue keyValue = Prefs.Find(item => item.key == key);

        if(keyValue == null)
            return;

        Prefs.Remove(keyValue);
    }
    
    public void DeleteAll()
    {
        Prefs.Clear();
    }    
    #endregion
}
}
