// Stands in for the Android host app: java.io.InputStream over a resource's bytes.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("java.io.InputStream")]
    internal class InputStream {
        private byte[] mBytes;
        private int mPosition;

        public InputStream(byte[] bytes) {
            this.mBytes = bytes;
        }

        /// <summary>
        /// The next byte (0 to 255), or -1 at the end of the stream.
        /// </summary>
        public int read() {
            return this.mPosition < this.mBytes.Length ? this.mBytes[this.mPosition++] : -1;
        }

        public void close() {
            this.mPosition = this.mBytes.Length;
        }
    }
}
