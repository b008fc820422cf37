/*
 * Drives a Google Play Games link button whose label follows the UserData platform-login flag.
 * Logging out deletes this player's platform entry from the game server. Logging in first
 * authenticates with retries, then reads that entry. If it names another account, the code runs a
 * move check, asks for confirmation, backs up the current data, swaps to the stored credentials
 * and loads that account. If there is no entry, the code links the current account by posting one.
 * The steps are nested server callbacks, and most failure paths show an error dialog and end in
 * SetVisual.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.Events;
using GooglePlayGames;

public class PlatformLoginManager : Singleton<PlatformLoginManager> {
	public Button BtnLogin;
	public Text LblBtn;

	void OnEnable()
	{
		SetVisual();
	}

	void SetVisual()
	{
		BtnLogin.gameObject.SetActive(true);
		if(UserData.IsEnablePlatformLogin())
		{
			LblBtn.text = L.S("WORD_BTN_PLATFORM_LOGOUT_ANDROID");
		}
		else {
			LblBtn.text = L.S("WORD_BTN_PLATFORM_LOGIN_ANDROID");
		}

		// Because SetVisual closes the loading indicator, any path that ends in SetVisual also
		// clears it.
		LoadingManager.CloseLoading();
	}

	void _ExternalPlatformLoginGetValueGID(string value)
	{

	}

	public void OnClickPlatform()
	{
		if(UserData.IsEnablePlatformLogin())
		{ // loggedin
			ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_LOGOUT_PLATFORM"), L.S("WORD_DO_CONFIRM"), L.S("WORD_CANCEL"), t1 => {
				if(!t1)
				{
					LoadingManager.CloseLoading();
					return;
				}

				LoadingManager.OpenLoading();

				// The local flag is cleared only after the server delete succeeds; a failed delete
				// leaves the device still linked.
				GameServerHelper.DelStock(DeployManager.Values.StockServerStock, LoadUserManager2.PlatformStockKey(), t2 => {
					if(!t2)
					{
						DeployManager.OpenErrorDialog("TTL-PLT-201", L.S("TEXT_ERROR_GET_DATA"));
						SetVisual();
						return;
					}

					UserData.DisablePlatformLogin();
					SetVisual();
					DialogManager.OpenDialog(L.S("TEXT_ALERT_LOGOUT_PLATFORM"), L.S("WORD_CLOSE"));
				});
			});
		}
		else {
			ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_LOGIN_PLATFORM"), L.S("WORD_DO_LOGIN"), L.S("WORD_CANCEL"), t => {
				if(!t)
				{
					LoadingManager.CloseLoading();
					return;
				}
				
				LoadingManager.OpenLoading();

				LoginPlatform(ProcessAuthentication);
			});
		}
	}

	void ProcessAuthentication(bool t)
	{
		if(!t)
		{
			DeployManager.OpenErrorDialog("TTL-PLT-101", L.S("TEXT_ERROR_GET_DATA"));
			SetVisual();
			return;
		}
		
		GameServerHelper.GetStock(DeployManager.Values.StockServerStock, LoadUserManager2.PlatformStockKey(), (t1, res) => {
			if(!t1)
			{
				DeployManager.OpenErrorDialog("TTL-PLT-102", L.S("TEXT_ERROR_GET_DATA"));
				SetVisual();
				return;
			}
			
			// A non-empty result means an account is already stored under this platform key.
			if(res[DeployManager.Values.StockServerStock].Count > 0)
			{ // backuped game found ->
				string puid = string.Empty, pps = string.Empty;
				
				// When several rows come back, the last row's poster and body are the values kept.
				res[DeployManager.Values.StockServerStock].ForEach(row => {
					puid = row.poster;
					pps = row.body;
				});
				
				// The stored account is this device's own, so only the flag is set and no data is
				// moved.
				if(puid == UserData.UserID)
				{ // same session
					UserData.DoEnablePlatformLogin();
					DialogManager.OpenDialog(L.S("TEXT_ALERT_FINISH_LOGIN"), L.S("WORD_CLOSE"));
					SetVisual();
					return;
				}
				
				
				ServerLoginManager.DoCheckLastMoved(puid, pps, t5 => {
					if(!t5)
					{
						DialogManager.OpenDialog(L.S("TEXT_ALERT_DATA_MOVE_DELAY"), L.S("WORD_CLOSE"));
						SetVisual();
						return;
					}
					
					ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_OVERRIDE_BY_BACKUP") + "\nNow: " + UserData.UserID + "\nNew: " + puid, L.S("WORD_ACCEPT"), L.S("WORD_CANCEL"), t3 => {
						if(!t3)
						{
							SetVisual();
							return;
						}
						
						LoadingManager.OpenLoading();
						
						string backupKey = S.F("{0}:backup:{2}:{1}", UserData.UserID, UserData.UserPS, ServerTimeManager.CurrentSystemDay().Day.ToString());
						
						// The current account's full data is posted as a backup row before any
						// switch, so a failed post stops the flow with nothing changed locally.
						var epd = new EPDataForPostStock();
						epd.AddPostPut("b2rpg2-log", EPRowDataForStock.NewInstance(backupKey, UserData.UserID, "backup", 
						                                                            LitJson.JsonMapper.ToJson(UserData.ThisData), 
						                                                            DeployManager.ServerTime));
						GameServerHelper.PostStock(epd, t4 => {
							if(!t4)
							{
								DeployManager.OpenErrorDialog("TTL-PLT-104", L.S("TEXT_ERROR_SAVE_DATA"));
								
								SetVisual();
								return;
							}
							
							// The device's own credentials are kept so they can be restored if
							// loading the stored account fails.
							string uid = UserData.UserID, ups = UserData.UserPS;
							UserData.UserID = puid;
							UserData.UserPS = pps;
							UserData.DoEnablePlatformLogin();
							
							UserData.LoadServerAll((t2, udata) => {
								if(!t2)
								{
									// The device goes back to its own account, unlinked.
									UserData.UserID = uid;
									UserData.UserPS = ups;
									UserData.DisablePlatformLogin();
									DeployManager.OpenErrorDialog("TTL-PLT-103", L.S("TEXT_ERROR_GET_DATA"));
									
									SetVisual();
									return;
								}
								
								// The update result is not waited for; the local save and the
								// finish dialog follow regardless.
								ServerLoginManager.UpdateLastMoved(puid, pps, t6 => {
								});
								
								// The loaded account data is written to local storage as JSON.
								SaveHelper.SaveData("UqgwrrCj", LitJson.JsonMapper.ToJson(udata));
								
								DialogManager.OpenDialog(L.S("TEXT_ALERT_FINISH_LOGIN"), L.S("WORD_CLOSE"));
								
								SetVisual();
							});
						});
					});
				});
			}
			else 
			{ // no game data
				// With no stored entry, and after the same move check, the device's own id and
				// password are posted under the platform key, which links this account.
				ServerLoginManager.DoCheckLastMoved(UserData.UserID, UserData.UserPS, t4 => {
					if(!t4)
					{
						LoadingManager.CloseLoading();
						DialogManager.OpenDialog(L.S("TEXT_ALERT_DATA_MOVE_DELAY"), L.S("WORD_CLOSE"));
						return;
					}
					
					GameServerHelper.PostStock(DeployManager.Values.StockServerStock, LoadUserManager2.PlatformStockKey(), UserData.UserID, "platform", UserData.UserPS, DeployManager.ServerTime, t3 => {
						Debug.Log("t3 " + t3);
						if(!t3)
						{
							DeployManager.OpenErrorDialog("TTL-PLT-105", L.S("TEXT_ERROR_SAVE_DATA"));
							return;
						}
						
						ServerLoginManager.UpdateLastMoved(UserData.UserID, UserData.UserPS, t5 => {
						});
						
						UserData.DoEnablePlatformLogin();
						
						DialogManager.OpenDialog(L.S("TEXT_ALERT_FINISH_LOGIN"), L.S("WORD_CLOSE"));
						SetVisual();
					});
				});
			}
		});
	}

	public static bool AndroidActivated = false;
	/// <summary>
	/// Authenticates with the social platform and passes the result to OnEnd. A failed attempt
	/// retries after a delay while last is above zero, so the default of 5 gives six attempts
	/// before OnEnd receives false.
	/// </summary>
	public static void LoginPlatform(UnityEngine.Events.UnityAction<bool> OnEnd, int last = 5)
	{
		// An already authenticated session marks the platform as activated, so Activate is
		// skipped.
		if (PlayGamesPlatform.Instance.IsAuthenticated()) {
			AndroidActivated = true;
		}

		if(!AndroidActivated)
		{ // Activate 한번만
			PlayGamesPlatform.Activate();	
		}

		if(Social.localUser.authenticated)
		{
			AsyncManager.RunBoolReturn(OnEnd, true);
		}
		else {
			Social.localUser.Authenticate((bool t) => {
				if(!t)
				{
					if(last > 0)
					{
						last--;
						
						AsyncManager.AddDelayedAction(1, () => {
							LoginPlatform(OnEnd, last);
						});
					}
					else
					{
						AsyncManager.RunBoolReturn(OnEnd, false);
					}
				}
				else {
					AsyncManager.RunBoolReturn(OnEnd, true);
				}
			});
		}
	}
}
