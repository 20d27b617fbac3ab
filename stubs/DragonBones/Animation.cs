// Stand-in for the DragonBones runtime: an armature's animation player (nothing is drawn).
using System.Collections.Generic;

namespace DragonBones {
    public class Animation {
        /// <summary>The armature's animations by name.</summary>
        public readonly Dictionary<string, AnimationData> animations = new Dictionary<string, AnimationData>();

        /// <summary>Stops every animation and returns to the setup pose; nothing is drawn, so nothing changes.</summary>
        public void Reset() {
        }

        /// <summary>Starts the named animation; an unknown name plays nothing and is reported.</summary>
        public void FadeIn(string animationName) {
            if (!this.animations.ContainsKey(animationName)) {
                UnityEngine.Debug.LogWarning("DragonBones: no animation " + animationName);
            }
        }
    }
}
