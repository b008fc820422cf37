/*
 * Shows the target while the tutorial is unfinished, otherwise destroys the target and this
 * component.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {
	public int TutorialNo;
	public GameObject GOTarget;

	void OnEnable(){
		if(!Singleton<UserData>.Instance.CheckTutorialFinished(TutorialNo)){
			GOTarget.SetActive(true);
		}else{
			Destroy(this.GOTarget);
			Destroy(this);
		}
	}
}
