/*
 * Blocks touch by activating GOTarget and allows touch again by deactivating it.
 */
using UnityEngine;

public class UntouchableManager : Singleton<UntouchableManager> {
	public GameObject GOTarget;

	public static void EnableTouch(){
		Singleton<UntouchableManager>.Instance.GOTarget.SetActive(false);
	}
	public static void DisableTouch(){
		Singleton<UntouchableManager>.Instance.GOTarget.SetActive(true);
	}
}
