/*
 * Drives the user-data load steps of a PlayMaker state machine: most step methods do their work
 * and then send DONE, FAILED, RESULT_YES or RESULT_NO, so the machine picks the next step, while
 * StartInit and StartTitle send DoInit and DoTitle. The init path moves an old save into the
 * newest save key, first backing up the old JSON to the log stock server. The title path loads the
 * local save and signs in to the platform. It then uses a stock row keyed by platform and login id
 * to link accounts, and may replace the local save with the linked account's server data. The
 * static SuccessLoadCurrent flag is reset in StartTitle, cleared on failures and passed to
 * OnEndLoadCurrent by FinishAllLoad.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

public class LoadUserManager2 : Singleton<LoadUserManager2> {
	public static UnityAction<bool> OnEndLoadPrev = null;
	public static bool FinishLoadPrev = true;
	public static UnityAction<bool> OnEndLoadCurrent = null;
	public PlayMakerFSM ThisFsm;
	public static string ConnectUserID = string.Empty;
	public static string ConnectUserPS = string.Empty;
	public const string FSM_DONE = "DONE";
	public const string FSM_FAILED = "FAILED";
	public const string FSM_RESULT_YES = "RESULT_YES";
	public const string FSM_RESULT_NO = "RESULT_NO";
	public static bool SuccessLoadCurrent = true;

	public void StartInit(){
		Debug.Log ("DoInit!");
		ThisFsm.Fsm.Event ("DoInit");
	}
	public void StartTitle(){
		SuccessLoadCurrent = true;
		ThisFsm.Fsm.Event ("DoTitle");
	}
	/// <summary>
	/// An existing newest save answers RESULT_NO, meaning nothing has to be migrated; otherwise the
	/// answer is RESULT_YES.
	/// </summary>
	public void StartCheckSaveDataForInit(){
		if (ExistNewestSaveData ()) {
			ThisFsm.Fsm.Event (FSM_RESULT_NO);
		} else {
			ThisFsm.Fsm.Event (FSM_RESULT_YES);
		}
	}
	public bool ExistNewestSaveData(){
		return PlayerPrefs.HasKey ("UqgwrrCj");
	}
	/// <summary>
	/// The PlayerPrefs copy is checked before the ES2 file, and RestorePreviousData reads them in
	/// the same order.
	/// </summary>
	public bool ExistOldSaveData(){
		if (ExistOldSaveData1 ()) {
			return true;
		}
		if (ExistOldSaveData2 ()) {
			return true;
		}
		return false;
	}
	public bool ExistOldSaveData1(){
		string key = "VrTO7J7oFwDjKq22";
		return PlayerPrefs.HasKey (key);
	}
	public bool ExistOldSaveData2(){
		string key = "VrTO7J7oFwDjKq22" + "?encrypt=true&password=ES2_PASSWORD_PLACEHOLDER";
		return ES2.Exists (key);
	}
	/// <summary>
	/// Without any old save there is nothing to move, so the step ends with DONE rather than
	/// FAILED.
	/// </summary>
	public void RestorePreviousDataToNewSave(){
		if (ExistOldSaveData ()) {
			RestorePreviousData ();
		} else {
			ThisFsm.Fsm.Event(FSM_DONE);
		}
	}
	void RestorePreviousData(){
		string json;
		if (ExistOldSaveData1 ()) {
			json = SaveHelper.LoadData ("VrTO7J7oFwDjKq22");
		} else {
			string key = "VrTO7J7oFwDjKq22" + "?encrypt=true&password=ES2_PASSWORD_PLACEHOLDER";
			json = ES2.Load<string> (key);
		}
		// An empty read fails the step; otherwise the raw old JSON is posted to the log stock
		// server under a key that includes UserID and UserPS before parsing, so the backup exists
		// even when mapping fails.
		if (S.N (json)) {
			ThisFsm.Fsm.Event (FSM_FAILED);
			return;
		}
		// バックアップ
		GameServerHelper.PostStock (DeployManager.Values.StockServerLog, S.F ("{0}:backup:old:{1}", UserData.UserID, UserData.UserPS), UserData.UserID, "backup:old", json, DeployManager.ServerTime);
		// Mapper
		StoredUserData olddata;
		try {
			olddata = JsonMapper.ToObject<StoredUserData> (json);
		} catch (JsonException) {
			ThisFsm.Fsm.Event (FSM_FAILED);
			return;
		}
		// The converted data is written under the newest save key, and its UserID becomes the
		// current one, so later steps see the migrated account.
		StoredUserData2 newdata = UserData.ConvertUserDataTo2 (olddata);
		Debug.Log ("JsonMapper.ToJson(newdata)");
		Debug.Log (JsonMapper.ToJson(newdata));
		// セーブ
		SaveHelper.SaveData ("UqgwrrCj", JsonMapper.ToJson (newdata));
		UserData.UserID = newdata.UserID;
		ThisFsm.Fsm.Event (FSM_DONE);
	}
	public void OnErrorInInitRestore(){
		DialogManager.OpenDialog (L.S ("TEXT_ERROR_GET_OLD_USER_DATA"), L.S ("WORD_CLOSE"));
		ThisFsm.Fsm.Event (FSM_DONE);
	}
	/// <summary>
	/// Passes FinishLoadPrev to OnEndLoadPrev through AsyncManager, then lets the machine continue.
	/// </summary>
	public void FinishLoadForRestore(){
		AsyncManager.RunBoolReturn (OnEndLoadPrev, FinishLoadPrev);
		ThisFsm.Fsm.Event (FSM_DONE);
	}
	public void StartCheckSaveDataForTitle(){
		LoadLocalData2 ();
	}
	public void LoadLocalData2(){
		string json = string.Empty;
		if (PlayerPrefs.HasKey ("UqgwrrCj")) {
			json = SaveHelper.LoadData ("UqgwrrCj");
		}
		// Having no save at all starts a fresh StoredUserData2 and counts as success.
		if (S.N (json)) {
			Singleton<UserData>.Instance.Data2 = new StoredUserData2 ();
			ThisFsm.Fsm.Event (FSM_DONE);
			return;
		}
		try {
			Singleton<UserData>.Instance.Data2 = JsonMapper.ToObject<StoredUserData2> (json);
		} catch (JsonException) {
			Singleton<UserData>.Instance.Data2 = null;
		}
		// A save that does not parse is treated as a failure; SuccessLoadCurrent stays false and
		// FinishAllLoad reports it.
		if (Singleton<UserData>.Instance.Data2 == null) {
			SuccessLoadCurrent = false;
			ThisFsm.Fsm.Event (FSM_FAILED);
			return;
		}
		ThisFsm.Fsm.Event (FSM_DONE);
		Debug.Log ("LoadLocalData2()");
	}
	public void CheckLoginAlreadyWithPlatform(){
		if (Social.localUser != null && DeployManager.HasInternet && UserData.IsEnablePlatformLogin ()) {
			// Signed in first, so PlatformStockKey reads the platform user; a failed sign-in goes on
			// as not linked.
			PlatformLoginManager.LoginPlatform (delegate(bool t) {
				UserData.PlatformLogin = t;
				ThisFsm.Fsm.Event (t ? FSM_RESULT_YES : FSM_RESULT_NO);
			});
		} else {
			ThisFsm.Fsm.Event (FSM_RESULT_NO);
		}
	}
	public void CheckExistPlatformConnection(){
		// The reply list may hold several rows; the loop keeps the poster and password of the last
		// row as ConnectUserID and ConnectUserPS.
		GameServerHelper.GetStock (DeployManager.Values.StockServerStock, PlatformStockKey (), delegate(bool t, Dictionary<string, List<RowDataForStock>> res) {
			if(! t){
				SuccessLoadCurrent = false;
				ThisFsm.Fsm.Event (FSM_FAILED);
				return;
			}
			// Cleared first so that an empty reply list leaves ConnectUserID empty and answers
			// RESULT_NO.
			ConnectUserID = string.Empty;
			ConnectUserPS = string.Empty;
			res[DeployManager.Values.StockServerStock].ForEach (delegate(RowDataForStock row) {
				ConnectUserID = row.poster;
				ConnectUserPS = row.body;
			});
			if(S.N(ConnectUserID)){
				ThisFsm.Fsm.Event (FSM_RESULT_NO);
			}else{
				ThisFsm.Fsm.Event (FSM_RESULT_YES);
			}
		});
	}
	/// <summary>
	/// Writes the link row that CheckExistPlatformConnection reads back: its poster is UserID and
	/// its body is UserPS, which later become ConnectUserID and ConnectUserPS.
	/// </summary>
	public void CreateNewAccountForPlatform(){
		EPDataForPostStock reqs = new EPDataForPostStock ();
		reqs.AddPostPut (DeployManager.Values.StockServerStock, 
			EPRowDataForStock.NewInstance (PlatformStockKey (), UserData.UserID, "platform", UserData.UserPS, DeployManager.ServerTime)
		);
		GameServerHelper.PostStock (reqs, delegate(bool t) {
			if (! t) {
				SuccessLoadCurrent = false;
				ThisFsm.Fsm.Event (FSM_FAILED);
				return;
			}
			ThisFsm.Fsm.Event (FSM_DONE);
		});
	}
	/// <summary>
	/// RESULT_YES when the linked account is already the current one, so no override step is
	/// needed.
	/// </summary>
	public void CheckEqualWithPlatformUser(){
		if (UserData.UserID == ConnectUserID) {
			ThisFsm.Fsm.Event (FSM_RESULT_YES);
		} else {
			ThisFsm.Fsm.Event (FSM_RESULT_NO);
		}
	}
	/// <summary>
	/// Cancelling closes the loading screen, tells the title controller the flow failed and sends
	/// RESULT_NO; SuccessLoadCurrent is left as it is.
	/// </summary>
	public void ConfirmOverridePlatformUser(){
		ConfirmManager.OpenDialog (L.S ("TEXT_CONFIRM_OVERRIDE_CONNECTION"), L.S ("WORD_OK"), L.S ("WORD_CANCEL"), delegate(bool ok) {
			if (ok) {
				ThisFsm.Fsm.Event (FSM_RESULT_YES);
			} else {
				LoadingManager.CloseLoading ();
				Singleton<ControllerTitle>.Instance.SendEventFailedFSM ();
				// 終了
				ThisFsm.Fsm.Event (FSM_RESULT_NO);
			}
		});
	}
	/// <summary>
	/// Key of the link row, made from DeployManager.PlatformName() and the platform user's id from
	/// LoginID().
	/// </summary>
	public static string PlatformStockKey(){
		return S.F("platform:{0}:{1}",
			DeployManager.PlatformName(),
			LoginID()
		);
	}
	public static string LoginID(){
		return Social.localUser.id;
	}
	public void DoOverrideServerClientSaveData(){
			// The linked account's sections replace this device's save; a failed load keeps this
			// device's account.
			string id = UserData.UserID, ps = UserData.UserPS;
			// The current credentials are kept in id and ps before the swap, so the failure branch
			// can put them back.
			UserData.UserID = ConnectUserID;
			UserData.UserPS = ConnectUserPS;
			UserData.LoadServerAll (delegate(bool t, StoredUserData2 d) {
				if (! t) {
					UserData.UserID = id;
					UserData.UserPS = ps;
					SuccessLoadCurrent = false;
					ThisFsm.Fsm.Event (FSM_FAILED);
					return;
				}
				SaveHelper.SaveData ("UqgwrrCj", JsonMapper.ToJson (d));
				ThisFsm.Fsm.Event (FSM_DONE);
			});
	}
	/// <summary>
	/// Merges one save section with its server row by update time. When there is no row or the
	/// local copy is newer, the local JSON is posted and returned. When the server row is newer,
	/// its body and time are returned without posting. Equal times return the local copy. After a
	/// post, OnEnd runs with the local JSON either way.
	/// </summary>
	void DoOverrideServerClientOneData(string stockkey, string key, string json, DateTime updated, RowDataForStock row, UnityAction<string,DateTime> OnEnd){
		if (row == null) {
			EPDataForPostStock pos = new EPDataForPostStock ();
			pos.AddPostPut (DeployManager.Values.StockServerStock, EPRowDataForStock.NewInstance (
				stockkey, UserData.UserID, key, json, DeployManager.ServerTime
			));
			GameServerHelper.PostStock (pos, delegate(bool po) {
				OnEnd.Invoke (json, updated);
			});
		} else {
			if (updated > row.updated) {
				EPDataForPostStock pos = new EPDataForPostStock ();
				pos.AddPostPut (DeployManager.Values.StockServerStock, EPRowDataForStock.NewInstance (
					stockkey, UserData.UserID, key, json, DeployManager.ServerTime
				));

				GameServerHelper.PostStock (pos, delegate(bool po) {
					OnEnd.Invoke (json, updated);
				});
			} else if (updated < row.updated) {
				OnEnd.Invoke (row.body, row.updated);
			} else {
				OnEnd.Invoke (json, updated);
			}
		}
	}
	public void FinishAllLoad(){
		AsyncManager.RunBoolReturn (OnEndLoadCurrent, SuccessLoadCurrent);
	}
}
