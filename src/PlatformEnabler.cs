/*
 * On enable, keeps Target only if its presence in Platforms matches Enable, otherwise destroys it,
 * then removes itself.
 */
using UnityEngine;
public class PlatformEnabler : MonoBehaviour {
	public GameObject Target;
	public bool Enable;
	public RuntimePlatform[] Platforms;

	void OnEnable() {
		foreach (RuntimePlatform p in Platforms) {
			if (Application.platform == p) {
				if (!Enable) {
					Destroy(Target);
				}
				Destroy(this);
				return;
			}
		}
		if (Enable) {
			Destroy(Target);
		}
		Destroy(this);
	}
}
