/*
 * Drives a day cell's look from a three-value state. The state setter makes the button clickable
 * unless UNAVAILABLE, and shows the day number or the token image but never both. selected plays a
 * wave animation, shows the highlight only for an AVAILABLE day and locks the button while
 * selected. day reads and writes the number through the label text, so a non-numeric label makes
 * the getter throw. Awake must run first, because it fetches the Animator that selected and
 * TurnToAchieved use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DayItem : MonoBehaviour
{
    [SerializeField]
    Button button;
    [SerializeField]
    Text text;
    [SerializeField]
    Image token;
    [SerializeField]
    Graphic selectedImg;
    Animator animator;
    public System.Action<DayItem> onLastFrameOfTurnToAchievedAnim { get; set; }
    public enum State
    {
        UNAVAILABLE,
        AVAILABLE,
        ACHIEVED
    }
    State mState;
    public State state
    {
        get { return mState; }
        set
        {
            mState = value;
            button.interactable = (State.UNAVAILABLE != state);
            text.gameObject.SetActive(State.ACHIEVED != value);
            token.gameObject.SetActive(State.ACHIEVED == value);
        }
    }
    public int day
    {
        get { return int.Parse(text.text); }
        set { text.text = value.ToString(); }
    }

    public bool selected
    {
        set
        {
            animator.Play(value ? "WaveOut" : "NoWave", 0, 0.0f);
            selectedImg.gameObject.SetActive(value && State.AVAILABLE == state);
            if (value)
            {
                button.interactable = false;
            }
            else
            {
                button.interactable = (State.UNAVAILABLE != state);
            }
        }
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        selectedImg.gameObject.SetActive(false);
    }

    public void TurnToAchieved()
    {
        animator.Play("TurnToAchieved", 0, 0.0f);
    }

    /// <summary>
    /// Hands this item to onLastFrameOfTurnToAchievedAnim if one is set, and otherwise does
    /// nothing.
    /// </summary>
    public void OnLastFrameOfAnim()
    {
        if (null != onLastFrameOfTurnToAchievedAnim)
        {
            onLastFrameOfTurnToAchievedAnim(this);
        }
    }
}
