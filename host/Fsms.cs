// The two PlayMaker FSMs of the start, whose assets are not written: their states, the method each
// state calls on its owner, and the events that lead on.
using UnityEngine;

namespace Host {
	public static class Fsms {
		/// The title: it waits on the title screen; the start tap sends DONE and each load step
		/// leads to the next; FAILED returns to the waiting state, and the next tap retries.
		public static readonly string[] TitleSteps = {
			"LoadServerData", "LoadServerTime", "LoadCheckPlayable", "LoadAssetBundles", "LoadMaster", "LoadLang",
			"LoadUserData", "LoadTempPurchase", "LoadGift", "LoadNewsList", "PrepareAds", "CheckBanned",
			"LoadDiscountInfo", "FinishAllLoading",
		};

		public static void Title(PlayMakerFSM fsm) {
			var f = fsm.Fsm;
			f.Name = "Title";
			f.AddState("Title", null, ("DONE", TitleSteps[0]));
			for (int i = 0; i < TitleSteps.Length; i++) {
				if (i + 1 < TitleSteps.Length) f.AddState(TitleSteps[i], TitleSteps[i], ("DONE", TitleSteps[i + 1]), ("FAILED", "Title"));
				else f.AddState(TitleSteps[i], TitleSteps[i], ("FAILED", "Title"));
			}
			f.StartState = "Title";
		}

		/// The user data: "DoInit" checks for a new save and migrates an old one at the init scene;
		/// "DoTitle" loads the new save and checks the platform link.
		public static void LoadUser(PlayMakerFSM fsm) {
			var f = fsm.Fsm;
			f.Name = "LoadUser";
			f.AddState("Idle");
			f.AddGlobalTransition("DoInit", "StartCheckSaveDataForInit");
			f.AddGlobalTransition("DoTitle", "StartCheckSaveDataForTitle");
			f.AddState("StartCheckSaveDataForInit", "StartCheckSaveDataForInit",
				("RESULT_YES", "RestorePreviousDataToNewSave"), ("RESULT_NO", "FinishLoadForRestore"));
			f.AddState("RestorePreviousDataToNewSave", "RestorePreviousDataToNewSave",
				("DONE", "FinishLoadForRestore"), ("FAILED", "OnErrorInInitRestore"));
			f.AddState("OnErrorInInitRestore", "OnErrorInInitRestore", ("DONE", "FinishLoadForRestore"));
			f.AddState("FinishLoadForRestore", "FinishLoadForRestore", ("DONE", "Idle"));
			f.AddState("StartCheckSaveDataForTitle", "StartCheckSaveDataForTitle",
				("DONE", "CheckLoginAlreadyWithPlatform"), ("FAILED", "FinishAllLoad"));
			f.AddState("CheckLoginAlreadyWithPlatform", "CheckLoginAlreadyWithPlatform",
				("RESULT_YES", "CheckExistPlatformConnection"), ("RESULT_NO", "FinishAllLoad"));
			f.AddState("CheckExistPlatformConnection", "CheckExistPlatformConnection",
				("RESULT_YES", "CheckEqualWithPlatformUser"), ("RESULT_NO", "CreateNewAccountForPlatform"), ("FAILED", "FinishAllLoad"));
			f.AddState("CreateNewAccountForPlatform", "CreateNewAccountForPlatform", ("DONE", "FinishAllLoad"), ("FAILED", "FinishAllLoad"));
			f.AddState("CheckEqualWithPlatformUser", "CheckEqualWithPlatformUser",
				("RESULT_YES", "FinishAllLoad"), ("RESULT_NO", "ConfirmOverridePlatformUser"));
			f.AddState("ConfirmOverridePlatformUser", "ConfirmOverridePlatformUser",
				("RESULT_YES", "DoOverrideServerClientSaveData"), ("RESULT_NO", "Idle"));
			f.AddState("DoOverrideServerClientSaveData", "DoOverrideServerClientSaveData", ("DONE", "FinishAllLoad"), ("FAILED", "FinishAllLoad"));
			f.AddState("FinishAllLoad", "FinishAllLoad");
			f.StartState = "Idle";
		}
	}
}
