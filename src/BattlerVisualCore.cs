using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A battler on the battle screen: its name and level, HP and shield (and the player's EXP); its
/// popups are spawned under PopupTarget from PopupPrefab (a GridPopupRow).
/// </summary>
public class BattlerVisualCore : MonoBehaviour
{
	public Transform PopupTarget;
	public GameObject PopupPrefab;
	public Text LblName, LblHP;

	StoredBattlerData Battler;

	public void SetBattler(StoredBattlerData battler) {
		Battler = battler;
		SetVisualInstantly();
	}

	public void SetVisualInstantly() {
		LblName.text = Battler.ByName + " Lv" + Battler.Level;
		LblHP.text = S.F("HP {0}/{1}", Battler.HP.ToString(), Battler.MaxHP.ToString()) + (Battler.Shield > 0 ? S.F(" [{0}]", Battler.Shield.ToString()) : string.Empty)
			+ (Battler.IsEnemy ? string.Empty : S.F(" EXP {0}/{1}", Battler.Exp.ToString(), Battler.NeedExpNext().ToString()));
	}

	/// <summary>
	/// Puts every popup back into its pool.
	/// </summary>
	public void ClearAllPops() {
		PopupTarget.DespawnAllChildren();
	}
}
