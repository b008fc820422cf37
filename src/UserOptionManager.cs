/*
 * Options screen. On enable it loads the sound, toggle, account and language settings into the
 * controls, and SetDataToUser writes them back and saves. It also links the account to platform
 * login or unlinks it through the stock server. Each server step reports failure with its own
 * error code and returns through SetBtnConnect, which closes the loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UserOptionManager : MonoBehaviour 
{
	[Header("Sound")]
	public Slider BGMSlider;
	public Slider SESlider;

	/// <summary>
	/// The language index in effect when the screen opened. SetDataToUser compares it with the
	/// dropdown to detect a change.
	/// </summary>
	int LastLang = -1;

	[Header("Tgl options")]
	public GameObject GONotice,GOVive;
	public Toggle TglNotice;
	public Toggle TglVive,TglUseRanking;
	public Toggle TglConfirmEscape,TglDisplayBattleIcon;

	[Header("Account")]
	public InputField IPFUserID;
	public InputField IPFUserPS;


	[Header("Lang")]
	public Dropdown DDLang;

	[Header("Connect")]
	public GameObject GOConnectOn;
	public GameObject GOConnectOff;
	public Text LblBtnConnect;

	void OnEnable(){
		this.BGMSlider.value = AudioManager.BGMVolume;
		this.SESlider.value = AudioManager.SEVolume;
		this. TglNotice.isOn = UserData.HasStrKey("LocalNotice");
		this. TglVive.isOn = UserData.HasStrKey("Vive");
		this. TglUseRanking.isOn = UserData.HasStrKey("UseNetwork");
		this. TglConfirmEscape.isOn = UserData.HasStrKey("EscapeConfirm");
		// The stored key records hiding, so the toggle is its inverse. SetDataToUser inverts it
		// again on save.
		this. TglDisplayBattleIcon.isOn = !UserData.HasStrKey("HideBtlIcon");
		this. IPFUserID.text = UserData.UserID;
		this. IPFUserPS.text = UserData.UserPS;
		GONotice.SetActive(true);
		GOVive.SetActive(true);

		// Assumes the dropdown options are in the same order as SupportedLangs, which is used to
		// read the choice back.
		this.DDLang.value = DeployManager.LangIndex;
		LastLang = DeployManager.LangIndex;

		SetBtnConnect();
	}

	void SetBtnConnect(){
		if(UserData.IsEnablePlatformLogin()){
			GOConnectOff.SetActive(false);
			GOConnectOn.SetActive(true);
		}else{
			GOConnectOff.SetActive(true);
			GOConnectOn.SetActive(false);
			LblBtnConnect.text = L.S("WORD_BTN_PLATFORM_LOGIN_ANDROID");
		}

		// Every login or logout path ends here, so this is where the loading screen gets closed.
		LoadingManager.CloseLoading();
		PlatformLoginEnabler.SetVisualAll();
	}

	public void OnClickConnectPlatform(){
		ConfirmManager.OpenDialog(
			L.S("TEXT_CONFIRM_LOGIN_PLATFORM"),
			L.S("WORD_DO_LOGIN"),
			L.S("WORD_CANCEL"),
			(bool t) => {
				if(!t)
					return;

				LoadingManager.OpenLoading();
				PlatformLoginManager.LoginPlatform(ProcessAuthentication,5);
			});
	}

	public void OnClickDisconnectPlatform(){
		ConfirmManager.OpenDialog(
			L.S("TEXT_CONFIRM_LOGOUT_PLATFORM"),
			L.S("WORD_DO_CONFIRM"),
			L.S("WORD_CANCEL"),
			(bool t1) => {
				if(!t1)
					return;
				
				LoadingManager.OpenLoading();
				// Unlinking first deletes the platform entry on the stock server, and only clears
				// the local login flag if that succeeds.
				GameServerHelper.DelStock(
					DeployManager.Values.StockServerStock,
					LoadUserManager2.PlatformStockKey(),
					(bool t2)=>{
						if(!t2){
							DeployManager.OpenErrorDialog("OPT-PLT-201",L.S("TEXT_ERROR_GET_DATA"));
							SetBtnConnect();
							return;
						}

						UserData.DisablePlatformLogin();
						SetBtnConnect();
						DialogManager.OpenDialog(L.S("TEXT_ALERT_LOGOUT_PLATFORM"),L.S("WORD_CLOSE"));
					});
			});
	}

	void ProcessAuthentication(bool t){
		if(!t){
			DeployManager.OpenErrorDialog("OPT-PLT-101",L.S("TEXT_ERROR_GET_DATA"));
			SetBtnConnect();
			return;
		}

		// Looks up whether the platform key is already linked on the server, to choose between an
		// override and a first-time link.
		GameServerHelper.GetStock(DeployManager.Values.StockServerStock ,LoadUserManager2.PlatformStockKey(),(bool t1,Dictionary<string,List<RowDataForStock>> res)=>{

			if(!t1){
				DeployManager.OpenErrorDialog("OPT-PLT-102",L.S("TEXT_ERROR_GET_DATA"));
				SetBtnConnect();
				return;
			}

			// exist case
			if(res[DeployManager.Values.StockServerStock].Count > 0){

				string platid = string.Empty;
				// ForEach overwrites platid on every row, so it ends up holding the poster of the
				// last row.
				res[DeployManager.Values.StockServerStock].ForEach(row => platid = row.poster);
				// Loading is closed before the override question. A cancel then returns without
				// further cleanup.
				LoadingManager.CloseLoading();
				ConfirmManager.OpenDialog(L.S("TEXT_ALERT_OVERRIDE_CONNECTION",UserData.UserID,platid),L.S("WORD_DO_CONFIRM"),L.S("WORD_CANCEL"),
					(t2)=>{
						if(!t2){
							return;
						}

						LoadingManager.OpenLoading();

						// Stores this user's ID and password under the platform key, replacing the
						// existing link.
						GameServerHelper.PostStock(
							DeployManager.Values.StockServerStock ,LoadUserManager2.PlatformStockKey(),UserData.UserID,"platform",UserData.UserPS,DeployManager.ServerTime,
							(bool t3)=>{
								if(!t3){
									DeployManager.OpenErrorDialog("OPT-PLT-103",L.S("TEXT_ERROR_SAVE_DATA"));
									SetBtnConnect();
									return;
								}

								UserData.DoEnablePlatformLogin();
								UserData.SetCanServerSaveTime(-1);
								// Whatever the result of SaveServerAll, the finish message is
								// shown and the buttons are refreshed.
								UserData.SaveServerAll((t4)=>{
									DialogManager.OpenDialog(L.S("TEXT_ALERT_FINISH_LOGIN"),L.S("WORD_CLOSE"));
									SetBtnConnect();
								});
							});
					});

			}else{// firsttime

				// First-time link: no entry exists yet, so the key is posted without asking.
				GameServerHelper.PostStock(
					DeployManager.Values.StockServerStock,LoadUserManager2.PlatformStockKey(),UserData.UserID,"platform",UserData.UserPS,DeployManager.ServerTime,
					(bool t3)=>{
						if(!t3){
							DeployManager.OpenErrorDialog("OPT-PLT-104",L.S("TEXT_ERROR_SAVE_DATA"));
							SetBtnConnect();
							return;
						}

						UserData.DoEnablePlatformLogin();
						UserData.SetCanServerSaveTime(-1);
						UserData.SaveServerAll((t4)=>{
							DialogManager.OpenDialog(L.S("TEXT_ALERT_FINISH_LOGIN"),L.S("WORD_CLOSE"));
							SetBtnConnect();
						});
					});
			}

		});
	}

	public void SetDataToUser()
	{
		AudioManager.BGMVolume = this.BGMSlider.value;
		AudioManager.SEVolume = this.SESlider.value;
		UserData.SetStrKey("LocalNotice",this.TglNotice.isOn);
		UserData.SetStrKey("Vive", this.TglVive.isOn);
		UserData.SetStrKey("UseNetwork",this.TglUseRanking.isOn);
		UserData.SetStrKey("EscapeConfirm",this.TglConfirmEscape.isOn);
		UserData.SetStrKey("HideBtlIcon",!this.TglDisplayBattleIcon.isOn);

		DebugHelper.L(DDLang.value,"ddlang");
		DebugHelper.L(LastLang,"LastLang");

		// Only a changed language is stored and offered a restart. The data below is saved in
		// either case.
		if(DDLang.value != LastLang){
			DeployManager.Ln = Singleton<DeployManager>.Instance.SupportedLangs[DDLang.value].ToString();
			ConfirmManager.OpenDialog(
				L.S("TEXT_CONFIRM_RESTART_AFTER_CHANGE_LANG"),
				L.S("WORD_RESTART_APP"),
				L.S("WORD_LATER"),
				(t)=>{
					if(t)Singleton<ControllerTown>.Instance.OnClickRestartGame();
				}
			);
		}
		UserData.SaveData();
	}
}
