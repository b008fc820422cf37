/*
 * Versus screen controls: the score key comes from deploy values, a button toggles the
 * permanent-parameter panel, and closing fades back to character select.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

public class TownVersusManager : MonoBehaviour {
	public BattlerVisualCore Visual;
	public Text LblWinNum;

	public static string ScoreKeyForVersus(){
		return DeployManager.Values.VersusScoreKey;
	}

	public EquipDetailManager[] Equips;
	public EquipDetailManager Permanents;

	void OnEnable(){
	}


	public void OnClickStartVersus(){
	}
	public void OnClickSwitchPermanentParameter(){
		// Flips the panel's own active flag, so each press alternates between shown and hidden.
		Permanents.gameObject.SetActive( !Permanents.gameObject.activeSelf );
	}

	public void OnClickCloseWindow(){
		FadeManager.BlackFadeInOut(()=>{
			ControllerTown.Instance.OpenSelectChara();
		});
	}
}
