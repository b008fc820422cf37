/*
 * Dialog that restores save data from the stock server using a user id and password. OnClickLogin
 * validates the inputs and asks before overwriting a local save. StartLogin checks the last-moved
 * record, DoBackupBeforeRestore posts the current local save to the log server, and DoRestoreData
 * fetches the keyed rows, asks again and writes them locally. Each step starts only from the
 * success callback of the one before, so a failure at any point stops the chain. The last-moved
 * helpers read and write one row per id and password, which enforces a delay between moves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Events;
using System;

public class ServerLoginManager : MonoBehaviour {
	#region Consts
	/// <summary>
	/// PlayerPrefs flag key: the about-login alert appears until this flag is set, which happens
	/// right after the first display.
	/// </summary>
	public const string PREF_KEY_ALERT = "dH8UpPHX3JfpQT8y";
	#endregion

	#region Members
	[Header("Targets")]
	public InputField IPFUserID;
	public InputField IPFUserPS;
	public InputField IPFUserIDOutside;
	/// <summary>
	/// Reused by OnClickAbout to open its configured link.
	/// </summary>
	public NewsPrefabRowManager OpenURL;
	#endregion

	#region Login manager
	/// <summary>
	/// Ons the click open dialog.
	/// </summary>
	public void OnClickOpenDialog() {
		// 初回のみアラートを表示
		if(!PPFlgHelper.Get(PREF_KEY_ALERT)) {
			DialogManager.OpenDialog(L.S("TEXT_BODY_ABOUT_LOGIN"), L.S("WORD_CLOSE"), null);
			PPFlgHelper.Set(PREF_KEY_ALERT, true);
		}

		// The inputs are prefilled from UserData only when this PlayerPrefs key exists.
		if(PlayerPrefs.HasKey("j4qCzMCql2x5UWd9") == true) {
			IPFUserID.text = UserData.UserID;
			IPFUserPS.text = UserData.UserPS;
		}
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Ons the click close dialog.
	/// </summary>
	public void OnClickCloseDialog() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Ons the click login.
	/// </summary>
	public void OnClickLogin() {
		// input check
		string id = IPFUserID.text.Trim();
		string ps = IPFUserPS.text.Trim();
		// Both values are trimmed first, so whitespace-only input counts as empty and shows the
		// alert.
		if(string.IsNullOrEmpty(id)) {
			DialogManager.OpenDialog(L.S("TEXT_ALERT_INPUT_USERID"), L.S("WORD_CLOSE"), null);
			return;
		}
		if(string.IsNullOrEmpty(ps)) {
			DialogManager.OpenDialog(L.S("TEXT_ALERT_INPUT_PASSWORD"), L.S("WORD_CLOSE"), null);
			return;
		}

		// ローカルデータとの差異が多いので、警告を表示して移動を中止してもらう
		if(SaveHelper.ExistSave("UqgwrrCj")) {
			// Asks for confirmation only when a local save exists under this key. Cancelling
			// leaves everything unchanged.
			ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_OVERRIDE_BY_BACKUP"), L.S("WORD_DO_CONFIRM"), L.S("WORD_CANCEL"), (bool ok) => {
				if(ok) {
					StartLogin(id, ps);
				}
			});
		} else {
			StartLogin(id, ps);
		}
	}

	private void StartLogin(string id, string ps) {
		// The loading overlay opened here is closed by the failure branch below, or later after
		// the user confirms the download.
		LoadingManager.OpenLoading();
		// 最終データ移行日時を確認する
		DoCheckLastMoved(id, ps, (bool t) => {
			// DoCheckLastMoved passes false only when its server request fails.
			if(!t) {
				LoadingManager.CloseLoading();
				DialogManager.OpenDialog(L.S("TEXT_ALERT_DATA_MOVE_DELAY"), L.S("WORD_CLOSE"), null);
				return;
			}
			DoBackupBeforeRestore(id, ps);
		});
	}

	private void DoBackupBeforeRestore(string id, string ps) {
		string target = string.Empty;
		// If no local save exists or it does not parse into a StoredUserData2, the restore runs
		// with no backup.
		if(PlayerPrefs.HasKey("UqgwrrCj")) {
			target = SaveHelper.LoadData("UqgwrrCj");
		}
		StoredUserData2 local = null;
		if(!S.N(target)) {
			local = JsonMapper.ToObject<StoredUserData2>(target);
		}
		if(local == null) {
			DoRestoreData(id, ps);
		} else {
			// Posts the current local save under a row built from the current UserID and UserPS,
			// "backup" and S.R(8). If this fails, the chain stops with TTL-SLM-006 before anything
			// is overwritten.
			GameServerHelper.PostStock(DeployManager.Values.StockServerLog
			                           , S.F("{0}:backup:{1}:{2}", new string[] { UserData.UserID, UserData.UserPS, S.R(8) })
			                           , UserData.UserID
			                           , "backup"
			                           , target, DeployManager.ServerTime
			                           , (bool t) => {
				if(!t) {
					// エラー表示
					DeployManager.OpenErrorDialog("TTL-SLM-006", L.S("TEXT_ERROR_SAVE_DATA"));
					return;
				}
				DoRestoreData(id, ps);
			});
		}
	}

	private void DoRestoreData(string id, string ps) {
		EPDataForGetStock eps = new EPDataForGetStock();
		// Twelve data keys. Each one adds its own get on StockServerStock, and all are sent in one
		// GetStock call.
		string[] keys = new string[] {
			"soulstone",
			"goldenshard",
			"fod",
			"sep",
			"sset",
			"fval",
			"posskey",
			"mission",
			"analytics",
			"labparts",
			"charas",
			"job"
		};
		foreach(string k in keys) {
			eps.AddGet(DeployManager.Values.StockServerStock, S.F("{0}:{2}:{1}", new string[] { id, ps, k }));

		}

		GameServerHelper.GetStock(eps, (bool t, Dictionary<string, List<RowDataForStock>> res) => {
			if(!t) {
				DeployManager.OpenErrorDialog("TTL-SLM-001", L.S("TEXT_ERROR_GET_DATA")); 
				return;
			}
			// An empty result for the stock key is reported as missing data rather than as a
			// request failure.
			if(res[DeployManager.Values.StockServerStock].Count <= 0) {
				// データがない
				DeployManager.OpenErrorDialog("TTL-SLM-002", L.S("TEXT_ERROR_FIND_DATA")); 
				return;
			}

			StoredUserData2 loaded = new StoredUserData2();
			try {
				// ロードできたはずなので反映
				DateTime ServerUpdated = DateTime.MinValue;
				// Each row is applied with SetByJson by its type. ServerUpdated keeps the updated
				// value of the last row, which the confirmation shows as a time difference from
				// now.
				res[DeployManager.Values.StockServerStock].ForEach((row) => {
					loaded.SetByJson(row.type, row.body);
					ServerUpdated = row.updated;
				});

				LoadingManager.CloseLoading();
				
				ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_DOWNLOAD_LAST_UPDATE", new string[] { DateHelper.TimeDiff(ServerTimeManager.Now(), ServerUpdated) }), L.S("WORD_DO_CONFIRM"), L.S("WORD_CANCEL"), (bool ok) => {
					if(ok) {
						LoadingManager.OpenLoading();
						// The local write happens only after the user confirms. If it fails, the
						// flow returns before the credentials in UserData change.
						if(!SaveHelper.SaveData("UqgwrrCj", JsonMapper.ToJson(loaded))) {
							// error
							DeployManager.OpenErrorDialog("TTL-SLM-004", L.S("TEXT_ERROR_SAVE_DATA"));
							return;
						}
						// The credentials are replaced only after a successful save, then the
						// input fields are cleared and the outside field shows the id.
						UserData.UserID = id;
						UserData.UserPS = ps;

						// 怪しい人の入力削除
						IPFUserID.text = IPFUserPS.text = string.Empty;

						IPFUserIDOutside.text = id;

						// 自分のうち最終データを更新してみる
						UpdateLastMoved(id, ps, (bool t2) => {
						});

						// The dialog closes without waiting for UpdateLastMoved, whose callback
						// ignores the result.
						OnClickCloseDialog();

						LoadingManager.CloseLoading();
						DialogManager.OpenDialog(L.S("TEXT_ALERT_FINISH_LOGIN"), "OK", null);
					}
				});
			} catch(UnityException e) {
				// Only UnityException is caught here. Other exceptions from SetByJson or the
				// dialog call propagate.
				DeployManager.OpenErrorDialog("TTL-SLM-003", L.S("TEXT_ERROR_OPEN_DATA"));
				Debug.LogWarning(e.ToString());
			}
		});
	}


	/// <summary>
	/// Ons the click about.
	/// </summary>
	public void OnClickAbout() {
		// open url
		OpenURL.OpenURL();
	}
	#endregion

	#region Data move protection
	/// <summary>
	/// Dos the check last moved.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="ps">Ps.</param>
	/// <param name="OnEnd">On end.</param>
	public static void DoCheckLastMoved(string id, string ps, UnityAction<bool> OnEnd) {
		// UpdateLastMoved builds the row name the same way, so both methods read and write the
		// same record.
		string stockRow = S.F("{0}:moved:{1}", new string[] { id, ps });

		GameServerHelper.GetStock(DeployManager.Values.StockServerStock, stockRow, (bool t, Dictionary<string, List<RowDataForStock>> res) => {
			if(!t) {
				OnEnd(false);
				return;
			}

			// do check
			if(res[DeployManager.Values.StockServerStock].Count <= 0) {
				// データがない場合は、そのまま動かして良い
				OnEnd(true);
				return;
			}

			// When several rows come back, the updated value of the last one wins.
			DateTime LastMoved = DateTime.MinValue;
			res[DeployManager.Values.StockServerStock].ForEach((row) => {
				LastMoved = row.updated;
			});
			// チェック時間を過ぎているか
			if (LastMoved.AddSeconds(DeployManager.Values.DataMoveDelaySec) > DeployManager.ServerTime) {
				LoadingManager.CloseLoading();
				DialogManager.OpenDialog(L.S("TEXT_ALERT_DATA_MOVE_DELAY") + "\n@" + DateHelper.TimeDiff(LastMoved.AddSeconds(DeployManager.Values.DataMoveDelaySec), DeployManager.ServerTime), L.S("WORD_CLOSE"), null);
				return;
			}
			OnEnd(true);
		});
	}

	/// <summary>
	/// Updates the last moved.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="ps">Ps.</param>
	/// <param name="OnEnd">On end.</param>
	public static void UpdateLastMoved(string id, string ps, UnityAction<bool> OnEnd) {
		string stockTarget = S.F("{0}:moved:{1}", new string[] { id, ps });
		
		// Writes the "moved" row with ps as the body and the current server time, which
		// DoCheckLastMoved later reads back as its updated value.
		GameServerHelper.PostStock(DeployManager.Values.StockServerStock, stockTarget, id, "moved", ps, DeployManager.ServerTime, (bool t) => {
			if(!t) {
				OnEnd(false);
				return;
			}
			OnEnd(true);
		});
	}
	#endregion
}
