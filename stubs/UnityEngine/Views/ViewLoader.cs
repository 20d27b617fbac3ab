// Part of the engine stand-in: Unity's scene and prefab deserializer. It reads the plain view format of
// Assets/ (see README; one GameObject a line, its components with field values, children indented) and builds
// the object tree, as prefabs (asset trees, for Resources) or as the live objects of a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine {
    /// <summary>Builds GameObject trees from view files.</summary>
    internal class ViewLoader {
        /// <summary>An error in a view file; the message names the file and line.</summary>
        internal class ViewException : FormatException {
            internal ViewException(string message) : base(message) {
            }
        }

        /// <summary>An object built from one line, and its components still to fill.</summary>
        class Entry {
            public int line;
            public List<Component> components = new List<Component>();
            public List<string> args = new List<string>();
        }

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static Dictionary<string, Type> types;

        readonly string file;
        readonly List<GameObject> roots = new List<GameObject>();
        readonly List<Entry> entries = new List<Entry>();
        int line;

        ViewLoader(string file) {
            this.file = file;
        }

        /// <summary>Builds <c>Assets/Scenes/NAME.txt</c> as live objects (Awake runs once all are built).</summary>
        internal static void LoadScene(string name) {
            string path = Path.Combine(Application.dataPath, "Scenes", name + ".txt");
            if (!File.Exists(path)) {
                throw new FileNotFoundException("Scene '" + name + "' not found", path);
            }
            new ViewLoader(path).Build(false, null);
        }

        /// <summary>
        /// Builds a prefab asset (isAsset, never awoken). <paramref name="onRoot"/> gets the root as soon as
        /// it exists, so the view (or a view it names) may refer back to it.
        /// </summary>
        internal static GameObject LoadPrefab(string file, Action<GameObject> onRoot) {
            List<GameObject> roots = new ViewLoader(file).Build(true, onRoot);
            return roots.Count == 0 ? null : roots[0];
        }

        List<GameObject> Build(bool asset, Action<GameObject> onRoot) {
            string[] lines = File.ReadAllLines(this.file);
            using (EngineLoop.DeferAwake()) {
                // Pass 1: objects and components; pass 2: fields, which may name any object of the file.
                List<GameObject> stack = new List<GameObject>();
                for (int i = 0; i < lines.Length; i++) {
                    this.line = i + 1;
                    string text = lines[i].TrimEnd();
                    string trimmed = text.TrimStart(' ');
                    if (trimmed.Length == 0 || trimmed.StartsWith("#")) {
                        continue;
                    }
                    int indent = text.Length - trimmed.Length;
                    if (trimmed[0] == '\t' || indent % 2 != 0 || indent / 2 > stack.Count) {
                        this.Fail("bad indentation (two spaces a level)");
                    }
                    int level = indent / 2;
                    stack.RemoveRange(level, stack.Count - level);
                    if (level == 0 && asset && this.roots.Count > 0) {
                        this.Fail("a prefab has a single root object");
                    }
                    GameObject go = this.ParseObject(trimmed, level == 0 ? null : stack[level - 1], asset, onRoot);
                    stack.Add(go);
                }
                foreach (Entry e in this.entries) {
                    this.line = e.line;
                    for (int i = 0; i < e.components.Count; i++) {
                        this.SetFields(e.components[i], e.args[i]);
                    }
                }
            }
            return this.roots;
        }

        GameObject ParseObject(string text, GameObject parent, bool asset, Action<GameObject> onRoot) {
            int colon = text.IndexOf(':');
            string name = (colon < 0 ? text : text.Substring(0, colon)).Trim();
            bool active = !name.EndsWith("-");
            if (!active) {
                name = name.Substring(0, name.Length - 1).TrimEnd();
            }
            List<string[]> specs = this.SplitComponents(colon < 0 ? "" : text.Substring(colon + 1));
            List<Type> listed = new List<Type>();
            foreach (string[] spec in specs) {
                Type t = FindType(spec[0]);
                if (t == null) {
                    this.Fail("unknown component " + spec[0]);
                }
                listed.Add(t);
            }

            GameObject go = listed.Contains(typeof(RectTransform)) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent == null) {
                if (asset) {
                    go.isAsset = true;
                }
                this.roots.Add(go);
                if (onRoot != null) {
                    onRoot(go);
                }
            } else {
                go.transform.SetParent(parent.transform, false);
            }
            if (!active) {
                go.SetActive(false);
            }

            Entry entry = new Entry();
            entry.line = this.line;
            for (int i = 0; i < listed.Count; i++) {
                Type t = listed[i];
                Component c;
                if (typeof(Transform).IsAssignableFrom(t)) {
                    c = go.transform;
                } else {
                    // A component added already by a [RequireComponent] of an earlier one is taken, not doubled.
                    c = null;
                    foreach (Component have in go.GetComponents<Component>()) {
                        if (have.GetType() == t && !entry.components.Contains(have)) {
                            c = have;
                            break;
                        }
                    }
                    if (c == null) {
                        c = go.AddComponent(t);
                    }
                }
                entry.components.Add(c);
                entry.args.Add(specs[i][1]);
            }
            this.entries.Add(entry);
            return go;
        }

        /// <summary>Splits "A B(x=1, y=2) C" into type names and their argument text (null when absent).</summary>
        List<string[]> SplitComponents(string s) {
            List<string[]> result = new List<string[]>();
            int i = 0;
            while (true) {
                while (i < s.Length && s[i] == ' ') {
                    i++;
                }
                if (i >= s.Length) {
                    return result;
                }
                int start = i;
                while (i < s.Length && s[i] != ' ' && s[i] != '(') {
                    i++;
                }
                string type = s.Substring(start, i - start);
                string args = null;
                if (i < s.Length && s[i] == '(') {
                    int end = this.Closing(s, i);
                    args = s.Substring(i + 1, end - i - 1);
                    i = end + 1;
                }
                result.Add(new string[] { type, args });
            }
        }

        void SetFields(object c, string args) {
            if (args == null) {
                return;
            }
            foreach (string pair in this.SplitTop(args)) {
                int eq = pair.IndexOf('=');
                if (eq <= 0) {
                    this.Fail("expected field=value, got '" + pair + "'");
                }
                this.SetMember(c, pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim());
            }
        }

        /// <summary>Sets a public or [SerializeField] field (base classes too), else a public settable property.</summary>
        void SetMember(object target, string key, string raw) {
            try {
                for (Type t = target.GetType(); t != null; t = t.BaseType) {
                    FieldInfo f = t.GetField(key, AnyInstance | BindingFlags.DeclaredOnly);
                    // A public field marked readonly passes this test and is written by
                    // reflection; Unity's serializer skips readonly fields and leaves them at
                    // their initial value.
                    if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) {
                        f.SetValue(target, this.Value(raw, f.FieldType, f.GetValue(target)));
                        return;
                    }
                }
                // Falls back to a public settable property and runs its setter while the value is
                // read; Unity's deserializer writes serialized fields only and never calls
                // property setters.
                for (Type t = target.GetType(); t != null; t = t.BaseType) {
                    PropertyInfo p = t.GetProperty(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (p != null && p.SetMethod != null && p.SetMethod.IsPublic) {
                        object current = p.GetMethod != null && p.GetMethod.GetParameters().Length == 0 ? p.GetValue(target) : null;
                        p.SetValue(target, this.Value(raw, p.PropertyType, current));
                        return;
                    }
                }
            } catch (Exception e) when (!(e is ViewException)) {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                this.Fail(target.GetType().Name + "." + key + ": " + inner.Message);
            }
            this.Fail("no field or settable property '" + key + "' on " + target.GetType().Name);
        }

        /// <summary>Reads a value of the given type, as the deserializer would.</summary>
        object Value(string raw, Type type, object current) {
            // The literal null gives null for strings, arrays, lists and [Serializable] classes
            // alike, though Unity's deserializer leaves none of these null: a string reads as
            // empty, an array or list as empty, and a [Serializable] class as a new instance.
            if (raw == "null" && !type.IsValueType) {
                return null;
            }
            // UnityEvent-like fields are told apart by their AddPersistentListener method. The
            // listeners of the value are added to the event the component already holds, when
            // there is one, rather than replacing the existing event.
            if (type.GetMethod("AddPersistentListener", AnyInstance) != null) {
                object ev = current != null ? current : Activator.CreateInstance(type);
                foreach (string spec in this.Items(raw)) {
                    this.AddListener(ev, spec);
                }
                return ev;
            }
            if (type == typeof(string)) {
                return this.Unquote(raw);
            }
            if (type == typeof(bool)) {
                if (raw != "true" && raw != "false") {
                    this.Fail("expected true or false, got '" + raw + "'");
                }
                return raw == "true";
            }
            if (type.IsEnum) {
                return Enum.Parse(type, raw);
            }
            if (type.IsPrimitive) {
                return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Vector2)) {
                float[] v = this.Floats(raw, 2, 2);
                return new Vector2(v[0], v[1]);
            }
            if (type == typeof(Vector3)) {
                float[] v = this.Floats(raw, 2, 3);
                return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
            }
            if (type == typeof(Color)) {
                float[] v = this.Floats(raw, 3, 4);
                return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
            }
            if (type.IsArray) {
                List<string> items = this.Items(raw);
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) {
                    array.SetValue(this.Value(items[i], type.GetElementType(), null), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (string item in this.Items(raw)) {
                    list.Add(this.Value(item, type.GetGenericArguments()[0], null));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type)) {
                return this.Reference(this.Unquote(raw), type);
            }
            if (type.IsSerializable && type.IsClass && raw.StartsWith("(") && raw.EndsWith(")")) {
                // A [Serializable] class of the game's own, written as (field=value, ...).
                object value = Activator.CreateInstance(type);
                this.SetFields(value, raw.Substring(1, raw.Length - 2));
                return value;
            }
            this.Fail("cannot read '" + raw + "' as " + type.Name);
            return null;
        }

        /// <summary>
        /// An object of this file by path (GameObject, Transform, or the component of the wanted type on it),
        /// else an asset loaded through Resources; a sprite or texture with no file is a blank placeholder.
        /// </summary>
        Object Reference(string name, Type type) {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
                GameObject go = this.FindInFile(name);
                if (go != null) {
                    Object o = Pick(go, type);
                    if (o == null) {
                        this.Fail(name + " has no " + type.Name);
                    }
                    return o;
                }
            }
            Object asset = Resources.Load(name, type);
            // A sprite or texture whose file is missing becomes a blank named placeholder, so
            // views still load and the Dump text shows the name. In Unity, a reference to an asset
            // that is not there reads as null.
            if (asset == null && (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type))) {
                asset = Resources.Blank(name, type);
            }
            if (asset == null) {
                this.Fail("no object or asset '" + name + "' for a " + type.Name);
            }
            return asset;
        }

        static Object Pick(GameObject go, Type type) {
            if (type == typeof(GameObject)) {
                return go;
            }
            if (type.IsInstanceOfType(go.transform)) {
                return go.transform;
            }
            Component c = go.GetComponent(type);
            return c == null ? null : c;
        }

        /// <summary>A path of names from the file's roots: "Root/Child", or "Child/..." under a root.</summary>
        GameObject FindInFile(string path) {
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject root in this.roots) {
                if (root.name == first) {
                    Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
                    if (t != null) {
                        return t.gameObject;
                    }
                }
            }
            foreach (GameObject root in this.roots) {
                Transform t = root.transform.Find(path);
                if (t != null) {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>A persistent listener: <c>Path:Component.Method</c> or <c>Path:Component.Method(argument)</c>.</summary>
        void AddListener(object ev, string spec) {
            string head = spec;
            string argument = null;
            int paren = spec.IndexOf('(');
            if (paren >= 0) {
                int close = spec.LastIndexOf(')');
                if (close < paren) {
                    this.Fail("bad listener '" + spec + "'");
                }
                argument = this.Unquote(spec.Substring(paren + 1, close - paren - 1).Trim());
                head = spec.Substring(0, paren);
            }
            int colon = head.IndexOf(':');
            int dot = head.LastIndexOf('.');
            if (colon <= 0 || dot < colon) {
                this.Fail("a listener is Path:Component.Method, got '" + spec + "'");
            }
            string path = head.Substring(0, colon).Trim();
            string component = head.Substring(colon + 1, dot - colon - 1).Trim();
            string method = head.Substring(dot + 1).Trim();
            GameObject go = this.FindInFile(path);
            if (go == null) {
                this.Fail("no object '" + path + "' in this view");
            }
            Object target = go;
            if (component != "GameObject") {
                Type t = FindType(component);
                if (t == null) {
                    this.Fail("unknown component " + component);
                }
                target = Pick(go, t);
                if (target == null) {
                    this.Fail(path + " has no " + component);
                }
            }
            bool found = false;
            for (Type t = target.GetType(); t != null && !found; t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(AnyInstance | BindingFlags.Static | BindingFlags.DeclaredOnly)) {
                    found |= m.Name == method || m.Name == "set_" + method;
                }
            }
            if (!found) {
                this.Fail(target.GetType().Name + " has no method " + method);
            }
            ev.GetType().GetMethod("AddPersistentListener", AnyInstance).Invoke(ev, new object[] { target, method, argument });
        }

        /// <summary>The items of "[a, b]", or the single value.</summary>
        List<string> Items(string raw) {
            if (raw.StartsWith("[") && raw.EndsWith("]")) {
                return this.SplitTop(raw.Substring(1, raw.Length - 2));
            }
            return new List<string> { raw };
        }

        float[] Floats(string raw, int min, int max) {
            if (!raw.StartsWith("(") || !raw.EndsWith(")")) {
                this.Fail("expected (x, y...), got '" + raw + "'");
            }
            List<string> parts = this.SplitTop(raw.Substring(1, raw.Length - 2));
            if (parts.Count < min || parts.Count > max) {
                this.Fail("expected " + min + (max > min ? " to " + max : "") + " numbers, got '" + raw + "'");
            }
            float[] result = new float[parts.Count];
            for (int i = 0; i < parts.Count; i++) {
                result[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>Text in double quotes, with \" \\ \n \t escapes; anything else as written.</summary>
        string Unquote(string raw) {
            if (raw.Length < 2 || raw[0] != '"' || raw[raw.Length - 1] != '"') {
                return raw;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i < raw.Length - 1; i++) {
                char ch = raw[i];
                if (ch == '\\' && i + 1 < raw.Length - 1) {
                    ch = raw[++i];
                    ch = ch == 'n' ? '\n' : ch == 't' ? '\t' : ch;
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>Splits at the commas outside brackets and quotes; the parts are trimmed.</summary>
        List<string> SplitTop(string s) {
            List<string> result = new List<string>();
            int depth = 0;
            int start = 0;
            for (int i = 0; i < s.Length; i++) {
                char ch = s[i];
                if (ch == '"') {
                    i = this.EndQuote(s, i);
                } else if (ch == '(' || ch == '[') {
                    depth++;
                } else if (ch == ')' || ch == ']') {
                    depth--;
                } else if (ch == ',' && depth == 0) {
                    result.Add(s.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            string last = s.Substring(start).Trim();
            if (last.Length > 0 || result.Count > 0) {
                result.Add(last);
            }
            return result;
        }

        int Closing(string s, int open) {
            int depth = 0;
            for (int i = open; i < s.Length; i++) {
                char ch = s[i];
                if (ch == '"') {
                    i = this.EndQuote(s, i);
                } else if (ch == '(' || ch == '[') {
                    depth++;
                } else if ((ch == ')' || ch == ']') && --depth == 0) {
                    return i;
                }
            }
            this.Fail("unclosed " + s[open]);
            return -1;
        }

        int EndQuote(string s, int open) {
            for (int i = open + 1; i < s.Length; i++) {
                if (s[i] == '\\') {
                    i++;
                } else if (s[i] == '"') {
                    return i;
                }
            }
            this.Fail("unclosed quote");
            return -1;
        }

        void Fail(string message) {
            throw new ViewException(this.file + ":" + this.line + ": " + message);
        }

        /// <summary>
        /// A component type by name (or full name), over the engine assembly and every loaded assembly that
        /// uses it (the game's "Solitaire"). On a clash the global namespace wins, then UnityEngine's.
        /// </summary>
        internal static Type FindType(string name) {
            if (types == null || !types.ContainsKey(name)) {
                Scan();
            }
            Type t;
            return types.TryGetValue(name, out t) ? t : null;
        }

        static void Scan() {
            try {
                Assembly.Load(new AssemblyName("Solitaire"));
            } catch (Exception) {
                // Not beside this program; its classes are then unknown to views.
            }
            Assembly engine = typeof(Component).Assembly;
            Dictionary<string, Type> found = new Dictionary<string, Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
                if (a.IsDynamic || (a != engine && Array.Find(a.GetReferencedAssemblies(), r => r.Name == engine.GetName().Name) == null)) {
                    continue;
                }
                Type[] all;
                try {
                    all = a.GetTypes();
                } catch (ReflectionTypeLoadException e) {
                    all = e.Types;
                }
                foreach (Type t in all) {
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) {
                        continue;
                    }
                    found[t.FullName] = t;
                    Type other;
                    if (!found.TryGetValue(t.Name, out other) || Rank(t) < Rank(other)) {
                        found[t.Name] = t;
                    }
                }
            }
            types = found;
        }

        static int Rank(Type t) {
            return string.IsNullOrEmpty(t.Namespace) ? 0 : t.Namespace.StartsWith("UnityEngine") ? 1 : 2;
        }
    }
}
