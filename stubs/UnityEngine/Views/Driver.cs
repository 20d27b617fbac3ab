// Part of the engine stand-in: the person at the screen. There is no touch screen or window: the player
// presses, drags, types and looks through these calls, each running the frames it needs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
    /// <summary>
    /// Drives the game as a finger and eyes would. A PATH is "/"-separated object names from a root (or the
    /// trailing part of such a path); a TARGET is a PATH, a world point "x,y", or "sprite:NAME" (the topmost
    /// visible sprite of that name). Only active objects are found; a missing one throws ArgumentException.
    /// </summary>
    public static class Driver {
        /// <summary>Frames a drag takes to move from start to end.</summary>
        const int DragSteps = 10;

        /// <summary>Where a target is pressed, the point that stands for it, and the UI object a press goes to directly.</summary>
        struct Spot {
            public Vector3 press;
            public Vector3 anchor;
            public GameObject ui;
        }

        /// <summary>Clicks the UI object (pointer down, up, click); a Button that is not interactable ignores it.</summary>
        public static void Click(string path) {
            if (EnterGUI(path, "Button", "")) {
                return;
            }
            GameObject go = Find(path);
            if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) == null) {
                throw new ArgumentException("nothing to click on " + path);
            }
            PressAndRelease(go, go.transform.position);
        }

        /// <summary>Clicks the Toggle on the UI object, which flips it.</summary>
        public static void Toggle(string path) {
            GameObject go = Find(path);
            if (go.GetComponent<UnityEngine.UI.Toggle>() == null) {
                throw new ArgumentException("no toggle on " + path);
            }
            PressAndRelease(go, go.transform.position);
        }

        /// <summary>A tap: pointer down, up and click, without moving.</summary>
        public static void Tap(string target) {
            Spot spot = Resolve(target);
            PressAndRelease(spot.ui, spot.press);
        }

        /// <summary>
        /// A finger drag: press on <paramref name="from"/>, move over several frames so that the pressed
        /// object's centre (or the pressed point) ends on <paramref name="to"/>'s centre (or point), release.
        /// </summary>
        public static void Drag(string from, string to) {
            Spot a = Resolve(from);
            Spot b = Resolve(to);
            Vector3 end = a.press + (b.anchor - a.anchor);
            Pointer finger = new Pointer(a.ui);
            finger.Press(a.press);
            EngineLoop.Step();
            for (int i = 1; i <= DragSteps; i++) {
                finger.Move(Vector3.Lerp(a.press, end, i / (float)DragSteps));
                EngineLoop.Step();
            }
            finger.Release();
            EngineLoop.Step();
            EngineLoop.Step();
        }

        /// <summary>Types the text into the InputField (sets its text).</summary>
        public static void Type(string path, string text) {
            if (EnterGUI(path, "TextField", text)) {
                return;
            }
            InputField field = Find(path).GetComponent<InputField>();
            if (field == null) {
                throw new ArgumentException("no input field on " + path);
            }
            field.text = text;
            EngineLoop.Step();
        }

        /// <summary>Presses and releases a key: it reads as down and up during the next frame.</summary>
        public static void Key(KeyCode key) {
            Input.Press(key);
            EngineLoop.Step();
            EngineLoop.Step();
        }

        public static void Wait(float seconds) {
            EngineLoop.RunSeconds(seconds);
        }

        /// <summary>
        /// The active hierarchy (or the subtree at <paramref name="path"/>): one object a line, two spaces of
        /// indent a level, <c>Name (x, y)</c> in world space, then what a person would see.
        /// </summary>
        public static string Dump(string path = null) {
            StringBuilder sb = new StringBuilder();
            if (path != null) {
                DumpObject(Find(path).transform, 0, sb);
            } else {
                foreach (GameObject root in new List<GameObject>(EngineLoop.roots)) {
                    DumpObject(root.transform, 0, sb);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// "Owner/GUILayout.Button" or "Owner/GUILayout.TextField": hands the press or text to the first such
        /// control that the owner's OnGUI drew, and runs the frames of the typing or of a click.
        /// </summary>
        static bool EnterGUI(string path, string kind, string value) {
            string control = "/GUILayout." + kind;
            if (!path.EndsWith(control)) {
                return false;
            }
            if (!GUILayout.Enter(Find(path.Substring(0, path.Length - control.Length)), kind, value)) {
                throw new ArgumentException("no " + kind + " drawn on " + path);
            }
            EngineLoop.RunFrames(kind == "Button" ? 3 : 1);
            return true;
        }

        static void PressAndRelease(GameObject ui, Vector3 point) {
            Pointer finger = new Pointer(ui);
            finger.Press(point);
            EngineLoop.Step();
            finger.Release();
            EngineLoop.Step();
            EngineLoop.Step();
        }

        static Spot Resolve(string target) {
            Spot spot = new Spot();
            string[] xy = target.Split(',');
            float x, y;
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
                spot.press = spot.anchor = new Vector3(x, y, 0f);
                return spot;
            }
            GameObject go = target.StartsWith("sprite:") ? FindSprite(target.Substring(7)) : Find(target);
            Collider2D collider = ColliderOf(go);
            if (collider == null) {
                // No collider: a UI object, pressed directly.
                spot.ui = go;
                spot.press = spot.anchor = go.transform.position;
                return spot;
            }
            Bounds b = collider.bounds;
            spot.anchor = new Vector3(b.center.x, b.center.y, 0f);
            spot.press = VisiblePoint(collider.gameObject, b);
            return spot;
        }

        /// <summary>The enabled collider of the object, else of a child, else of a parent.</summary>
        static Collider2D ColliderOf(GameObject go) {
            Collider2D c = go.GetComponent<Collider2D>();
            if (c != null && c.enabled) {
                return c;
            }
            foreach (Collider2D child in go.GetComponentsInChildren<Collider2D>()) {
                if (child.enabled) {
                    return child;
                }
            }
            for (Transform t = go.transform.parent; t != null; t = t.parent) {
                c = t.GetComponent<Collider2D>();
                if (c != null && c.enabled) {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// A point of the bounds where <paramref name="owner"/> is the topmost hit, nearest the centre: a finger
        /// presses the visible part of a card that others overlap. The centre when nothing of it shows.
        /// </summary>
        static Vector3 VisiblePoint(GameObject owner, Bounds b) {
            Vector3 centre = new Vector3(b.center.x, b.center.y, 0f);
            if (EventSystem.HitTest(centre) == owner) {
                return centre;
            }
            const int n = 8;
            Vector3 best = centre;
            float bestDistance = float.MaxValue;
            for (int i = 0; i < n; i++) {
                for (int j = 0; j < n; j++) {
                    Vector3 p = new Vector3(b.min.x + (i + 0.5f) / n * b.size.x, b.min.y + (j + 0.5f) / n * b.size.y, 0f);
                    float d = (p - centre).sqrMagnitude;
                    if (d < bestDistance && EventSystem.HitTest(p) == owner) {
                        best = p;
                        bestDistance = d;
                    }
                }
            }
            return best;
        }

        /// <summary>The active object at the path from a root, else the first whose trailing names match it.</summary>
        static GameObject Find(string path) {
            string[] names = path.Split('/');
            GameObject partial = null;
            foreach (GameObject go in EventSystem.LiveObjects()) {
                Transform t = go.transform;
                int i = names.Length - 1;
                while (i >= 0 && t != null && t.name == names[i]) {
                    t = t.parent;
                    i--;
                }
                if (i < 0) {
                    if (t == null) {
                        return go;
                    }
                    if (partial == null) {
                        partial = go;
                    }
                }
            }
            if (partial == null) {
                throw new ArgumentException("no active object " + path);
            }
            return partial;
        }

        /// <summary>
        /// The topmost enabled SpriteRenderer on an active object showing a sprite of that name; one that takes
        /// presses (has a collider) wins over a passing copy without one, such as a hint's ghost card.
        /// </summary>
        static GameObject FindSprite(string name) {
            GameObject best = null;
            foreach (GameObject go in EventSystem.LiveObjects()) {
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                if (sr != null && sr.enabled && sr.sprite != null && sr.sprite.name == name && sr.color.a > 0f
                    && (best == null || Beats(go, best))) {
                    best = go;
                }
            }
            if (best == null) {
                throw new ArgumentException("no visible sprite " + name);
            }
            return best;
        }

        static bool Beats(GameObject go, GameObject best) {
            bool pressable = ColliderOf(go) != null;
            return pressable != (ColliderOf(best) != null) ? pressable : !EventSystem.IsAbove(best, go);
        }

        static void DumpObject(Transform t, int depth, StringBuilder sb) {
            if (!t.gameObject.activeSelf) {
                return;
            }
            Vector3 p = t.position;
            sb.Append(' ', depth * 2).Append(t.name).Append(" (").Append(Number(p.x)).Append(", ").Append(Number(p.y)).Append(')');
            Describe(t.gameObject, sb);
            sb.Append('\n');
            List<GUILayout.Control> controls;
            if (GUILayout.drawn.TryGetValue(t.gameObject, out controls)) {
                foreach (GUILayout.Control c in controls) {
                    sb.Append(' ', depth * 2 + 2).Append("GUILayout.").Append(c.kind).Append(" (").Append(Number(p.x)).Append(", ")
                        .Append(Number(p.y)).Append(") ").Append(c.kind == "TextField" ? "input=" : "").Append(Quote(c.text))
                        .Append(c.kind == "Button" ? " [button]\n" : "\n");
                }
            }
            for (int i = 0; i < t.childCount; i++) {
                DumpObject(t.GetChild(i), depth + 1, sb);
            }
        }

        /// <summary>What a person sees of the object: texts, sprites, textures, buttons, toggles, input.</summary>
        static void Describe(GameObject go, StringBuilder sb) {
            Text text = go.GetComponent<Text>();
            if (text != null) {
                sb.Append(text.enabled && text.color.a > 0f ? " " + Quote(text.text) : " hidden");
            }
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null) {
                sb.Append(' ').Append(Quote(mesh.text));
            }
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null) {
                sb.Append(sr.enabled && sr.color.a > 0f ? " sprite=" + sr.sprite.name : " hidden");
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.sprite != null) {
                sb.Append(image.enabled && image.color.a > 0f ? " sprite=" + image.sprite.name : " hidden");
            }
            RawImage raw = go.GetComponent<RawImage>();
            if (raw != null && raw.texture != null) {
                sb.Append(raw.enabled && raw.color.a > 0f ? " texture=" + raw.texture.name : " hidden");
            }
            Button button = go.GetComponent<Button>();
            if (button != null) {
                sb.Append(button.interactable ? " [button]" : " [button disabled]");
            }
            UnityEngine.UI.Toggle toggle = go.GetComponent<UnityEngine.UI.Toggle>();
            if (toggle != null) {
                sb.Append(toggle.isOn ? " [toggle on" : " [toggle off").Append(toggle.interactable ? "]" : " disabled]");
            }
            InputField input = go.GetComponent<InputField>();
            if (input != null) {
                sb.Append(" input=").Append(Quote(input.text));
            }
        }

        static string Quote(string s) {
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }

        static string Number(float v) {
            double r = Math.Round(v, 2);
            return (r == 0 ? 0 : r).ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
