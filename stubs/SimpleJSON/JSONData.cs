// Stand-in for the SimpleJSON library (old API): a string, number, bool or null value, kept as text.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON {
    public class JSONData : JSONNode {
        private static readonly JsonSerializerOptions sQuoteOptions =
            new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private string m_Data;
        /// <summary>False for numbers, true, false and null, which are written without quotes.</summary>
        private bool m_IsString;

        public JSONData(string aData) : this(aData, true) {
        }

        internal JSONData(string aData, bool isString) {
            this.m_Data = aData;
            this.m_IsString = isString;
        }

        public override string Value {
            get { return this.m_Data; }
            set { this.SetData(value, true); }
        }

        internal override void SetData(string data, bool isString) {
            this.m_Data = data;
            this.m_IsString = isString;
        }

        public override string ToString() {
            return this.m_IsString ? Quote(this.m_Data) : this.m_Data;
        }

        internal static string Quote(string s) {
            return JsonSerializer.Serialize(s ?? string.Empty, sQuoteOptions);
        }
    }
}
