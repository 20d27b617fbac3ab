// Stand-in for the SimpleJSON library (old API): what a missing key or index reads as.
namespace SimpleJSON {
    /// <summary>
    /// Compares equal to null and reads as empty. Writing a value, a member or an element to it
    /// creates that value under its key (or at the end of an array) in the parent.
    /// </summary>
    internal class JSONLazyCreator : JSONNode {
        private JSONNode m_Parent;
        private string m_Key;

        public JSONLazyCreator(JSONNode parent, string key) {
            this.m_Parent = parent;
            this.m_Key = key;
        }

        private void Set(JSONNode node) {
            if (this.m_Key == null) {
                this.m_Parent.Add(node);
            } else {
                this.m_Parent.Add(this.m_Key, node);
            }
        }

        public override JSONNode this[int aIndex] {
            get { return new JSONLazyCreator(this, null); }
            set {
                var arr = new JSONArray();
                arr.Add(value);
                this.Set(arr);
            }
        }

        public override JSONNode this[string aKey] {
            get { return new JSONLazyCreator(this, aKey); }
            set {
                var obj = new JSONClass();
                obj.Add(aKey, value);
                this.Set(obj);
            }
        }

        public override void Add(string aKey, JSONNode aItem) {
            if (string.IsNullOrEmpty(aKey)) {
                this[0] = aItem;
            } else {
                this[aKey] = aItem;
            }
        }

        internal override void SetData(string data, bool isString) {
            this.Set(new JSONData(data, isString));
        }
    }
}
