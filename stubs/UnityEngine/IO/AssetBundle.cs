// Part of the engine stand-in: stands in for UnityEngine.AssetBundle, here a zip archive whose entry
// names are the asset names.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {
    public class AssetBundle : Object {
        /// <summary>Loaded bundles by full path: a file is loaded once until unloaded.</summary>
        private static readonly Dictionary<string, AssetBundle> sLoaded = new Dictionary<string, AssetBundle>();

        private string mPath;
        private Dictionary<string, byte[]> mEntries = new Dictionary<string, byte[]>();
        private Dictionary<string, Object> mAssets = new Dictionary<string, Object>();

        static AssetBundle() {
            EngineLoop.onReset += () => sLoaded.Clear();
        }

        private AssetBundle() {
        }

        /// <summary>The bundle in the file; the same bundle again while it is loaded; null if the file is missing or unreadable.</summary>
        public static AssetBundle LoadFromFile(string path) {
            string full = Path.GetFullPath(path);
            AssetBundle bundle;
            if (sLoaded.TryGetValue(full, out bundle)) {
                return bundle;
            }
            try {
                bundle = new AssetBundle { mPath = full, name = Path.GetFileName(full) };
                using (ZipArchive zip = ZipFile.OpenRead(full)) {
                    foreach (ZipArchiveEntry entry in zip.Entries) {
                        if (entry.FullName.EndsWith("/")) {
                            continue;
                        }
                        using (var data = new MemoryStream()) {
                            using (Stream s = entry.Open()) {
                                s.CopyTo(data);
                            }
                            bundle.mEntries[entry.FullName.Replace('\\', '/')] = data.ToArray();
                        }
                    }
                }
            } catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException) {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            sLoaded[full] = bundle;
            return bundle;
        }

        /// <summary>Asset names, lower case, as Unity lists them.</summary>
        public string[] GetAllAssetNames() {
            return this.mEntries.Keys.Select(e => e.ToLowerInvariant()).ToArray();
        }

        public bool Contains(string name) {
            return this.Entry(name) != null;
        }

        public T LoadAsset<T>(string name) where T : Object {
            return this.LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name) {
            return this.LoadAsset(name, typeof(Object));
        }

        /// <summary>
        /// The asset of that name (full path or file name, with or without extension, any case): an
        /// image as a Texture2D or Sprite, any other file as a TextAsset; null when there is none of that
        /// type. The same asset is returned on each load.
        /// </summary>
        public Object LoadAsset(string name, Type type) {
            string entry = this.Entry(name);
            if (entry == null) {
                return null;
            }
            string ext = Path.GetExtension(entry).ToLowerInvariant();
            bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
            if (type == typeof(Object) || type == typeof(Texture)) {
                type = image ? typeof(Texture2D) : typeof(TextAsset);
            }
            if (image ? type != typeof(Texture2D) && type != typeof(Sprite) : type != typeof(TextAsset)) {
                return null;
            }
            string key = type.Name + ":" + entry;
            Object asset;
            if (this.mAssets.TryGetValue(key, out asset)) {
                return asset;
            }
            byte[] data = this.mEntries[entry];
            if (type == typeof(TextAsset)) {
                asset = new TextAsset(data);
            } else if (type == typeof(Texture2D)) {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(data);
                asset = tex;
            } else {
                var tex = (Texture2D)this.LoadAsset(entry, typeof(Texture2D));
                asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            asset.name = Path.GetFileNameWithoutExtension(entry);
            this.mAssets[key] = asset;
            return asset;
        }

        /// <summary>Forgets the bundle, so LoadFromFile reads the file again; true also destroys the loaded assets.</summary>
        public void Unload(bool unloadAllLoadedObjects) {
            sLoaded.Remove(this.mPath);
            if (unloadAllLoadedObjects) {
                foreach (Object asset in this.mAssets.Values) {
                    Destroy(asset);
                }
            }
            this.mAssets.Clear();
        }

        private string Entry(string name) {
            string n = name.Replace('\\', '/');
            foreach (string e in this.mEntries.Keys) {
                string file = Path.GetFileName(e);
                if (Same(e, n) || Same(Strip(e), n) || Same(file, n) || Same(Strip(file), n)) {
                    return e;
                }
            }
            return null;
        }

        private static bool Same(string a, string b) {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static string Strip(string path) {
            string ext = Path.GetExtension(path);
            return path.Substring(0, path.Length - ext.Length);
        }
    }
}
