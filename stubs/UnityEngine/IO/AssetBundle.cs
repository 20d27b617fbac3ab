// Part of the engine stand-in: stands in for UnityEngine.AssetBundle, here a zip archive whose entry
// names are the asset names.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
    public class AssetBundle : Object {
        private Dictionary<string, byte[]> mEntries = new Dictionary<string, byte[]>();
        private Dictionary<string, Object> mAssets = new Dictionary<string, Object>();

        private AssetBundle() {
        }

        /// <summary>The bundle in the file; null if the file is missing or unreadable.</summary>
        public static AssetBundle LoadFromFile(string path) {
            AssetBundle bundle;
            try {
                bundle = new AssetBundle { name = Path.GetFileName(path) };
                using (ZipArchive zip = ZipFile.OpenRead(path)) {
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
            return bundle;
        }

        /// <summary>The names of every asset in the bundle: their paths in the archive.</summary>
        public string[] GetAllAssetNames() {
            return new List<string>(this.mEntries.Keys).ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object {
            return this.LoadAsset(name, typeof(T)) as T;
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
