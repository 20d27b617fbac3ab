// Stand-in for the DragonBones runtime: an armature's animation player (which animation runs; nothing is drawn).
using System.Collections.Generic;

namespace DragonBones {
    public class Animation {
        /// <summary>The armature's animations by name.</summary>
        public readonly Dictionary<string, AnimationData> animations = new Dictionary<string, AnimationData>();
        private string m_LastAnimationName;

        public string lastAnimationName {
            get { return this.m_LastAnimationName; }
        }

        public bool isPlaying {
            get { return this.m_LastAnimationName != null; }
        }

        /// <summary>Stops every animation and returns to the setup pose.</summary>
        public void Reset() {
            this.m_LastAnimationName = null;
        }

        /// <summary>Starts the named animation; an unknown name plays nothing.</summary>
        public void FadeIn(string animationName) {
            if (!this.animations.ContainsKey(animationName)) {
                UnityEngine.Debug.LogWarning("DragonBones: no animation " + animationName);
                return;
            }
            this.m_LastAnimationName = animationName;
        }
    }
}
