// Engine stand-in: Unity's player loop, run a frame at a time by the player and the driver.
// Also the lifecycle bookkeeping (Awake/OnEnable/OnDisable/Start, end-of-frame Destroy).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public static class EngineLoop {
        /// <summary>Every GameObject (live, asset, or destroyed until the end of the frame), in creation order.</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool inFrame;
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static List<Action> s_Posted = new List<Action>();
        static int s_DeferDepth;
        static List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();

        /// <summary>Live scene roots (not assets) in creation order.</summary>
        internal static IEnumerable<GameObject> roots {
            get {
                foreach (GameObject go in objects.ToArray()) {
                    if (!go.m_Destroyed && go.m_Transform.m_Parent is null && !go.isAsset) yield return go;
                }
            }
        }

        /// <summary>Runs at the start of the next frame, in posting order.</summary>
        public static void Post(Action action) {
            s_Posted.Add(action);
        }

        public static void RunFrames(int n) {
            for (int i = 0; i < n; i++) Step();
        }

        public static void RunSeconds(float seconds) {
            RunFrames((int)Math.Ceiling(seconds / Time.kStep - 1e-6));
        }

        /// <summary>One frame: posted actions, Start, Update, coroutines, LateUpdate, OnGUI, frame hooks,
        /// destroys, then time moves on by 1/60 s.</summary>
        public static void Step() {
            inFrame = true;
            Input.BeginFrame();
            List<Action> posted = s_Posted;
            s_Posted = new List<Action>();
            foreach (Action a in posted) {
                try {
                    a();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
            RunStarts();
            // Components get Update in the order they were created, and no FixedUpdate is sent
            // before it. In Unity, FixedUpdate runs on its own fixed timestep, and the order
            // across scripts follows the Script Execution Order settings.
            foreach (Component c in components.ToArray()) {
                if (c.m_Msg.update != null && c is MonoBehaviour mb && mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Messages.Call(mb, c.m_Msg.update);
            }
            Coroutine.ResumeAll();
            foreach (Component c in components.ToArray()) {
                if (c.m_Msg.lateUpdate != null && c is MonoBehaviour mb && mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Messages.Call(mb, c.m_Msg.lateUpdate);
            }
            GUILayout.drawn.Clear();
            foreach (Component c in components.ToArray()) {
                if (c.m_Msg.onGUI != null && c is MonoBehaviour mb && mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) GUILayout.Draw(mb, c.m_Msg.onGUI);
            }
            foreach (Component c in components.ToArray()) {
                if (!c.m_Msg.hook || c.m_Destroyed || !c.m_GameObject.activeInHierarchy || (c is Behaviour b && !b.m_Enabled)) continue;
                try {
                    c.OnEngineFrame();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
            ProcessDestroys();
            Input.EndFrame();
            inFrame = false;
            Time.Advance();
        }

        static void RunStarts() {
            while (s_StartQueue.Count > 0) {
                MonoBehaviour[] queue = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in queue) {
                    if (mb.m_Destroyed || !mb.m_EnabledState || mb.m_Started) continue;
                    mb.m_Started = true;
                    if (Messages.Call(mb, mb.m_Msg.start) is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
        }

        /// <summary>
        /// While open, Awake/OnEnable are held back; on the outermost Dispose they run, in creation
        /// order, for the held components whose object is active in hierarchy (as after deserializing).
        /// </summary>
        public static IDisposable DeferAwake() {
            s_DeferDepth++;
            return new DeferScope();
        }

        sealed class DeferScope : IDisposable {
            bool m_Closed;

            public void Dispose() {
                if (this.m_Closed) return;
                this.m_Closed = true;
                if (s_DeferDepth == 0 || --s_DeferDepth > 0) return;
                List<MonoBehaviour> held = s_Deferred;
                s_Deferred = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in held) Sync(mb);
            }
        }

        internal static void Register(GameObject go) {
            objects.Add(go);
        }

        internal static void Register(Component c) {
            c.m_Msg = Messages.Of(c.GetType());
            components.Add(c);
        }

        /// <summary>Brings a MonoBehaviour's messages in line with its state: Awake when its object is
        /// first active in hierarchy, then OnEnable / OnDisable as it becomes active-and-enabled or not.</summary>
        internal static void Sync(Component c) {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb is null || mb.m_Destroyed) return;
            bool active = mb.m_GameObject.activeInHierarchy;
            if (mb.m_EnabledState && !(active && mb.m_Enabled)) {
                mb.m_EnabledState = false;
                Messages.Call(mb, mb.m_Msg.onDisable);
            }
            if (!active) {
                foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Stop();
                return;
            }
            if (mb.m_Awoken && (mb.m_EnabledState || !mb.m_Enabled)) return;
            if (s_DeferDepth > 0) {
                s_Deferred.Add(mb);
                return;
            }
            if (!mb.m_Awoken) {
                mb.m_Awoken = true;
                Messages.Call(mb, mb.m_Msg.awake);
            }
            if (!mb.m_Destroyed && !mb.m_EnabledState && mb.m_Enabled && mb.m_GameObject.activeInHierarchy) {
                mb.m_EnabledState = true;
                if (!mb.m_Started) s_StartQueue.Add(mb);
                Messages.Call(mb, mb.m_Msg.onEnable);
            }
        }

        /// <summary>Sync for the object and everything below it, parents first.</summary>
        internal static void SyncTree(GameObject go) {
            foreach (Component c in go.m_Components.ToArray()) Sync(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) SyncTree(child.m_GameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t) {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(t, 0f)));
        }

        static void ProcessDestroys() {
            for (bool any = true; any; ) {
                any = false;
                for (int i = 0; i < s_Destroys.Count; i++) {
                    if (s_Destroys[i].Value > Time.s_Time + 1e-6) continue;
                    Object o = s_Destroys[i].Key;
                    s_Destroys.RemoveAt(i--);
                    DestroyNow(o);
                    any = true;
                }
            }
            objects.RemoveAll(g => g.m_Destroyed);
            components.RemoveAll(c => c.m_Destroyed);
            coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>Destroys at once: OnDisable then OnDestroy (for what was awake), the object and its
        /// children leave the hierarchy and compare equal to null from then on.</summary>
        internal static void DestroyNow(Object o) {
            if (o is null || o.m_Destroyed) return;
            if (o is Transform) {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            List<Component> comps = new List<Component>();
            List<GameObject> gos = new List<GameObject>();
            if (o is GameObject go) {
                Collect(go, gos);
                foreach (GameObject g in gos) comps.AddRange(g.m_Components);
            } else if (o is Component c) {
                comps.Add(c);
            } else {
                o.m_Destroyed = true;
                return;
            }
            foreach (Component c in comps) {
                if (c is MonoBehaviour mb && mb.m_EnabledState) {
                    mb.m_EnabledState = false;
                    Messages.Call(mb, mb.m_Msg.onDisable);
                }
            }
            foreach (Component c in comps) {
                if (c is MonoBehaviour mb && mb.m_Awoken) Messages.Call(mb, mb.m_Msg.onDestroy);
            }
            if (gos.Count > 0) {
                Transform parent = gos[0].m_Transform.m_Parent;
                if (parent is not null) parent.m_Children.Remove(gos[0].m_Transform);
            } else {
                comps[0].m_GameObject.m_Components.Remove(comps[0]);
            }
            foreach (GameObject g in gos) g.m_Destroyed = true;
            foreach (Component c in comps) {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) {
                    foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Stop();
                }
            }
        }

        static void Collect(GameObject go, List<GameObject> into) {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, into);
        }
    }
}
