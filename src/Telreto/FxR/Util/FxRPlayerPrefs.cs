using System;
using UnityEngine;

using Telreto.FxR.Util;

namespace Telreto.FxR.Util
{
    /// <summary>
    /// Static wrapper over PlayerPrefs that stores every value as a string. It can encrypt with a
    /// device-bound key and, by default, registers each written key with BackupManager.
    /// </summary>
    public class FxRPlayerPrefs
    {
        public static void SetInt(string key, int value)
        {
            SetInt(key, value, true);
        }

        public static void SetInt(string key, int value, bool isBackup)
        {
            // Negative values are stored as 0, so -5 becomes "0".
            value = Math.Max(0, Math.Min(value, int.MaxValue));
            // Numeric setters never encrypt.
            SetString(key, value.ToString(), false, isBackup);
        }

        public static int GetInt(string key)
        {
            string value = GetString(key);
            // PlayerPrefs returns an empty string for a missing key, which maps to 0. Any other
            // text that is not an integer makes int.Parse throw.
            return value == string.Empty ? 0 : int.Parse(value);
        }

        public static void SetFloat(string key, float value)
        {
            SetFloat(key, value, true);
        }

        public static void SetFloat(string key, float value, bool isBackup)
        {
            // Formatted here and parsed later with the current culture, so a culture change
            // between write and read can break the parse.
            SetString(key, value.ToString(), false, isBackup);
        }

        public static float GetFloat(string key)
        {
            string value = GetString(key);
            return value == string.Empty ? 0f : float.Parse(value);
        }

        public static void SetDouble(string key, double value)
        {
            SetDouble(key, value, true);
        }

        public static void SetDouble(string key, double value, bool isBackup)
        {
            SetString(key, value.ToString(), false, isBackup);
        }

        public static double GetDouble(string key)
        {
            string value = GetString(key);
            return value == string.Empty ? 0d : double.Parse(value);
        }

        public static void SetString(string key, long value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            SetString(key, value, false, true);
        }

        /// <summary>
        /// Set the value of the preference identified by <paramref name="key"/>.
        /// </summary>
        /// <description>
        /// All writes to preferences are delayed until Save() function is called, which happens automatically when the app quits.
        /// </description>
        public static void SetString(string key, string value, bool encrypt, bool isBackup = true)
        {
            // Null or empty values are never encrypted. The key is the device identifier, so an
            // encrypted value reads back only on the same device, via GetString(key, true).
            if (!string.IsNullOrEmpty(value) && encrypt)
            {
                value = Crypto.EncryptStringAES(value, SystemInfo.deviceUniqueIdentifier);
            }
            PlayerPrefs.SetString(key, value);

            if (isBackup)
            {
                // Only the key is handed to the backup, after the value is written.
                BackupManager.Instance.AddKey(key);
            }
        }

        public static string GetString(string key)
        {
            // No decryption here, so an encrypted value comes back as the stored ciphertext.
            return GetString(key, false);
        }

        /// <summary>
        /// Returns the value corresponding to <paramref name="key"/> in the preference file if it exists.
        /// </summary>
        public static string GetString(string key, bool decrypt)
        {
            string value = PlayerPrefs.GetString(key);
            if (!string.IsNullOrEmpty(value) && decrypt)
            {
                value = Crypto.DecryptStringAES(value, SystemInfo.deviceUniqueIdentifier);
            }

            return value;
        }

        /// <summary>
        /// Returns true if <paramref name="key"/> exists in the preferences.
        /// </summary>
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// Removes <paramref name="key"/> and its corresponding value from the preferences.
        /// </summary>
        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        /// <summary>
        /// Removes all keys and values from the preferences. Use with caution.
        /// </summary>
        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Writes all modified preferences to disk.
        /// </summary>
        /// <description>
        /// By default, Unity writes preferences to disk when the game quits. This function will allow you to write preferences 
        /// when you want.
        /// </description>
        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
