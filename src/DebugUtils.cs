/*
 * Shows a message in the scene's MsgText text for dt seconds and then clears it; a new call stops
 * the running message first, so one ActionRun drives the text at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugUtils
{
    private static ActionRun mShowingMsg = null;

    public static void ShowMsgForAWhile(string msg, float dt = 5f)
    {
        if (mShowingMsg != null)
        {
            mShowingMsg.Stop();
            mShowingMsg = null;
        }

        Text txt = GameObject.Find("MsgText").GetComponent<Text>();
        mShowingMsg = new ActionRunWait(txt, dt);
        mShowingMsg.startCallback = delegate(ActionRun action)
        {
            txt.text = msg;
        };
        mShowingMsg.doneCallback = delegate(ActionRun action)
        {
            txt.text = string.Empty;
        };
        mShowingMsg.Run();
    }
}
