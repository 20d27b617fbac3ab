using UnityEngine;
using UnityEngine.UI;
using System;

public class DialogGoldFingerController : DialogController
{
  private const int MSG_CODE = 15;

  private static bool hasGetAllowGoldFingerValue = false;

  private static bool _allowGoldFinger;

  /// <summary>
  /// Read once from the Android BuildConfig and then cached. Any exception, such as the class being
  /// absent outside Android, gives false.
  /// </summary>
  public static bool allowGoldFinger
  {
    get
    {
      if (!hasGetAllowGoldFingerValue)
      {
        try
        {
          AndroidJavaClass buildConfig = new AndroidJavaClass("com.jalmedex.card.solitairefree.BuildConfig");
          _allowGoldFinger = buildConfig.GetStatic<bool>("FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION");
          print("FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION = " + buildConfig.GetStatic<bool>("FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION"));
        }
        catch (Exception e)
        {
          _allowGoldFinger = false;
          print(e.Message);
        }
        hasGetAllowGoldFingerValue = true;
      }
      return _allowGoldFinger;
    }
  }

  public Game game { get; set; }

  [SerializeField]
  private InputField inputField;

  public void OnClickOk()
  {
    Handle(inputField.text);
    Dismiss();
  }

  /// <summary>
  /// Splits on single spaces. An unknown first word is passed to the host with its full text. The
  /// "clear" command deletes every PlayerPrefs key.
  /// </summary>
  private void Handle(string cmd)
  {
    String[] parts = cmd.Split(' ');
    switch (parts[0])
    {
      case "win":
        game.OneKeyWin();
        break;
      case "addcoin":
        int coins;
        // A value that is not a number adds nothing.
        if (parts.Length > 1 && int.TryParse(parts[1], out coins))
        {
          ResourceController.GetInstance().GainCoins(coins, 1);
        }
        break;
      case "deadend":
        game.OneKeyDeadend();
        break;
      case "clear":
        PlayerPrefs.DeleteAll();
        break;
      default:
        // pass the string back to activity
        AppUtils.SendHostMessage(MSG_CODE, 0, 0, cmd);
        break;
    }
  }
}
