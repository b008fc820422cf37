using UnityEngine;

/// <summary>
/// Opens pages in the browser; shares text.
/// </summary>
public static class WebHelper
{
	public static void OpenURL(string url) {
		Application.OpenURL(url);
	}

	// No device share sheet here: what would be shared is logged (the host prints it).
	public static void ShareIntentCommon(string text) {
		Debug.Log("Share: " + text);
	}

	public static void ShareIntentScreenshot(string text) {
		Debug.Log("Share with screenshot: " + text);
	}
}
