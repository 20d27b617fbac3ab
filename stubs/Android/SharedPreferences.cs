// Stands in for the Android host app: android.content.SharedPreferences, with the values of
// host.json's "shared_prefs" entry for that file name.
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidHost {
    [JavaClass("android.content.SharedPreferences")]
    internal class SharedPreferences {
        private JsonNode mValues;

        public SharedPreferences(JsonNode values) {
            this.mValues = values;
        }

        public int getInt(string key, int defValue) {
            JsonNode value = this.mValues?[key];
            return value != null ? value.GetValue<int>() : defValue;
        }
    }
}
