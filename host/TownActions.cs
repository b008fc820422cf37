// The town's actions: the amulet and food shop, the chest buttons, the option dialog, the
// receive dialog's close button and the grand menu's buttons with its recent list.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		/// The grand menu's buttons that the recent list repeats, each named after the handler it calls.
		public static readonly string[] GrandMenuButtons = {
			"BtnLab", "BtnMissionDaily", "BtnMissionSeason", "BtnShopMain", "BtnShopSeason", "BtnSkillDict", "BtnRanking", "BtnAnalytics",
		};

		static partial void TownActions(ControllerTown town, GameObject[] panels) {
			// The shop opens as panel 1 (SetForAmulet/SetForFood); panel 3 shows what was bought.
			town.BuyInGameManager.transform.SetParent(panels[1].transform, false);
			Label(town.BtnUnityAds, "Watch an ad for a chest");
			Label(Make<Button>("BtnBonusChest", panels[0].transform), "Bonus chest");

			// The option dialog, its UserOptionManager inside the dialog.
			var option = Make<OptionDialogManager>("OptionDialog", town.transform);
			var manager = option.Manager;
			manager.transform.SetParent(option.GODialog.transform, false);
			manager.DDLang.captionText = Make<Text>("Label", manager.DDLang.transform);
			manager.DDLang.options = Singleton<DeployManager>.Instance.SupportedLangs
				.Select(l => new Dropdown.OptionData { text = l.ToString() }).ToList();
			BackKey<OptionDialogManager>(option.GODialog).GODialog = option.GODialog;

			// The receive dialog's close button hides it, then runs its close (which may show the next gift).
			var close = Make<Button>("BtnClose", town.ReceiveDlg.transform);
			Label(close, "Close");
			close.onClick.AddListener(() => { town.ReceiveDlg.gameObject.SetActive(false); town.ReceiveDlg.OnClose(); });

			// The grand menu: its buttons, and the recent list (GrandMenuReminder) above them.
			town.TFGrandMenu.SetParent(town.GOGrandMenu.transform, false);
			var recent = Make<GrandMenuReminder>("Recent", town.GOGrandMenu.transform);
			recent.ButtonList = GrandMenuButtons.Select(n => {
				var b = Make<Button>(n, town.TFGrandMenu);
				Label(b, n.Substring(3));
				// It opens its menu (BtnLab: OnClickLab, BtnRanking: OnClickOpenRanking) and joins the recent list.
				var open = typeof(ControllerTown).GetMethod("OnClickOpen" + n.Substring(3)) ?? typeof(ControllerTown).GetMethod("OnClick" + n.Substring(3));
				b.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), town, open));
				b.onClick.AddListener(() => recent.OnAddRecent(b.gameObject));
				return b.gameObject;
			}).ToList();
		}

		static void Label(Component button, string text) {
			Make<Text>("Text", button.transform).text = text;
		}
	}
}
