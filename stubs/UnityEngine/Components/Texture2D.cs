// Part of the engine stand-in: stands in for UnityEngine.Texture2D. Only the size is kept: the stand-in
// draws nothing.
namespace UnityEngine {
    public sealed class Texture2D : Texture {
        [SerializeField] private TextureFormat m_Format = TextureFormat.RGBA32;

        public Texture2D(int width, int height) {
            this.m_Width = width;
            this.m_Height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) {
            this.m_Format = textureFormat;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain) {
        }

        public TextureFormat format {
            get { return this.m_Format; }
        }

        /// <summary>Uploads the pixels to the GPU; the stand-in has no GPU, so there is nothing to do.</summary>
        public void Apply() {
        }
    }
}
