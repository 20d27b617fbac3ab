// Part of the engine stand-in: stands in for UnityEngine.Canvas (the root of a UI tree; data only).
namespace UnityEngine {
    public sealed class Canvas : Behaviour {
        public RenderMode renderMode;
        public Camera worldCamera;
        public bool overrideSorting;
        public int sortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";

        public string sortingLayerName {
            get { return this.m_SortingLayerName; }
            set { this.m_SortingLayerName = value; }
        }

        public int sortingLayerID {
            get { return SortingLayer.NameToID(this.m_SortingLayerName); }
            set { this.m_SortingLayerName = SortingLayer.IDToName(value); }
        }
    }
}
