using UnityEngine;

/// <summary>
/// The main scene's route panel: the rooms ahead of the current character.
/// </summary>
public class RoomProgressManager : MonoBehaviour
{
	public void OnClickSelectNextRoom(int index) {
		throw new System.NotImplementedException("A run in the main scene: rooms, events and battles, to victory, defeat or escape");
	}
}
