// Part of the engine stand-in: stands in for UnityEngine.Texture (an image asset; no pixels are kept).
namespace UnityEngine {
    public class Texture : Object {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        public int width {
            get { return this.m_Width; }
        }

        public int height {
            get { return this.m_Height; }
        }
    }
}
