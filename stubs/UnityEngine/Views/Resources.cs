// Part of the engine stand-in: UnityEngine.Resources, loading from <root>/Assets/Resources: prefabs from
// view files (<path>.txt), text assets, textures and sprites from the file of that name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    /// <summary>
    /// Loads assets by path under Assets/Resources (without extension). Each asset is loaded once and the same
    /// object returned after, as in Unity.
    /// </summary>
    public static class Resources {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>The asset at the path, its type told by the file: a view is a GameObject, an image a Texture2D, else a TextAsset.</summary>
        public static Object Load(string path) {
            string file = FindFile(path, ".txt");
            if (file == null) {
                return null;
            }
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Type type = ext == ".txt" ? typeof(GameObject)
                : ext == ".png" || ext == ".jpg" ? typeof(Texture2D) : typeof(TextAsset);
            return Load(path, type);
        }

        /// <summary>An asset of the given type at the path, or null when there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance) {
            Type type = systemTypeInstance;
            if (type == typeof(Object)) {
                return Load(path);
            }
            if (typeof(Component).IsAssignableFrom(type)) {
                // A component of a prefab: the prefab's root component of that type.
                GameObject prefab = Load(path, typeof(GameObject)) as GameObject;
                if (prefab == null) {
                    return null;
                }
                Component c = prefab.GetComponent(type);
                return c == null ? null : c;
            }
            if (type == typeof(Texture)) {
                type = typeof(Texture2D);
            }
            string key = type.Name + ":" + path;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset != null) {
                return asset;
            }
            asset = null;
            if (type == typeof(GameObject)) {
                string file = Path.Combine(Folder(), path + ".txt");
                if (File.Exists(file)) {
                    try {
                        asset = ViewLoader.LoadPrefab(file, root => cache[key] = root);
                    } catch (Exception) {
                        cache.Remove(key);
                        throw;
                    }
                }
            } else if (type == typeof(TextAsset)) {
                string file = FindFile(path, ".txt");
                if (file != null) {
                    asset = new TextAsset(File.ReadAllBytes(file));
                    asset.name = Path.GetFileName(path);
                }
            } else if (type == typeof(Texture2D)) {
                string file = FindFile(path, ".png");
                if (file != null) {
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(file));
                    texture.name = Path.GetFileName(path);
                    asset = texture;
                }
            } else if (type == typeof(Sprite)) {
                Texture2D texture = Load(path, typeof(Texture2D)) as Texture2D;
                if (texture != null) {
                    asset = MakeSprite(texture, texture.name);
                }
            }
            if (asset != null) {
                cache[key] = asset;
            }
            return asset;
        }

        /// <summary>
        /// A blank sprite or texture carrying the name of art that is not there (named in a view). The same
        /// name gives the same object.
        /// </summary>
        internal static Object Blank(string name, Type type) {
            string key = "blank:" + type.Name + ":" + name;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset != null) {
                return asset;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.name = Path.GetFileName(name);
            asset = type == typeof(Sprite) ? MakeSprite(texture, texture.name) : texture;
            cache[key] = asset;
            return asset;
        }

        static Sprite MakeSprite(Texture2D texture, string name) {
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        static string Folder() {
            return Path.Combine(Application.dataPath, "Resources");
        }

        /// <summary>The file for a resource path: with the preferred extension, else any extension (first by name).</summary>
        static string FindFile(string path, string preferred) {
            string full = Path.Combine(Folder(), path);
            if (File.Exists(full + preferred)) {
                return full + preferred;
            }
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) {
                return null;
            }
            List<string> files = new List<string>();
            foreach (string f in Directory.GetFiles(dir, stem + ".*")) {
                if (Path.GetFileNameWithoutExtension(f) == stem) {
                    files.Add(f);
                }
            }
            files.Sort(StringComparer.Ordinal);
            return files.Count > 0 ? files[0] : null;
        }
    }
}
