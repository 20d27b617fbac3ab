// Engine stand-in: UnityEngine.LayerMask and SortingLayer, with this project's layer settings.
namespace UnityEngine {
    public struct LayerMask {
        /// <summary>The project's layers (index = layer number): Unity's built-ins and "Invisible" (8).</summary>
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Invisible" };

        /// <summary>-1 for a name the project does not have.</summary>
        public static int NameToLayer(string layerName) {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Names, layerName);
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
    }
}
