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
		}

		/// The master tables that Masters loads from bundle "master", as the scene lists them.
		public static readonly string[] MasterNames = { };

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
			Hide(deploy, "GOReporter");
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
			Hide(Child<DialogManager>(canvas), "GOPanel");
			Hide(Child<FadeManager>(canvas), "ImgFade");
			Child<EscKeyManager>(canvas);

			Root<ControllerInit>();
			Activate();
		}

		static void BuildTitle() {
			var title = Root<ControllerTitle>();
			Fsms.Title(title.ThisFsm);
			Hide(title, "GOHiddenReporter", "GOUserID");
			Activate();
		}
	}
}
