// Engine stand-in: UnityEngine.Transform (hierarchy and full TRS positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public bool hasChanged { get; set; } = true;

        public Transform parent {
            get { return this.m_Parent; }
            set { this.SetParent(value, true); }
        }

        public Transform root {
            get {
                Transform t = this;
                while (t.m_Parent is not null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount {
            get { return this.m_Children.Count; }
        }

        public void SetParent(Transform parent) {
            this.SetParent(parent, true);
        }

        /// <summary>Moves under the new parent (last sibling); with worldPositionStays the world pose is kept.</summary>
        public void SetParent(Transform parent, bool worldPositionStays) {
            if (!Alive(parent)) parent = null;
            if (ReferenceEquals(parent, this.m_Parent)) return;
            Vector3 position = this.position, scale = this.lossyScale;
            Quaternion rotation = this.rotation;
            if (this.m_Parent is not null) this.m_Parent.m_Children.Remove(this);
            this.m_Parent = parent;
            if (parent is not null) parent.m_Children.Add(this);
            if (worldPositionStays) {
                this.position = position;
                this.rotation = rotation;
                this.m_LocalScale = parent is null ? scale : Divide(scale, parent.lossyScale);
            }
            this.hasChanged = true;
            EngineLoop.SyncTree(this.m_GameObject);
        }

        public Vector3 localPosition {
            get { return this.m_LocalPosition; }
            set { this.m_LocalPosition = value; this.hasChanged = true; }
        }

        public Quaternion localRotation {
            get { return this.m_LocalRotation; }
            set { this.m_LocalRotation = value.Sane; this.hasChanged = true; }
        }

        public Vector3 localScale {
            get { return this.m_LocalScale; }
            set { this.m_LocalScale = value; this.hasChanged = true; }
        }

        public Vector3 position {
            get { return this.m_Parent is null ? this.m_LocalPosition : this.m_Parent.TransformPoint(this.m_LocalPosition); }
            set { this.localPosition = this.m_Parent is null ? value : this.m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return this.m_Parent is null ? this.m_LocalRotation : this.m_Parent.rotation * this.m_LocalRotation; }
            set { this.localRotation = this.m_Parent is null ? value : Quaternion.Inverse(this.m_Parent.rotation) * value; }
        }

        public Vector3 localEulerAngles {
            get { return this.m_LocalRotation.eulerAngles; }
            set { this.localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale {
            get { return this.m_Parent is null ? this.m_LocalScale : Vector3.Scale(this.m_Parent.lossyScale, this.m_LocalScale); }
        }

        /// <summary>A point in this transform's space to world space (scale, rotation, position, then the parents').</summary>
        public Vector3 TransformPoint(Vector3 point) {
            Vector3 p = this.m_LocalPosition + this.m_LocalRotation * Vector3.Scale(this.m_LocalScale, point);
            return this.m_Parent is null ? p : this.m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point) {
            if (this.m_Parent is not null) point = this.m_Parent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(this.m_LocalRotation) * (point - this.m_LocalPosition), this.m_LocalScale);
        }

        /// <summary>A child by name, or by a "a/b" path; inactive children are found too.</summary>
        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in t.m_Children) {
                    if (child.m_GameObject.m_Name == part) { next = child; break; }
                }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// An index outside the range throws the list's ArgumentOutOfRangeException here, where
        /// Unity throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) {
            return this.m_Children[index];
        }

        /// <summary>The children at the time of the call, so a loop may move or destroy them.</summary>
        public IEnumerator GetEnumerator() {
            // Unity's enumerator reads the live child list by index instead, so moving or
            // destroying children inside such a loop skips some there but not here.
            return this.m_Children.ToArray().GetEnumerator();
        }

        /// <summary>Component-wise division; a zero scale gives 0 (a collapsed axis has no inverse).</summary>
        static Vector3 Divide(Vector3 v, Vector3 s) {
            return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
        }
    }
}
