using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Mobile pc screen shot and save to device.
/// </summary>
public class CaptureScreenShot : MonoBehaviour {

	private const int FONT_SIZE = 40;
	private const string FOLDER = "ScreenShots";
	 
	/// <summary>
	/// Styles are built at the first OnGUI because GUIStyle("button") and GUIStyle("textField") copy
	/// from the active GUI skin, which exists only inside OnGUI.
	/// </summary>
	private GUIStyle buttonStyle;
	private GUIStyle labelStyle;
	private GUIStyle textStyle;
	private string filename = string.Empty;
	private bool takingShot;

	private void InitStyles(){
		buttonStyle = new GUIStyle("button")
		                           {fontSize = FONT_SIZE, padding = new RectOffset(20,20,20,20)};
		labelStyle = new GUIStyle() {fontSize = FONT_SIZE};
		textStyle = new GUIStyle("textField"){ fontSize = FONT_SIZE };
	}

	private void OnGUI(){
		if (buttonStyle == null) {
			InitStyles();
		}
		// The controls are not drawn while a shot is pending, which keeps them out of the captured
		// frame.
		if (!takingShot) {
			GUILayout.Label ("Filename", labelStyle);
			filename = GUILayout.TextField (filename, textStyle);
			// The button is drawn only when a filename is entered. The filename is used as typed,
			// with no extension added.
			if (!string.IsNullOrEmpty(filename) && GUILayout.Button ("Take A Shot", buttonStyle)) {
				StartCoroutine (TakeShotNextFrame ());
			}
		}
	}

	private IEnumerator TakeShotNextFrame(){
		takingShot = true;
		
		// Wait till the last possible moment before screen rendering to hide the UI
		yield return null;
		
		// The capture resolves FOLDER under the persistent data path, so the folder is made there.
		string folder = Path.Combine(Application.persistentDataPath, FOLDER);
		if(!Directory.Exists(folder)){
			Directory.CreateDirectory(folder);
		}
		Application.CaptureScreenshot(Path.Combine(FOLDER, filename));
		
		// Wait for screen rendering to complete
		yield return new WaitForSeconds (1.0f);
		// Clearing the flag only after the delay blocks a second shot and brings the controls back
		// once the capture is done.
		takingShot = false;
	}
	
}
