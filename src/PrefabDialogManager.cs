using UnityEngine;
using UnityEngine.UI;

public class PrefabDialogManager : Singleton<PrefabDialogManager> {
 	public GameObject GOPanel;
	public Transform TFGrid;

	/// <summary>
	/// Static, and replaced by each OpenDialog, so only the latest caller's callback runs; it is
	/// not cleared after running.
	/// </summary>
	static System.Action OnEndDialog;
	
	/// <summary>
	/// Opens the dialog.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	/// <param name="OnEnd">On end.</param>
	public static void OpenDialog(string prefab, System.Action OnEnd = null) {

		Instance.GOPanel.SetActive(true);
		// Cleared before the asynchronous load, so an earlier dialog's content never shows under
		// the new one.
		GOHelper.RemoveAllChildren(Instance.TFGrid.gameObject);

		// close dialog action
		OnEndDialog = OnEnd;

		// open dialog process
		System.Action<bool, GameObject> acs = (bool t, GameObject pf) => {
			// A missing asset closes the panel, which also runs OnEnd.
			if(pf == null) {
				Instance.CloseDialog();
				return;
			}
			pf.AddUnpooledUI(Instance.TFGrid);
		};
		AssetBundleManager.GetAsset<GameObject>("prefab", prefab, acs);
	}

	/// <summary>
	/// Closes the dialog.
	/// </summary>
	public void CloseDialog() {
		CloseDialog(true);
	}
	
	/// <summary>
	/// Closes the dialog.
	/// </summary>
	/// <param name="DoOnEnd">If set to <c>true</c> do on end.</param>
	public void CloseDialog(bool DoOnEnd) {
		// CloseDialog(false) hides the panel without the callback.
		Instance.GOPanel.SetActive(false);

		// do on end
		if(DoOnEnd && OnEndDialog != null) {
			OnEndDialog();
		}
	}
}
