/*
 * Keeps the head graphic at the fill edge of a filled image, recomputed every frame, in edit mode
 * too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour {

    public Graphic head {
        get{ return _head; }
    }

    [SerializeField]
    private Graphic _head;

    [SerializeField]
    private Image progressBar;

    [SerializeField]
    private Vector2 offset;

    private void Update() {
        UpdateHeadPosition();
    }

    private void UpdateHeadPosition() {
        if (_head != null && progressBar != null) {
            var fillOffset = GetFillOffset();
            _head.transform.localPosition = new Vector3(fillOffset.x + offset.x, fillOffset.y + offset.y, 0f);
        }
    }

    /// <summary>
    /// Only x is set and y stays 0. Width 200 and fill 0.25 give 50 - 100 = -50, so before offset a
    /// fill of 0 puts the head at -100, 0.5 at the centre and 1 at +100.
    /// </summary>
    private Vector2 GetFillOffset() {
        return new Vector2 {
            x = progressBar.rectTransform.rect.width * progressBar.fillAmount - progressBar.rectTransform.rect.width * 0.5f,
        };
    }

    /// <summary>
    /// Lets callers place the head right after changing fillAmount instead of waiting for Update.
    /// </summary>
    public void ForceUpdateHeadPosition() {
        this.UpdateHeadPosition();
    }
}
