using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu bar at the bottom of the screen. Game shows and hides its daily-challenge bubble.
/// </summary>
public class BottomMenuBarController : MonoBehaviour {
    public Image imgDailyChallengePrompt;
}
