using UnityEngine;

/// <summary>
/// Opens pages in the browser.
/// </summary>
public static class WebHelper
{
	public static void OpenURL(string url) {
		Application.OpenURL(url);
	}

	public static void ShareIntentCommon(string text) {
		throw new System.NotImplementedException("Town entry: news headlines, season news, gifts and mission rewards, the news list and the season panel");
	}

	public static void ShareIntentScreenshot(string text) {
		throw new System.NotImplementedException("Ranking lists and the versus screens");
	}
}
