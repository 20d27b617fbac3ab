// Stands in for the Android host app: its settings (stubs/Android/host.json) and its log output.
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidHost {
    /// <summary>
    /// Reads host.json once. SOLITAIRE_HOST_JSON names another file; otherwise it is
    /// stubs/Android/host.json under the engine's project root.
    /// </summary>
    internal static class HostConfig {
        private static JsonNode sRoot;

        /// <summary>
        /// The node at the given path of keys, or null when any key is absent.
        /// </summary>
        internal static JsonNode Get(params string[] keys) {
            if (sRoot == null) {
                string file = Environment.GetEnvironmentVariable("SOLITAIRE_HOST_JSON");
                if (string.IsNullOrEmpty(file)) {
                    file = Path.Combine(Application.projectRoot, "stubs", "Android", "host.json");
                }
                sRoot = JsonNode.Parse(File.ReadAllText(file));
            }
            JsonNode node = sRoot;
            foreach (string key in keys) {
                node = node is JsonObject obj && key != null ? obj[key] : null;
            }
            return node;
        }

        internal static bool GetBool(params string[] keys) {
            JsonNode node = Get(keys);
            return node != null && node.GetValue<bool>();
        }

        internal static int GetInt(int defaultValue, params string[] keys) {
            JsonNode node = Get(keys);
            return node != null ? node.GetValue<int>() : defaultValue;
        }

        /// <summary>
        /// One line of what the host did (an upload, a toast, a URL opened...).
        /// </summary>
        internal static void Log(string line) {
            Debug.Log("[host] " + line);
        }
    }
}
