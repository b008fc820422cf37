/*
 * Keeps a registry of the save-button objects that are currently enabled, so SetState can show or
 * hide all of them at once. A save press shows a loading screen, waits a random delay, saves the
 * user data, and shows a finish message only when the save succeeds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NeedToSaveWebManager : MonoBehaviour {
	/// <summary>
	/// Holds only the instances that are enabled right now: OnEnable adds each one once, and
	/// OnDisable or OnDestroy removes it.
	/// </summary>
	public static List<NeedToSaveWebManager> GOList = new List<NeedToSaveWebManager>();

	public static void SetState(bool val){
		// A copy is walked, because turning an instance off removes it from GOList.
		new List<NeedToSaveWebManager>(GOList).ForEach((NeedToSaveWebManager go)=>{
			go.gameObject.SetActive(val);
		});
	}

	void OnEnable(){
		if(!GOList.Contains(this)){
			GOList.Add(this);
		}
	}

	void OnDisable(){
		if(GOList.Contains(this)){
			GOList.Remove(this);
		}
	}

	void OnDestroy(){
		if(GOList.Contains(this)){
			GOList.Remove(this);
		}
	}

	public void OnClickSave() {
		// Saving is blocked only while a ControllerMain instance exists and reports that
		// operations are not allowed.
		if(ControllerMain.Instance != null && !ControllerMain.CanOperate )return;
		LoadingManager.OpenLoading();
		// The delay is a random value from 1.5 to 3 seconds before the save call starts.
		AsyncManager.AddDelayedAction(UnityEngine.Random.Range(1.5f,3),() => {
			UserData.SaveDataImmediately((t) => {
				// The loading screen closes whether or not the save succeeded, and the message
				// below appears only on success.
				LoadingManager.CloseLoading();
				if(!t)return;
				DialogManager.OpenDialog(L.S("TEXT_ALERT_FINISH_SYNC_MANUALLY"),L.S("WORD_CLOSE"));
			});
		});
	}
}
