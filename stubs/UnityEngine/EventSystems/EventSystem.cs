// Part of the engine stand-in: UnityEngine.EventSystems.EventSystem, and the hit test for pointers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
    /// <summary>
    /// The scene's event system. Pointers come from the Driver (there is no touch screen): a point in
    /// world space hits the topmost active object with an enabled Collider2D containing it.
    /// </summary>
    public class EventSystem : MonoBehaviour {
        [SerializeField] private int m_DragThreshold = 10;

        public static EventSystem current { get; set; }

        /// <summary>Screen pixels a pointer must move before a drag begins.</summary>
        public int pixelDragThreshold {
            get { return this.m_DragThreshold; }
            set { this.m_DragThreshold = value; }
        }

        void OnEnable() {
            if (current == null) {
                current = this;
            }
        }

        void OnDisable() {
            if (current == this) {
                current = null;
            }
        }

        /// <summary>Every active live object, depth first in hierarchy order.</summary>
        internal static List<GameObject> LiveObjects() {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject root in new List<GameObject>(EngineLoop.roots)) {
                Collect(root.transform, result);
            }
            return result;
        }

        static void Collect(Transform t, List<GameObject> result) {
            if (!t.gameObject.activeSelf) {
                return;
            }
            result.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) {
                Collect(t.GetChild(i), result);
            }
        }

        /// <summary>
        /// The topmost object whose enabled Collider2D contains the point: smallest world z, then the
        /// higher SpriteRenderer sortingOrder, then the later one in the hierarchy.
        /// </summary>
        internal static GameObject HitTest(Vector2 point) {
            GameObject best = null;
            foreach (GameObject go in LiveObjects()) {
                foreach (Collider2D c in go.GetComponents<Collider2D>()) {
                    if (c.enabled && Contains(c.bounds, point)) {
                        if (best == null || !IsAbove(best, go)) {
                            best = go;
                        }
                        break;
                    }
                }
            }
            return best;
        }

        /// <summary>Whether <paramref name="a"/> is drawn strictly above <paramref name="b"/>, which comes later in the hierarchy.</summary>
        internal static bool IsAbove(GameObject a, GameObject b) {
            float za = a.transform.position.z, zb = b.transform.position.z;
            if (za != zb) {
                return za < zb;
            }
            return SortingOrder(a) > SortingOrder(b);
        }

        static int SortingOrder(GameObject go) {
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            return sr == null ? 0 : sr.sortingOrder;
        }

        static bool Contains(Bounds b, Vector2 p) {
            return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }

        /// <summary>Screen pixels of a world point, through Camera.main (or a 100 pixels-a-unit view centred on the origin).</summary>
        internal static Vector2 WorldToScreen(Vector3 world) {
            Camera cam = Camera.main;
            if (cam != null) {
                Vector3 s = cam.WorldToScreenPoint(world);
                return new Vector2(s.x, s.y);
            }
            return new Vector2(Screen.width / 2f + world.x * 100f, Screen.height / 2f + world.y * 100f);
        }
    }
}
