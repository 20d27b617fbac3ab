// Stand-in for the SimpleJSON library (old API): a JSON object.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON {
    /// <summary>
    /// A JSON object kept as a dictionary by key. A missing key reads as a placeholder node, and
    /// Add replaces an existing key. ToString writes compact text with quoted keys and null members
    /// as null.
    /// </summary>
    public class JSONClass : JSONNode, IEnumerable {
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey] {
            get {
                JSONNode node;
                return this.m_Dict.TryGetValue(aKey, out node) ? node : new JSONLazyCreator(this, aKey);
            }
            set { this.m_Dict[aKey] = value; }
        }

        public override int Count {
            get { return this.m_Dict.Count; }
        }

        /// <summary>Adds or replaces a member; an empty key gets a generated one, as the old library did.</summary>
        public override void Add(string aKey, JSONNode aItem) {
            if (string.IsNullOrEmpty(aKey)) {
                aKey = System.Guid.NewGuid().ToString();
            }
            this.m_Dict[aKey] = aItem;
        }

        /// <summary>Enumerates KeyValuePair&lt;string, JSONNode&gt; members.</summary>
        public IEnumerator GetEnumerator() {
            foreach (KeyValuePair<string, JSONNode> pair in this.m_Dict) {
                yield return pair;
            }
        }

        public override string ToString() {
            var sb = new StringBuilder("{");
            foreach (KeyValuePair<string, JSONNode> pair in this.m_Dict) {
                if (sb.Length > 1) {
                    sb.Append(',');
                }
                sb.Append(JSONData.Quote(pair.Key)).Append(':').Append(pair.Value == null ? "null" : pair.Value.ToString());
            }
            return sb.Append('}').ToString();
        }
    }
}
