// Engine stand-in: UnityEngine.PlayerPrefs, kept in <persistentDataPath>/playerprefs.json (read lazily, written on Save).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public static class PlayerPrefs {
        /// <summary>
        /// Ints and strings only; Unity's PlayerPrefs also keeps floats.
        /// </summary>
        sealed class Store {
            public SortedDictionary<string, int> ints { get; set; } = new SortedDictionary<string, int>();
            public SortedDictionary<string, string> strings { get; set; } = new SortedDictionary<string, string>();
        }

        static Store s_Store;

        static string FilePath {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        static Store S {
            get {
                if (s_Store == null) {
                    s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return s_Store;
            }
        }

        /// <summary>A key holds one kind of value: setting it as one kind removes the others.</summary>
        static void Remove(string key) {
            S.ints.Remove(key);
            S.strings.Remove(key);
        }

        public static void SetInt(string key, int value) {
            Remove(key);
            S.ints[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0) {
            return S.ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) {
            Remove(key);
            S.strings[key] = value;
        }

        public static string GetString(string key, string defaultValue = "") {
            return S.strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static bool HasKey(string key) {
            return S.ints.ContainsKey(key) || S.strings.ContainsKey(key);
        }

        public static void DeleteAll() {
            s_Store = new Store();
        }

        /// <summary>
        /// Only Save writes the file; Unity also writes on quit.
        /// </summary>
        public static void Save() {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(S, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
