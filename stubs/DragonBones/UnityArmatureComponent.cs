// Stand-in for the DragonBones runtime: the armature component, with the members the result dialog uses.
// A view lists the armature's animations with their durations, e.g. animations=["noc:1.5"], and points
// slotsRoot at the object holding the slot objects.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DragonBones {
    public class UnityArmatureComponent : MonoBehaviour {
        public List<string> animations = new List<string>();
        public GameObject slotsRoot;
        public SortingMode sortingMode;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        /// <summary>Built from the animation list on first use (not serialized, so each copy builds its own).</summary>
        private Armature m_Armature;

        public Armature armature {
            get {
                if (this.m_Armature == null) {
                    var anim = new Animation();
                    foreach (string s in this.animations) {
                        string[] parts = s.Split(':');
                        var data = new AnimationData();
                        data.name = parts[0].Trim();
                        data.duration = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 0f;
                        anim.animations[data.name] = data;
                    }
                    this.m_Armature = new Armature(anim);
                }
                return this.m_Armature;
            }
        }
    }
}
