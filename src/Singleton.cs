using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind components. Instance is the live component of type T that the
/// engine holds (found on first use and kept while it lives), or null when there is none; it never
/// creates one. Subclasses may declare their own Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
}
