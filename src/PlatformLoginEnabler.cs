/*
 * Shows or hides its target objects according to the platform-login flag: with val true they
 * appear while the flag is enabled, with val false while it is disabled.
 */
using UnityEngine;
using System.Linq;

public class PlatformLoginEnabler : MonoBehaviour {
	public GameObject[] GOTargets;
	public bool val;

	void OnEnable()
	{
		SetVisual();
	}

	void SetVisual()
	{
		foreach (var go in GOTargets) {
			if(val)
			{
				go.SetActive(UserData.IsEnablePlatformLogin());
			}
			else {
				go.SetActive(!UserData.IsEnablePlatformLogin());
			}
		}
	}

	public static void SetVisualAll()
	{
		// FindObjectsOfTypeAll also returns inactive enablers, so hidden ones are refreshed too.
		Resources.FindObjectsOfTypeAll<PlatformLoginEnabler>().ToList().ForEach(pl => {
			pl.SetVisual();
		});
	}
}
