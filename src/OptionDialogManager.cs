/*
 * Singleton that shows and hides its dialog object; the static OpenDialog reaches it through the
 * shared instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionDialogManager : Singleton<OptionDialogManager> {
	public GameObject GODialog;
	public UserOptionManager Manager;

	public static void OpenDialog()
	{
		Instance.GODialog.SetActive(true);
	}

	public void CloseDialog()
	{
		GODialog.SetActive(false);
	}
}
