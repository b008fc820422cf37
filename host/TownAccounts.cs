// The accounts: in the town, the Play Games link button (PlatformLoginManager), the
// save-to-web button (NeedToSaveWebManager) and a label shown while linked (PlatformLoginEnabler);
// on the title, the ID and password transfer dialog (ServerLoginManager, built by TitleAccounts).
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		static partial void TownAccounts(ControllerTown town, GameObject[] panels) {
			var account = new GameObject("Account");
			account.transform.SetParent(town.transform, false);
			Make<PlatformLoginManager>("PlatformLogin", account.transform);
			Make<NeedToSaveWebManager>("BtnSaveWeb", account.transform).gameObject.AddComponent<Button>();
			var linked = Make<Text>("LblLinked", account.transform);
			linked.text = "Linked with Google Play Games";
			var enabler = Make<PlatformLoginEnabler>("PlatformLoginEnabler", account.transform);
			enabler.GOTargets = new[] { linked.gameObject };
			enabler.val = true;
		}

		/// The title's transfer dialog, hidden until OnClickOpenDialog; the ID it moves in shows in
		/// the title's own user ID field.
		static void TitleAccounts(ControllerTitle title) {
			var login = Make<ServerLoginManager>("ServerLogin", title.transform);
			login.IPFUserIDOutside = title.IPFUserID;
			login.gameObject.SetActive(false);
		}
	}
}
