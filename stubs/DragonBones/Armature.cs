// Stand-in for the DragonBones runtime: an armature, here only its animation player.
namespace DragonBones {
    public class Armature {
        private Animation m_Animation;

        internal Armature(Animation animation) {
            this.m_Animation = animation;
        }

        public Animation animation {
            get { return this.m_Animation; }
        }
    }
}
