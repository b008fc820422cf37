/*
 * Shows only Target from ToggleList; an unlisted Target hides all.
 */
using UnityEngine;

public class ToggleOpenList : MonoBehaviour {
	public GameObject[] ToggleList;

	public void Open(GameObject Target) {
		foreach (GameObject g in ToggleList) {
			g.SetActive (g == Target);
		}
	}
}
