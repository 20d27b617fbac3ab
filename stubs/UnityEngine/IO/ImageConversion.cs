// Part of the engine stand-in: stands in for UnityEngine.ImageConversion (Texture2D.LoadImage), and writes
// the blank PNG that a screen capture gives.
using System.IO;
using System.IO.Compression;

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

        /// <summary>A PNG of that size whose pixels are all black: the stand-in's screen, on which nothing is drawn.</summary>
        internal static byte[] BlankPng(int width, int height) {
            MemoryStream idat = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Optimal, true)) {
                // Each row: filter type 0, then three zero bytes a pixel.
                z.Write(new byte[(width * 3 + 1) * height]);
            }
            byte[] header = new byte[13];
            Put(header, 0, width);
            Put(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Length, type, data and the CRC-32 of type and data.</summary>
        private static void Chunk(MemoryStream png, string type, byte[] data) {
            byte[] chunk = new byte[data.Length + 12];
            Put(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++) {
                chunk[4 + i] = (byte)type[i];
            }
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++) {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            Put(chunk, chunk.Length - 4, (int)~crc);
            png.Write(chunk);
        }

        private static void Put(byte[] d, int at, int v) {
            for (int i = 0; i < 4; i++) {
                d[at + i] = (byte)(v >> (24 - 8 * i));
            }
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
