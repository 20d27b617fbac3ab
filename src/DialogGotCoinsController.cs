/*
 * Shows a coin message; setting coinsCount fills the text's placeholder with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogGotCoinsController : DialogController
{

  [SerializeField]
  private Text textContent;

  public int coinsCount
  {
    set
    {
      textContent.text = string.Format(textContent.text, value);
    }
  }
}
