// Part of the engine stand-in: stands in for UnityEngine.GUILayout, the immediate-mode GUI. The loop calls
// each OnGUI once a frame; the controls it draws are kept by object for the screen (dump), and what the
// person at it types or presses (Driver) is handed to that control's next call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class GUILayout {
        /// <summary>One control drawn: "Label", "TextField" or "Button", and its text.</summary>
        internal sealed class Control {
            internal string kind;
            internal string text;
        }

        /// <summary>The controls each object drew this frame, in order.</summary>
        internal static readonly Dictionary<GameObject, List<Control>> drawn = new Dictionary<GameObject, List<Control>>();

        /// <summary>Typed text (or "" for a press) waiting for the control at that place of the object's OnGUI.</summary>
        static readonly Dictionary<(GameObject, int), string> s_Input = new Dictionary<(GameObject, int), string>();
        static GameObject s_Owner;

        internal static void Draw(MonoBehaviour mb, MethodInfo onGUI) {
            s_Owner = mb.gameObject;
            drawn[s_Owner] = new List<Control>();
            Messages.Call(mb, onGUI);
            // Input lasts one frame: what no control took is dropped.
            foreach ((GameObject, int) key in new List<(GameObject, int)>(s_Input.Keys)) {
                if (key.Item1 == s_Owner) {
                    s_Input.Remove(key);
                }
            }
            s_Owner = null;
        }

        /// <summary>Hands text or a press to the object's first control of that kind; false when none was drawn.</summary>
        internal static bool Enter(GameObject owner, string kind, string value) {
            List<Control> controls;
            int index = drawn.TryGetValue(owner, out controls) ? controls.FindIndex(c => c.kind == kind) : -1;
            if (index >= 0) {
                s_Input[(owner, index)] = value;
            }
            return index >= 0;
        }

        public static void Label(string text, GUIStyle style) {
            Add("Label", text);
        }

        /// <summary>The text typed into the field since the last frame, else the text as it stands.</summary>
        public static string TextField(string text, GUIStyle style) {
            Control c = Add("TextField", text);
            string typed;
            if (s_Input.Remove((s_Owner, drawn[s_Owner].Count - 1), out typed)) {
                c.text = typed;
            }
            return c.text;
        }

        /// <summary>True on the frame after the button was pressed.</summary>
        public static bool Button(string text, GUIStyle style) {
            Add("Button", text);
            return s_Input.Remove((s_Owner, drawn[s_Owner].Count - 1));
        }

        static Control Add(string kind, string text) {
            if (s_Owner == null) {
                throw new ArgumentException("You can only call GUI functions from inside OnGUI.");
            }
            Control c = new Control { kind = kind, text = text };
            drawn[s_Owner].Add(c);
            return c;
        }
    }
}
