// Part of the engine stand-in: stands in for UnityEngine.TextAsset (a text or binary file asset).
using System.Text;

namespace UnityEngine {
    public class TextAsset : Object {
        [SerializeField] private byte[] m_Bytes;

        internal TextAsset(byte[] bytes) {
            this.m_Bytes = bytes;
        }

        /// <summary>The file as UTF-8 text (a byte-order mark dropped).</summary>
        public string text {
            get {
                var reader = new System.IO.StreamReader(new System.IO.MemoryStream(this.m_Bytes), Encoding.UTF8, true);
                return reader.ReadToEnd();
            }
        }

        public override string ToString() {
            return this.text;
        }
    }
}
