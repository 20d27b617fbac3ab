// Part of the engine stand-in: stands in for UnityEngine.Texture2D. Only the size is kept: the stand-in
// draws nothing.
namespace UnityEngine {
    public sealed class Texture2D : Texture {
        public Texture2D(int width, int height) {
            this.m_Width = width;
            this.m_Height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) {
        }

        /// <summary>Uploads the pixels to the GPU; the stand-in has no GPU, so there is nothing to do.</summary>
        public void Apply() {
        }
    }
}
