// Stand-in for the SimpleJSON library (old API): a JSON array.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON {
    /// <summary>
    /// A JSON array kept as a list. Reading an index outside the list gives a placeholder node.
    /// Writing outside the list appends the value at the end. ToString writes compact text, with
    /// null elements as null.
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex] {
            get {
                if (aIndex < 0 || aIndex >= this.m_List.Count) {
                    return new JSONLazyCreator(this, null);
                }
                return this.m_List[aIndex];
            }
            set {
                if (aIndex < 0 || aIndex >= this.m_List.Count) {
                    this.m_List.Add(value);
                } else {
                    this.m_List[aIndex] = value;
                }
            }
        }

        public override int Count {
            get { return this.m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem) {
            this.m_List.Add(aItem);
        }

        /// <summary>Enumerates the elements, so <c>foreach (JSONNode n in array)</c> works.</summary>
        public IEnumerator GetEnumerator() {
            return this.m_List.GetEnumerator();
        }

        public override string ToString() {
            var sb = new StringBuilder("[");
            foreach (JSONNode node in this.m_List) {
                if (sb.Length > 1) {
                    sb.Append(',');
                }
                sb.Append(node == null ? "null" : node.ToString());
            }
            return sb.Append(']').ToString();
        }
    }
}
