using UnityEngine;

/// <summary>
/// A battler on the battle screen; its popups are spawned under PopupTarget.
/// </summary>
public class BattlerVisualCore : MonoBehaviour
{
	public Transform PopupTarget;

	public void SetBattler(StoredBattlerData battler) {
		throw new System.NotImplementedException("A run in the main scene: rooms, events and battles, to victory, defeat or escape");
	}

	public void SetVisualInstantly() {
		throw new System.NotImplementedException("A run in the main scene: rooms, events and battles, to victory, defeat or escape");
	}

	/// <summary>
	/// Puts every popup back into its pool.
	/// </summary>
	public void ClearAllPops() {
		PopupTarget.DespawnAllChildren();
	}
}
