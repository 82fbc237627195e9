/*
 * Stores typed values in PlayerPrefs as JSON wrapped in a box. An encrypted value is
 * AES-encrypted, hex-encoded and stored under the SHA1 hex of its name. Every stored key is
 * recorded in a newline-joined list, and both the upload and DeleteAll work from that list. Save
 * stamps a UTC-ticks version. Load compares that version with the server's and replaces every
 * listed value with the server's copy only when the server's version is strictly newer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// Typed prefs on top of PlayerPrefs. An encrypted value is stored under the SHA1 of its key,
    /// encrypted with Rijndael. Save stamps a save version; SaveToCloud sends every value to the
    /// server, and Load takes the server's save when its version is newer than the local one.
    /// </summary>
    public static class SavePrefs
    {
        /// <summary>
        /// JsonUtility serializes the fields of an object, so wrapping a value in the field Value
        /// lets ints, strings and lists go through it too.
        /// </summary>
        [Serializable]
        private class Box<T>
        {
            public T Value;
        }

        /// <summary>
        /// KeysKey holds the list of stored keys joined by newlines; VersionKey holds the save
        /// version as a decimal string.
        /// </summary>
        private const string KeysKey = "SavePrefs_keys";
        private const string VersionKey = "SavePrefs_version";

        /// <summary>
        /// The key is the 32-byte SHA256 of a fixed string and the IV the 16-byte MD5 of another,
        /// so each run derives the same bytes. These fit AES's 256-bit key and 128-bit block.
        /// </summary>
        private static readonly byte[] cryptoKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Dordevel.SavePrefs.Key"));
        private static readonly byte[] cryptoIV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("Dordevel.SavePrefs.IV"));

        /// <summary>
        /// Loaded on first use through Keys, or again by Init. Every stored key goes into it
        /// exactly once.
        /// </summary>
        private static List<string> keys;

        private static List<string> Keys
        {
            get
            {
                if (keys == null) Init();
                return keys;
            }
        }

        public static void Init()
        {
            // Empty entries are dropped, so an absent or empty list gives an empty List rather
            // than one blank key.
            keys = new List<string>(PlayerPrefs.GetString(KeysKey, string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private static string StoredKey(string key, bool encrypted)
        {
            // Encrypted entries are stored under the 40-character hex SHA1 of the name. The same
            // name saved with encrypted true and with false is therefore two separate entries.
            return encrypted ? SHA1(key) : key;
        }

        private static void Register(string storedKey)
        {
            // A key already in the list is not added again. Each new key rewrites the whole list
            // in PlayerPrefs.
            if (Keys.Contains(storedKey)) return;
            Keys.Add(storedKey);
            PlayerPrefs.SetString(KeysKey, string.Join("\n", Keys));
        }

        #region Typed values
        public static T Get<T>(string key, T defaultValue = default(T), bool encrypted = false)
        {
            string storedKey = StoredKey(key, encrypted);
            if (!PlayerPrefs.HasKey(storedKey)) return defaultValue;
            try
            {
                string text = PlayerPrefs.GetString(storedKey);
                // Encrypted text goes hex to bytes, then through AES decryption, then to JSON.
                // Plain text is the JSON itself.
                byte[] bytes = encrypted ? DecryptByRijndael(ConvertFromHex(text)) : Encoding.UTF8.GetBytes(text);
                return DeserializeFromBytes<T>(bytes);
            }
            catch (Exception e)
            {
                // Any failure, such as bad hex, bad padding or malformed JSON, is logged and gives
                // the default, so an unreadable value reads as missing.
                Debug.Log("SavePrefs: " + key + " is unreadable: " + e.Message);
                return defaultValue;
            }
        }

        public static void Set<T>(string key, T value, bool encrypted = false)
        {
            string storedKey = StoredKey(key, encrypted);
            byte[] bytes = SerializeToBytes(value);
            PlayerPrefs.SetString(storedKey, encrypted ? ConvertToHex(EncryptByRijndael(bytes)) : Encoding.UTF8.GetString(bytes));
            // Registering puts the key into the list that SaveToCloud and DeleteAll walk.
            Register(storedKey);
        }

        /// <summary>
        /// These helpers all go through Get and Set. An int 5 is therefore stored as the string
        /// {"Value":5}, not as a native PlayerPrefs int.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0, bool encrypted = false) => Get(key, defaultValue, encrypted);
        public static void SetInt(string key, int value, bool encrypted = false) => Set(key, value, encrypted);
        public static float GetFloat(string key, float defaultValue = 0f, bool encrypted = false) => Get(key, defaultValue, encrypted);
        public static void SetFloat(string key, float value, bool encrypted = false) => Set(key, value, encrypted);
        public static string GetString(string key, string defaultValue = "", bool encrypted = false) => Get(key, defaultValue, encrypted);
        public static void SetString(string key, string value, bool encrypted = false) => Set(key, value, encrypted);

        public static bool HasKey(string key, bool encrypted = false)
        {
            // Checks PlayerPrefs directly; the key list is not consulted.
            return PlayerPrefs.HasKey(StoredKey(key, encrypted));
        }

        public static void DeleteKey(string key, bool encrypted = false)
        {
            string storedKey = StoredKey(key, encrypted);
            PlayerPrefs.DeleteKey(storedKey);
            // The list is rewritten only if the key was actually in it.
            if (Keys.Remove(storedKey)) PlayerPrefs.SetString(KeysKey, string.Join("\n", Keys));
        }

        public static void DeleteAll()
        {
            // Only listed keys, the list and the version are removed. Other PlayerPrefs entries
            // stay.
            foreach (var storedKey in Keys) PlayerPrefs.DeleteKey(storedKey);
            Keys.Clear();
            PlayerPrefs.DeleteKey(KeysKey);
            PlayerPrefs.DeleteKey(VersionKey);
        }
        #endregion

        #region Local and cloud save
        public static long Version
        {
            get
            {
                long version;
                // A missing or non-numeric version counts as 0, so any positive server version is
                // newer than a fresh install.
                return long.TryParse(PlayerPrefs.GetString(VersionKey, "0"), out version) ? version : 0;
            }
        }

        /// <summary>Writes the prefs and stamps a new save version.</summary>
        public static void Save()
        {
            // UTC ticks grow over time, so a later save has a larger version and Load can compare
            // versions by size.
            PlayerPrefs.SetString(VersionKey, DateTime.UtcNow.Ticks.ToString());
            PlayerPrefs.Save();
        }

        public static void SaveToCloud()
        {
            // Stamps a version first if there is none, so the upload never carries the default 0.
            if (!PlayerPrefs.HasKey(VersionKey)) Save();
            var values = new Dictionary<string, string>();
            foreach (var storedKey in Keys)
                if (PlayerPrefs.HasKey(storedKey)) values[storedKey] = PlayerPrefs.GetString(storedKey);
            DataBaseManager.SendSave(Encoding.UTF8.GetBytes(System.Text.Json.JsonSerializer.Serialize(values)), Version);
        }

        /// <summary>Takes the cloud save when the server holds a newer version than the local one, then calls onLoaded.</summary>
        public static IEnumerator Load(Action onLoaded, bool withCloud)
        {
            // Reloads the key list from PlayerPrefs before any comparison or overwrite.
            Init();
            if (withCloud)
            {
                bool over = false;
                long cloudVersion = 0;
                // The callback sets the flag, and the coroutine waits one frame at a time until it
                // does.
                DataBaseManager.GetSaveVersion(v => { cloudVersion = v; over = true; });
                while (!over) yield return null;

                // An equal or older server version leaves local data untouched.
                if (cloudVersion > Version)
                {
                    over = false;
                    byte[] save = null;
                    DataBaseManager.GetSave(d => { save = d; over = true; });
                    while (!over) yield return null;
                    // With no data received nothing is applied, but onLoaded still runs below.
                    if (save != null) ApplyCloudSave(save, cloudVersion);
                }
            }
            // Runs on every path once the coroutine finishes, including when withCloud is false.
            onLoaded?.Invoke();
        }

        private static void ApplyCloudSave(byte[] save, long version)
        {
            try
            {
                // Parsing happens before DeleteAll, so text that cannot be parsed throws before
                // any local value is wiped.
                var values = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(save));
                DeleteAll();
                foreach (var pair in values)
                {
                    PlayerPrefs.SetString(pair.Key, pair.Value);
                    Register(pair.Key);
                }
                // The local version becomes the server's, so the next Load with the same server
                // version does not download again.
                PlayerPrefs.SetString(VersionKey, version.ToString());
                PlayerPrefs.Save();
                Debug.Log("Cloud save loaded, version " + version);
            }
            catch (Exception e)
            {
                Debug.Log("Cloud save is unreadable: " + e.Message);
            }
        }
        #endregion

        #region Encoding
        public static string SHA1(string value)
        {
            // SHA1 yields 20 bytes, which become 40 lowercase hex characters.
            return ConvertToHex(System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(value)));
        }

        public static string ConvertToHex(byte[] bytes)
        {
            var result = new StringBuilder(bytes.Length * 2);
            // "x2" writes two lowercase digits per byte, so 0x0f becomes "0f".
            foreach (var b in bytes) result.Append(b.ToString("x2"));
            return result.ToString();
        }

        public static byte[] ConvertFromHex(string hex)
        {
            var result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = (byte)((DataBaseManager.GetHexVal(hex[i * 2]) << 4) + DataBaseManager.GetHexVal(hex[i * 2 + 1]));
            return result;
        }

        public static byte[] EncryptByRijndael(byte[] data)
        {
            // Aes.Create defaults to CBC with PKCS7 padding, so output is padded to a multiple of
            // 16. A 20-byte JSON gives 32 bytes, which is 64 hex characters.
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(cryptoKey, cryptoIV))
                return encryptor.TransformFinalBlock(data, 0, data.Length);
        }

        public static byte[] DecryptByRijndael(byte[] data)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(cryptoKey, cryptoIV))
                return decryptor.TransformFinalBlock(data, 0, data.Length);
        }

        public static byte[] SerializeToBytes<T>(T value)
        {
            return Encoding.UTF8.GetBytes(JsonUtility.ToJson(new Box<T> { Value = value }));
        }

        public static T DeserializeFromBytes<T>(byte[] bytes)
        {
            // A field missing from the JSON leaves Value at its type's default.
            return JsonUtility.FromJson<Box<T>>(Encoding.UTF8.GetString(bytes)).Value;
        }
        #endregion
    }
}

/// <summary>Encrypted string prefs, kept by SavePrefs under their own prefix, with the list of their keys.</summary>
public static class SPlayerPrefs
{
    /// <summary>
    /// The prefix keeps these names apart from keys set directly through SavePrefs.
    /// </summary>
    private const string Prefix = "SPlayerPrefs.";
    private const string KeysKey = "SPlayerPrefs_keys";

    public static void SetString(string key, string value)
    {
        // The list of names is itself stored encrypted, as a boxed List<string>, and each name is
        // added only once.
        var keys = Dordevel.SavePrefs.Get(KeysKey, new List<string>(), true);
        if (!keys.Contains(key))
        {
            keys.Add(key);
            Dordevel.SavePrefs.Set(KeysKey, keys, true);
        }
        Dordevel.SavePrefs.SetString(Prefix + key, value, true);
    }

    public static string GetString(string key) => Dordevel.SavePrefs.GetString(Prefix + key, string.Empty, true);

    public static bool HasKey(string key) => Dordevel.SavePrefs.HasKey(Prefix + key, true);

    public static void DeleteAll()
    {
        // Only names recorded in that list are deleted, then the list itself.
        foreach (var key in Dordevel.SavePrefs.Get(KeysKey, new List<string>(), true))
            Dordevel.SavePrefs.DeleteKey(Prefix + key, true);
        Dordevel.SavePrefs.DeleteKey(KeysKey, true);
    }
}
