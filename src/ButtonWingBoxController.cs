/*
 * Deactivates its own GameObject, then uploads the fly-box show event, when OnMoveAcrossScreenEnd
 * is called.
 */
using UnityEngine;

public class ButtonWingBoxController : MonoBehaviour
{
    public void OnMoveAcrossScreenEnd()
    {
        gameObject.SetActive(false);
        AppUtils.Upload101WithEntrance("solitaire_flybox_show", string.Empty, string.Empty);
    }
}
