/*
 * Message dialog with one button; setting content replaces its shown text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogOneButtonController : DialogController
{
  [SerializeField]
  private Text textContent;

  [SerializeField]
  private Button button;

  public string content
  {
    set
    {
      textContent.text = value;
    }
  }
}
