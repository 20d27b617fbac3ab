// Part of the engine stand-in: stands in for UnityEngine.ImageConversion (Texture2D.LoadImage).
namespace UnityEngine {
    public static class ImageConversion {
        /// <summary>
        /// Takes the size of PNG or JPEG data into the texture. Other data gives false and the 8x8
        /// placeholder Unity uses for an image it cannot read.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false) {
            int w, h;
            bool ok = ReadSize(data, out w, out h);
            tex.m_Width = ok ? w : 8;
            tex.m_Height = ok ? h : 8;
            return ok;
        }

        private static bool ReadSize(byte[] d, out int w, out int h) {
            w = h = 0;
            if (d == null || d.Length < 24) {
                return false;
            }
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
                w = Int(d, 16, 4);
                h = Int(d, 20, 4);
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) {
                return false;
            }
            // JPEG: walk the segments up to a start-of-frame marker, which holds height and width.
            for (int i = 2; i + 9 < d.Length && d[i] == 0xFF; i += 2 + Int(d, i + 2, 2)) {
                int m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
                    h = Int(d, i + 5, 2);
                    w = Int(d, i + 7, 2);
                    return true;
                }
            }
            return false;
        }

        private static int Int(byte[] d, int at, int count) {
            int v = 0;
            for (int i = 0; i < count; i++) {
                v = (v << 8) | d[at + i];
            }
            return v;
        }
    }
}
