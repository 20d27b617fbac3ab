// Stand-in for the SimpleJSON library (old API): the parser entry point, handing the parsing to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON {
    public static class JSON {
        /// <summary>
        /// Parses JSON text into a node tree. Empty text gives null, as the old parser did; numbers,
        /// true, false and null keep their raw text.
        /// </summary>
        public static JSONNode Parse(string aJSON) {
            if (string.IsNullOrWhiteSpace(aJSON)) {
                return null;
            }
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(aJSON, options)) {
                return Convert(doc.RootElement);
            }
        }

        private static JSONNode Convert(JsonElement e) {
            switch (e.ValueKind) {
            case JsonValueKind.Object:
                var obj = new JSONClass();
                foreach (JsonProperty p in e.EnumerateObject()) {
                    obj.Add(p.Name, Convert(p.Value));
                }
                return obj;
            case JsonValueKind.Array:
                var arr = new JSONArray();
                foreach (JsonElement item in e.EnumerateArray()) {
                    arr.Add(Convert(item));
                }
                return arr;
            case JsonValueKind.String:
                return new JSONData(e.GetString());
            default:
                return new JSONData(e.GetRawText(), false);
            }
        }
    }
}
