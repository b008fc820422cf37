// The scenes, built in code when the game loads them (the scene files are not written): init
// holds the persistent managers and ControllerInit, then title, town and main.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		public static void Register() {
			Engine.RegisterScene("init", BuildInit);
			Engine.RegisterScene("title", BuildTitle);
			Engine.RegisterScene("town", BuildTown);
			RegisterMain();
		}

		/// The main scene (a run), built by its own file.
		static partial void RegisterMain();

		/// The master tables that Masters loads from bundle "master", as the scene lists them.
		public static readonly string[] MasterNames = {
			"adsgift", "dungeon", "effect", "enemy", "eventscene", "food", "job", "lab", "legendarm", "mission", "roomstate", "season", "shopitem", "skill", "spreadcurse",
		};

		static readonly List<GameObject> Roots = new List<GameObject>();

		static T Root<T>(string name = null) where T : Component {
			var c = Make<T>(name);
			Roots.Add(c.gameObject);
			return c;
		}

		static T Child<T>(Component parent, string name = null) where T : Component {
			return Make<T>(name, parent.transform);
		}

		/// Activates the scene's roots: Awake and OnEnable run now, Start on the next frame.
		static void Activate() {
			foreach (var r in Roots) r.SetActive(true);
			Roots.Clear();
		}

		static void BuildInit() {
			// Managers that live across scenes.
			var managers = Root<DontDestroy>("Managers");
			Child<AsyncManager>(managers);
			Child<AudioManager>(managers);
			var deploy = Child<DeployManager>(managers);
			deploy.SupportedLangs = new[] { SystemLanguage.English, SystemLanguage.Japanese };
			// The log viewer, which the title keeps for an admin and destroys for everyone else.
			Hide(deploy, "GOReporter");
			deploy.GOReporter.AddComponent<Reporter>();
			deploy.GOReporter.AddComponent<ReporterGUI>();
			var masters = Child<Masters>(managers);
			masters.MasterNames = MasterNames;
			Child<AssetBundleManager>(managers);
			Child<LangManager>(managers);
			Child<UserData>(managers);
			Child<EndpointManager>(managers);
			Child<NewsHeadlineManager>(managers);
			Child<NewsDataManager>(managers);
			var loadUser = Child<LoadUserManager2>(managers);
			Fsms.LoadUser(loadUser.ThisFsm);

			// Dialogs and overlays that every scene shows.
			var canvas = Root<DontDestroy>("Canvas");
			Hide(Child<LoadingManager>(canvas), "GOPanel");
			Hide(Child<ConfirmManager>(canvas), "GOPanel");
			BackKey<DialogManager>(Child<DialogManager>(canvas).GOPanel);
			Hide(Child<FadeManager>(canvas), "ImgFade");
			Child<EscKeyManager>(canvas);
			BackKey<PrefabDialogManager>(Child<PrefabDialogManager>(canvas).GOPanel);
			Hide(Child<ToastManager>(canvas), "GOPanel");
			Hide(Child<UntouchableManager>(canvas), "GOTarget");

			Root<ControllerInit>();
			Activate();
		}

		/// A hidden dialog panel that the back key closes while it is the newest shown: it carries an
		/// EscKeyChild and a component of the dialog's class, whose CloseDialog the Message names.
		static T BackKey<T>(GameObject panel) where T : Component {
			panel.SetActive(false);
			panel.AddComponent<EscKeyChild>().Message = "CloseDialog";
			return panel.AddComponent<T>();
		}

		static void BuildTitle() {
			var title = Root<ControllerTitle>();
			Fsms.Title(title.ThisFsm);
			Hide(title, "GOHiddenReporter", "GOUserID");
			TitleAccounts(title);
			Activate();
		}

		/// The town's panels, as ControllerTown opens them: 0 characters, 1 menu, 2 stones, 3 amulet
		/// and food, 4 creation, 5 dictionaries, 6 ranking, 7 options, 8 season, 9 labs, 10 adventure
		/// log, 11 versus, 12 versus home, 13 missions and shops, 14 statistics.
		public static readonly string[] TownPanels = {
			"PanelCharas", "PanelMenu", "PanelStones", "PanelBuyItem", "PanelCreation", "PanelDict", "PanelRanking",
			"PanelOption", "PanelSeason", "PanelLab", "PanelAdvLog", "PanelVersus", "PanelVersusHome", "PanelMission", "PanelStatistics",
		};

		/// ControllerTown's fields that sit in a panel.
		static readonly Dictionary<string, int> TownFieldPanels = new Dictionary<string, int> {
			{ "CharaList", 0 }, { "BtnUnityAds", 0 }, { "BtnSeasonEvent", 0 }, { "LblBtnSeasonEvent", 0 }, { "BtnVersus", 0 },
			{ "LblCostBuyAmulet", 1 }, { "LblCostBuyFood", 1 },
			{ "BuyInGameManager", 3 }, { "LblTitleBuyAmulet", 3 }, { "LblNameBuyAmulet", 3 }, { "ImgAmulet", 3 }, { "LblCooldownBuyAmulet", 3 }, { "LblBodyBuyAmulet", 3 },
			{ "Creation", 4 }, { "LblTitleDict", 5 }, { "ListDicts", 5 }, { "RankList", 6 }, { "DDRankingJobs", 6 },
			{ "PlaceForSeasonPrefab", 8 }, { "LblSeasonPoint", 8 }, { "MissionManager", 13 }, { "Statics", 14 },
		};

		static void BuildTown() {
			var town = Root<ControllerTown>();
			var panels = TownPanels.Select(n => { var p = new GameObject(n); p.transform.SetParent(town.Rotater.transform, false); p.SetActive(false); return p; }).ToArray();
			town.Rotater.Panels = panels;
			foreach (var kv in TownFieldPanels) {
				var v = Get(town, kv.Key);
				var t = v is GameObject go ? go.transform : ((Component)v).transform;
				t.SetParent(panels[kv.Value].transform, false);
			}
			Hide(town, "GOGrandMenu", "GONewsList", "BtnExit", "ReceiveDlg");
			town.CharaList.RowPrefab = Prefab(typeof(GridSelectCharaRow), town.CharaList.transform);
			Headers(town, LblHeaderSoulstone.LblType.SOULSTONE, LblHeaderSoulstone.LblType.FLAGOFDEATH,
				LblHeaderSoulstone.LblType.GOLDSHARD, LblHeaderSoulstone.LblType.SEASON);
			TownParts(town, panels);
			Activate();
		}

		/// The header's labels, one a currency.
		public static void Headers(Component parent, params LblHeaderSoulstone.LblType[] types) {
			var header = new GameObject("Header");
			header.transform.SetParent(parent.transform, false);
			foreach (var t in types) {
				var lbl = Make<LblHeaderSoulstone>(t.ToString(), header.transform);
				lbl.ThisLblType = t;
			}
		}

		/// Each area of the town adds its managers and row prefabs in its own file.
		static void TownParts(ControllerTown town, GameObject[] panels) {
			TownAccounts(town, panels);
			TownEntry(town, panels);
			TownActions(town, panels);
			TownCreation(town, panels);
			TownLabs(town, panels);
			TownMissions(town, panels);
			TownDicts(town, panels);
			TownRanking(town, panels);
		}
		static partial void TownAccounts(ControllerTown town, GameObject[] panels);
		static partial void TownEntry(ControllerTown town, GameObject[] panels);
		static partial void TownActions(ControllerTown town, GameObject[] panels);
		static partial void TownCreation(ControllerTown town, GameObject[] panels);
		static partial void TownLabs(ControllerTown town, GameObject[] panels);
		static partial void TownMissions(ControllerTown town, GameObject[] panels);
		static partial void TownDicts(ControllerTown town, GameObject[] panels);
		static partial void TownRanking(ControllerTown town, GameObject[] panels);
	}
}
