// Part of the engine stand-in: stands in for UnityEngine.UI.GraphicRaycaster. It marks a canvas that takes
// pointer input; the driver presses UI objects directly (see EventSystems/Pointer).
namespace UnityEngine.UI {
    public class GraphicRaycaster : MonoBehaviour {
    }
}
