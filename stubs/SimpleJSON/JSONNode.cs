// Stand-in for the SimpleJSON library (old API): the node base class.
using System.Collections.Generic;
using System.Globalization;

namespace SimpleJSON {
    /// <summary>
    /// A JSON value. Looking up a missing key or index gives a placeholder node that compares equal
    /// to null, reads as null when cast to string, 0 / false as a number or bool, and null from
    /// AsObject / AsArray; writing to it creates the value in its parent.
    /// </summary>
    public class JSONNode {
        public virtual JSONNode this[int aIndex] {
            get { return new JSONLazyCreator(this, null); }
            set { }
        }

        public virtual JSONNode this[string aKey] {
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual string Value {
            get { return string.Empty; }
            set { this.SetData(value, true); }
        }

        public virtual int Count {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem) {
        }

        public virtual void Add(JSONNode aItem) {
            this.Add(string.Empty, aItem);
        }

        /// <summary>Replaces this value's text; isString tells whether it is written quoted.</summary>
        internal virtual void SetData(string data, bool isString) {
        }

        public virtual int AsInt {
            get {
                int v;
                return int.TryParse(this.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            set { this.SetData(value.ToString(CultureInfo.InvariantCulture), false); }
        }

        public JSONArray AsArray {
            get { return this as JSONArray; }
        }

        public JSONClass AsObject {
            get { return this as JSONClass; }
        }

        public override string ToString() {
            return string.Empty;
        }

        public static implicit operator JSONNode(string s) {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d) {
            return (d == null) ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b) {
            if (b == null && a is JSONLazyCreator) {
                return true;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) {
            return !(a == b);
        }

        public override bool Equals(object obj) {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
