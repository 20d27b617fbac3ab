// Engine stand-in: UnityEngine.LayerMask and SortingLayer, with this project's layer settings.
namespace UnityEngine {
    public struct LayerMask {
        /// <summary>The project's layers (index = layer number): Unity's built-ins and "Invisible" (8).</summary>
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Invisible" };

        public int value;

        public static implicit operator int(LayerMask mask) {
            return mask.value;
        }

        public static implicit operator LayerMask(int value) {
            return new LayerMask { value = value };
        }

        /// <summary>-1 for a name the project does not have.</summary>
        public static int NameToLayer(string layerName) {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Names, layerName);
        }

        public static string LayerToName(int layer) {
            return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        }
    }

    public struct SortingLayer {
        /// <summary>The project's sorting layers, back to front; a layer's id is its index here.</summary>
        static readonly string[] s_Names = { "Default", "Hint", "Dialogs" };

        /// <summary>The id of the named layer; 0 (Default) for a name the project does not have.</summary>
        public static int NameToID(string name) {
            return System.Math.Max(0, System.Array.IndexOf(s_Names, name));
        }

        public static string IDToName(int id) {
            return id >= 0 && id < s_Names.Length ? s_Names[id] : "";
        }

        /// <summary>Drawing order of the layer (higher is drawn later, on top).</summary>
        public static int GetLayerValueFromID(int id) {
            return id;
        }

        public static int GetLayerValueFromName(string name) {
            return NameToID(name);
        }
    }
}
