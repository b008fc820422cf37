using UnityEngine;

/// <summary>
/// A set of panels of which one is shown at a time.
/// </summary>
public class PanelRotater : MonoBehaviour
{
	public GameObject[] Panels;

	/// <summary>
	/// Shows panel index alone among Panels.
	/// </summary>
	public void OpenPanel(int index) {
		for (int i = 0; i < Panels.Length; i++) {
			if (Panels[i] != null) {
				Panels[i].SetActive(i == index);
			}
		}
	}
}
