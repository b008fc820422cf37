/*
 * Row component whose public methods are UI targets: open a link, optionally after a confirmation
 * dialog, share text, show a text or prefab dialog, route to town screens, destroy its own object,
 * or close the news menus. Content comes from the serialized string fields. For each action, a set
 * *Lang field takes precedence over the plain text fields, and S.N decides which one is used. The
 * town-routing methods do nothing when ControllerTown.Instance is null.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// News Prefab row manager.
/// </summary>
public class NewsPrefabRowManager : GridRowBase<RowDataBase> {
	#region Members
	/// <summary>
	/// URLJp and URLEn are used only when S.N(URLLang) is true, and DeployManager.IsJp then picks
	/// between them.
	/// </summary>
	[Header("Open URL")] public string URLJp;
	public string URLEn;
	public string URLLang;
	public string URLTitleLang;
	[Header("Tweet")]
	public string TweetLang;
	public string TweetBody;
	[Header("Tweet")]
	public string DialogLang;
	[Multiline(4)] public string DialogBodyJp;
	[Multiline(4)] public string DialogBodyEn;
	/// <summary>
	/// When false, OpenURL skips the ConfirmManager dialog and opens the link at once.
	/// </summary>
	public bool CheckOpenURL = true;
	#endregion

	#region Public Methods
	/// <summary>
	/// Opens the UR.
	/// </summary>
	public void OpenURL() {
		string targetURL = string.Empty;
		string title = string.Empty;
		if(!S.N(URLLang)) {
			targetURL = L.S(URLLang);
		} else {
			targetURL = DeployManager.IsJp ? URLJp : URLEn;
		}
		if(!S.N(URLTitleLang)) {
			title = L.S(URLTitleLang);
		}

		// no check, go to url
		if(!CheckOpenURL) {
			DoOpenURL(targetURL);
		} else {
			// The confirmation shows both title and targetURL, and title stays empty without
			// URLTitleLang. The link opens only if the callback gets true, and cancelling does
			// nothing.
			ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_OPEN_URL", new string[] { title, targetURL }), L.S("WORD_OPEN_URL"), L.S("WORD_CANCEL"), (bool t) => {
				// to url
				if(t) {
					DoOpenURL(targetURL);
				}
			});
		}
	}

	/// <summary>
	/// Both branches of OpenURL end here, so this is the single place the link is handed to
	/// WebHelper.
	/// </summary>
	void DoOpenURL(string target) {
		WebHelper.OpenURL(target);
	}

	/// <summary>
	/// Uses the same precedence as OpenURL: TweetLang when set, otherwise the literal TweetBody.
	/// </summary>
	public void Tweet() {
		string target = string.Empty;
		if(!S.N(TweetLang)) {
			target = L.S(TweetLang);
		} else {
			target = TweetBody;
		}
		WebHelper.ShareIntentCommon(target);
	}

	public void OpenDialog() {
		DialogManager.OpenDialog(L.S(DialogLang), L.S("WORD_CLOSE"), null);
	}
	#endregion

	#region dialog methods
	public void OpenSeasonEvent() {
		if(ControllerTown.Instance != null) {
			ControllerTown.Instance.OnClickSeasonEvent();
		}
	}

	public void OpenLab() {
		if(ControllerTown.Instance != null) {
			ControllerTown.Instance.OnClickLab();
		}
	}

	public void OpenItemShop() {
		if(ControllerTown.Instance != null) {
			ControllerTown.Instance.OnClickOpenShopMain();
		}
	}

	public void OpenSeasonShop() {
		if(ControllerTown.Instance != null) {
			ControllerTown.Instance.OnClickOpenShopSeason();
		}
	}

	public void OpenPrefabDialog() {
		// The null callback means closing this prefab dialog runs no follow-up action.
		PrefabDialogManager.OpenDialog(L.S(DialogLang), null);
	}

	/// <summary>
	/// Destroies this.
	/// </summary>
	public void DestroyThis() {
		// Destroys the whole GameObject, not just this component.
		Destroy(gameObject);
	}

	/// <summary>
	/// Closes all dialogs.
	/// </summary>
	public void CloseAllDialogs() {
		// The steps run in order: close the grand menu, hide the news list, then call
		// CloseDialog(), which passes true so any stored OnEndDialog callback runs.
		if(ControllerTown.Instance != null) {
			// 大メニューを閉じる
			ControllerTown.Instance.CloseGrandMenu();
			// newslistダイアログを閉じる、その下層のダイアログを閉じる。
			ControllerTown.Instance.GONewsList.SetActive(false);
			PrefabDialogManager.Instance.CloseDialog();
		}
	}
	#endregion
}
