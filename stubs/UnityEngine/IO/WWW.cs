// Part of the engine stand-in: stands in for UnityEngine.WWW. The request (file:// or http(s)://) is made
// in full when the object is built, and handed on over half a second of game time (progress rises, then
// isDone), so every run sees the same result at the same frame and a load can be dropped before it ends.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine {
    public class WWW : IDisposable {
        private static readonly HttpClient sClient = new HttpClient();

        private string mUrl;
        private byte[] mBytes = new byte[0];
        private string mError;
        private float mStart = Time.realtimeSinceStartup;

        public WWW(string url) {
            this.mUrl = url;
            try {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
                    string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                    if (File.Exists(path)) {
                        this.mBytes = File.ReadAllBytes(path);
                    } else {
                        this.mError = "Couldn't open file " + path;
                    }
                } else {
                    using (HttpResponseMessage response = sClient.GetAsync(url).GetAwaiter().GetResult()) {
                        this.mBytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode) {
                            this.mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            } catch (Exception e) {
                this.mError = e.Message;
            }
        }

        public bool isDone {
            get { return this.progress >= 1f; }
        }

        public float progress {
            get { return Mathf.Min(1f, (Time.realtimeSinceStartup - this.mStart) / 0.5f); }
        }

        /// <summary>Null when the request succeeded.</summary>
        public string error {
            get { return this.mError; }
        }

        public byte[] bytes {
            get { return this.mBytes; }
        }

        /// <summary>A new texture from the body each time, named after the file.</summary>
        public Texture2D texture {
            get {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(this.mBytes);
                tex.name = Path.GetFileNameWithoutExtension(this.mUrl.Split('?')[0]);
                return tex;
            }
        }

        public void Dispose() {
        }
    }
}
