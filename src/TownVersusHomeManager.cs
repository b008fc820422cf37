/*
 * Handles the versus home buttons. They open battle preparation, open the ranking only when
 * online, and show help confirmations that open localized URLs. Closing fades to black and returns
 * to character select.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

public class TownVersusHomeManager : MonoBehaviour {
	public GameObject[] GOExistBattlers;

	public Text LblName,LblJob;
	public RawImage ImgHero;
	public Text LblScore,LblBest;

	void OnEnable(){
	}

	public void OnClickPrepareBattle(){
		ControllerTown.Instance.OpenVersus();
	}
	public void OnClickOpenRanking(){
		if(!DeployManager.HasInternet){
			// Closes any open loading screen before the offline alert, so the alert is not left
			// behind it.
			LoadingManager.CloseLoading();
			DialogManager.OpenDialog(L.S("TEXT_ALERT_OFFLINE_RANKING"),L.S("WORD_CLOSE"));
			return;
		}
		ControllerTown.OnOpeningVersusRanking();
	}
	public void OnClickAbandonVersus(){
	}

	public void OnClickHelpForVersus(){
		ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_OPEN_VERSUS_HELP"),L.S("WORD_OPEN_URL"),L.S("WORD_CANCEL"),(t)=>{
			// The URL comes from the localized strings, so each language can point to its own
			// page.
			if(t) WebHelper.OpenURL( L.S("URL_ABOUT_VERSUS") );
		});
	}
	public void OnClickHelpForRewards(){
		ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_OPEN_VERSUS_REWARDS"),L.S("WORD_OPEN_URL"),L.S("WORD_CANCEL"),(t)=>{
			if(t) WebHelper.OpenURL( L.S("URL_ABOUT_VERSUS_REWARDS") );
		});
	}

	public void OnClickCloseWindow(){
		// Switching to character select happens inside the fade callback, while the screen is
		// black.
		FadeManager.BlackFadeInOut(()=>{
			ControllerTown.Instance.OpenSelectChara();
		});
	}
}
