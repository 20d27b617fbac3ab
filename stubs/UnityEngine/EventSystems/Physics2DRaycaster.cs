// Part of the engine stand-in: UnityEngine.EventSystems.Physics2DRaycaster.
namespace UnityEngine.EventSystems {
    /// <summary>
    /// Marks the camera whose view reaches 2D colliders. The stand-in's hit test (EventSystem.HitTest)
    /// covers every enabled Collider2D; views list this component where the game's scene has it.
    /// </summary>
    public class Physics2DRaycaster : MonoBehaviour {
    }
}
