// Stand-in for the DragonBones runtime: an animation's data.
namespace DragonBones {
    public class AnimationData {
        public string name;
        /// <summary>Length in seconds.</summary>
        public float duration;
    }
}
