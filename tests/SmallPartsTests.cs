/*
 * Exercises the game's small components one at a time. Each test builds bare GameObjects through
 * Add and Child, sets their public fields, then advances time with Engine.Step or Run and asserts
 * on activity, text, transforms or logs. Tests that show localized text call Lang first, which
 * installs the LangManager rows those lookups read. The class sits in xUnit's "engine" collection,
 * so its tests don't run in parallel with others in that collection; this matters because Engine's
 * members are static. One test instead plays the whole program through GameRun and edits its save
 * between two starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using GooglePlayGames.Native.Cwrapper;
using GooglePlayGames.Native.PInvoke;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// The small behaviours, run in this process on the engine stand-in, where a scene would put them.
[Collection("engine")]
public class SmallPartsTests {
	/// <summary>
	/// Each test gets a new folder name from a GUID, so files written by one test are never found
	/// by another. DataPath is set before Engine.Reset runs.
	/// </summary>
	public SmallPartsTests() {
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "smallparts-" + Guid.NewGuid().ToString("N"));
		Engine.Reset();
	}

	/// <summary>
	/// The object is named after T unless a name is given. SetParent with false keeps the child's
	/// local position, rotation and scale rather than its world ones.
	/// </summary>
	static T Add<T>(string name = null, Transform parent = null) where T : Component {
		var go = new GameObject(name ?? typeof(T).Name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	static T Child<T>(Component owner, string name) where T : Component { return Add<T>(name, owner.transform); }

	/// <summary>
	/// Steps the engine ceil(seconds / FrameStep) times, so time can overshoot by less than one
	/// step. With a step of 0.1 s, Run(0.25f) makes 3 steps, and Run(0f) makes none.
	/// </summary>
	static void Run(float seconds) { for (int i = 0; i < Math.Ceiling(seconds / Engine.FrameStep); i++) Engine.Step(); }

	/// <summary>
	/// English is stored as the chosen language, and each ID gets the same text in both columns, so
	/// lookups return the en text whichever column is read. LangManager.Init is given null as its
	/// second argument.
	/// </summary>
	static void Lang(params (string id, string en)[] rows) {
		PlayerPrefs.SetString(DeployManager.PLAYER_PREFS_LANG, "English");
		var list = rows.Select(r => { var m = new ExMasterData(); m.SetData(new Dictionary<string, string> { { "ID", r.id }, { "English", r.en }, { "Japanese", r.en } }); return m; }).ToList();
		Add<LangManager>().Init(list, null);
	}

	[Fact]
	public void AutoDestroyDestroysOrDespawnsAfterItsTime() {
		var gone = Add<AutoDestroy>();
		gone.DestroyTime = 1f;
		// The pooled object is disabled before its fields are set and enabled afterwards, so its
		// enable path sees the 1 s time and the DESPAWN type.
		var pooled = Add<AutoDestroy>();
		pooled.gameObject.SetActive(false);
		pooled.DestroyTime = 1f;
		pooled.ThisType = AutoDestroy.DESTROY_TYPE.DESPAWN;
		pooled.gameObject.SetActive(true);
		// At 0.5 s both objects still exist. By 1.1 s the plain one is destroyed (Unity's == null
		// is true for a destroyed object), while the pooled one is only deactivated and keeps its
		// DestroyTime.
		Run(0.5f);
		Assert.True(gone != null && pooled.gameObject.activeSelf);
		Run(0.6f);
		Assert.True(gone == null);
		Assert.False(pooled.gameObject.activeSelf);
		Assert.Equal(1f, pooled.DestroyTime);
	}

	[Fact]
	public void SwitchesActOnTheirTargets() {
		var disabler = Add<Disabler>();
		disabler.Target = new GameObject("t");
		disabler.DoAction();
		Assert.False(disabler.Target.activeSelf);

		var list = Add<ToggleOpenList>();
		list.ToggleList = new[] { new GameObject("a"), new GameObject("b") };
		// Open leaves only the given entry of ToggleList active and turns the rest off.
		list.Open(list.ToggleList[1]);
		Assert.Equal(new[] { false, true }, list.ToggleList.Select(g => g.activeSelf));

		var comment = Add<Comment>();
		// After one frame the Comment component has removed itself.
		Engine.Step();
		Assert.Null(comment.GetComponent<Comment>());

		// The holder stays inactive while Target, Platforms and Enable are set. Once it is active
		// and stepped, with Android listed and Enable false, the test expects the target to be
		// destroyed, not just hidden.
		var onAndroid = new GameObject("p");
		onAndroid.SetActive(false);
		var enabler = onAndroid.AddComponent<PlatformEnabler>();
		enabler.Target = new GameObject("target");
		enabler.Platforms = new[] { RuntimePlatform.Android };
		enabler.Enable = false;
		onAndroid.SetActive(true);
		Engine.Step();
		Assert.True(enabler.Target == null);

		var saveButton = Add<NeedToSaveWebManager>();
		// SetState is static; with false, the existing manager is expected to hide its own object.
		NeedToSaveWebManager.SetState(false);
		Assert.False(saveButton.gameObject.activeSelf);

		var kept = Add<DontDestroy>();
		// Loading a registered empty scene destroys ordinary scene objects such as the holder
		// above, while the DontDestroy object survives.
		Engine.RegisterScene("empty", () => { });
		UnityEngine.SceneManagement.SceneManager.LoadScene("empty");
		Engine.Step();
		Assert.True(kept != null && onAndroid == null);
	}

	[Fact]
	public void TheBackKeyRunsTheFirstActiveChildsMessage() {
		// Both children carry CloseDialog. The dialog's panel is expected to be closed one step
		// after Escape, which shows that the message reached the child on the DialogManager's
		// object.
		Add<EscKeyManager>();
		var older = Add<EscKeyChild>("older");
		older.Message = "CloseDialog";
		var dialog = Add<DialogManager>("newer");
		dialog.GOPanel = new GameObject("panel");
		dialog.gameObject.AddComponent<EscKeyChild>().Message = "CloseDialog";
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.False(dialog.GOPanel.activeSelf);
	}

	[Fact]
	public void RotateAndTheClockFollowTheFrames() {
		var rotate = Add<Rotate>();
		Run(1f);
		// One second of frames is expected to turn the object between 90 and 101 degrees about y.
		Assert.InRange(rotate.transform.eulerAngles.y, 90f, 101f);

		var clock = Add<LblClock>();
		clock.LblTarget = Child<Text>(clock, "lbl");
		// Toggling enabled off and on runs the clock's enable path after LblTarget is assigned.
		// One step later, the label must read as a two-digit hour and minute.
		clock.enabled = false;
		clock.enabled = true;
		Engine.Step();
		Assert.Matches("^[0-2][0-9]:[0-5][0-9]$", clock.LblTarget.text);
	}

	[Fact]
	public void ATutorialShowsItsTargetUntilItIsDone() {
		var user = Add<UserData>();
		user.Data2 = new StoredUserData2();
		var go = new GameObject("tutorial");
		go.SetActive(false);
		var tutorial = go.AddComponent<TutorialManager>();
		tutorial.TutorialNo = 1;
		tutorial.GOTarget = new GameObject("arrow");
		tutorial.GOTarget.SetActive(false);
		// Activating the object shows GOTarget at once, without a step, while tutorial 1 is
		// unfinished.
		go.SetActive(true);
		Assert.True(tutorial.GOTarget.activeSelf);
		// After FinishedTutorial(1), re-enabling the object and one step leave the tutorial
		// component destroyed.
		user.FinishedTutorial(1);
		go.SetActive(false);
		go.SetActive(true);
		Engine.Step();
		Assert.True(tutorial == null);
	}

	[Fact]
	public void ToastsQueueAndEachShowsForThreeAndAHalfSeconds() {
		var toast = Add<ToastManager>();
		toast.GOPanel = new GameObject("panel");
		toast.LblBody = Child<Text>(toast, "lbl");
		// BodyStock is static and outlives a test, so it is cleared before anything is queued.
		ToastManager.BodyStock.Clear();
		ToastManager.AddBody("first");
		ToastManager.AddBody("second");
		// The first body shows as soon as it is added, while the second waits in the queue.
		Assert.Equal("first", toast.LblBody.text);
		// Each body stays 3.5 s: the first is still shown at 3.4 s and the second has replaced it
		// by 3.6 s. After 3.6 s more, the queue is empty and the panel is hidden.
		Run(3.4f);
		Assert.Equal("first", toast.LblBody.text);
		Run(0.2f);
		Assert.Equal("second", toast.LblBody.text);
		Run(3.6f);
		Assert.False(toast.GOPanel.activeSelf);

		var untouchable = Add<UntouchableManager>();
		untouchable.GOTarget = new GameObject("cover");
		// DisableTouch and EnableTouch are static and show or hide the cover object.
		UntouchableManager.DisableTouch();
		Assert.True(untouchable.GOTarget.activeSelf);
		UntouchableManager.EnableTouch();
		Assert.False(untouchable.GOTarget.activeSelf);
	}

	[Fact]
	public void LabelsAndIconsLoadByLanguageAndAtlas() {
		Lang(("WORD_A", "Sword"), ("WORD_B", "{0} of fire"));
		var go = new GameObject("lbl");
		go.SetActive(false);
		var text = go.AddComponent<Text>();
		var byKey = go.AddComponent<LoadTextByLang>();
		byKey.ThisType = LoadTextByLang.LoadType.KEY_TIER;
		// KEY_TIER puts the first key's text into the {0} of the second, so "Sword" and "{0} of
		// fire" give "Sword of fire". The trailing space on the first key is expected not to break
		// its lookup.
		byKey.Keys = new[] { "WORD_A ", "WORD_B" };
		go.SetActive(true);
		Assert.Equal("Sword of fire", text.text);

		var icon = new GameObject("icon");
		icon.SetActive(false);
		var img = icon.AddComponent<Image>();
		// The icon loads a sprite named by key when its object becomes active.
		icon.AddComponent<LoadIconByAssetBundle>().key = "IconSword";
		icon.SetActive(true);
		Assert.Equal("IconSword", img.sprite.name);
		// SetImage swaps the sprite to the dataset's image name and applies the given color.
		new TextIconDataSet { image = "IconShield" }.SetImage(img, Color.red);
		Assert.Equal("IconShield", img.sprite.name);
		Assert.Equal(Color.red, img.color);
	}

	[Fact]
	public void PopupsMoveToTheirPlaceAndGoAway() {
		var row = Add<GridPopupRow>();
		row.LblBody = Child<Text>(row, "lbl");
		row.ImgIcon = Child<Image>(row, "icon");
		row.MoveTo = new Vector2(0, 50);
		// SetData gets a null second argument, and the icon is expected to end up hidden. The
		// object is cycled off and on so its enable path starts the move.
		row.SetData("+10", null);
		row.gameObject.SetActive(false);
		row.gameObject.SetActive(true);
		// Within 2.1 s the row reaches MoveTo's y of 50 (checked to one decimal place), and by 2.6
		// s in total it has deactivated itself.
		Run(2.1f);
		Assert.Equal(50f, row.transform.localPosition.y, 1);
		Assert.False(row.ImgIcon.gameObject.activeSelf);
		Run(0.5f);
		Assert.False(row.gameObject.activeSelf);

		var text = Add<GridPopupTextRow>();
		text.MoveTo = new Vector2(30, 0);
		// A text row moving to (30, 0) also deactivates itself within 2.6 s.
		Run(2.6f);
		Assert.False(text.gameObject.activeSelf);

		var receive = Add<ReceiveDialogManager>();
		receive.GOAnime = new GameObject("anime");
		receive.LblBody = Child<Text>(receive, "body");
		receive.ImgIcon = Child<Image>(receive, "icon");
		receive.ImgChest = Child<Image>(receive, "chest");
		// DOTween's DOKill returns how many tweens it killed, so after two SetVisual calls the
		// chest is expected to carry three running tweens.
		receive.SetVisual("50 Flags of Death", "IconFlag", true);
		receive.SetVisual("5 Golden Shards", "IconShard", true);
		Assert.Equal(3, receive.ImgChest.transform.DOKill());
	}

	[Fact]
	public void AListIsFilledByItsLatestBuildOnly() {
		Add<AsyncManager>();
		// Prefabs are kept inactive so the templates themselves never run. Count matches Unity's
		// "(Clone)" suffix on instances under GridList.
		GameObject Prefab<T>(string name) where T : Component { var p = Add<T>(name).gameObject; p.SetActive(false); return p; }
		var list = Add<GridPanelBase>();
		list.GridList = new GameObject("GridList");
		list.GridList.transform.SetParent(list.transform, false);
		list.RowPrefab = Prefab<GridRowBase<RowDataBase>>("Row");
		list.PrefixPrefab = new[] { Prefab<Text>("Prefix") };
		list.SuffixPrefab = new[] { Prefab<Text>("Suffix") };
		list.UseIndicator = true;
		list.GOIndicator = new GameObject("indicator");
		int Count(string name) { return list.GridList.transform.Cast<Transform>().Count(t => t.name == name + "(Clone)"); }

		// With GridList inactive, SetSample builds one prefix and one suffix but no rows, and the
		// indicator is off after half a second.
		list.GridList.SetActive(false);
		list.SetSample();
		Run(0.5f);
		Assert.False(list.GOIndicator.activeSelf);
		Assert.Equal(new[] { 1, 0, 1 }, new[] { Count("Prefix"), Count("Row"), Count("Suffix") });

		// Two SetSample calls in a row still give one prefix, three rows and one suffix. The later
		// build replaces the earlier one rather than adding to it, and the first round's clones
		// are gone as well.
		list.GridList.SetActive(true);
		list.SetSample();
		list.SetSample();
		Run(0.5f);
		Assert.Equal(new[] { 1, 3, 1 }, new[] { Count("Prefix"), Count("Row"), Count("Suffix") });
	}

	[Fact]
	public void RowsShowTheirDataAndATapOpensTheParamDialog() {
		Lang(("WORD_CLOSE", "Close"), ("TEXT_BODY_PURCHASE_STONE", "{0} for {1}"));
		var dialog = Add<DialogManager>();
		dialog.GOPanel = new GameObject("panel");
		dialog.LblBody = Child<Text>(dialog, "body");
		dialog.LblOK = Child<Text>(dialog, "ok");
		var row = Add<GridParamRow>();
		row.LblBody = Child<Text>(row, "lbl");
		row.SetData(new GridParamRow.RowParamData { Body = "ATK +3", Name = "ATK", Desc = "Attack" });
		Assert.Equal("ATK +3", row.LblBody.text);
		// A click opens the dialog with Name wrapped in a color tag, then a newline, then Desc.
		row.OnPointerClick(new PointerEventData());
		Assert.Equal("<color=#FB0>ATK</color>\nAttack", dialog.LblBody.text);

		var news = Add<NewsPrefabRowManager>();
		news.URLEn = "http://127.0.0.1/about";
		// With CheckOpenURL false, OpenURL opens URLEn directly, and Engine.OpenedUrls holds
		// exactly that one URL.
		news.CheckOpenURL = false;
		news.OpenURL();
		Assert.Equal("http://127.0.0.1/about", Engine.OpenedUrls.Single());

		var stone = Add<GridPurchaseStoneRow>();
		stone.LblBody = Child<Text>(stone, "body");
		stone.LblAmount = Child<Text>(stone, "amount");
		var m = new ExMasterData();
		// From the master row, Amount 500 becomes "+500", and Price 120 fills {1} of the "{0} for
		// {1}" body format, so the body ends with " for 120".
		m.SetData(new Dictionary<string, string> { { "ID", "STN1" }, { "Price", "120" }, { "Amount", "500" }, { "OnceOnly", "0" } });
		stone.SetData(m);
		Assert.Equal("+500", stone.LblAmount.text);
		Assert.EndsWith(" for 120", stone.LblBody.text);
	}

	[Fact]
	public void ADragMovesItsTargetThroughATween() {
		var drag = Add<uTools.uDragObject>();
		// OnDrag moves by the event's delta through a tween, so the position only lands on (12,
		// -4, 0) after time passes.
		drag.OnDrag(new PointerEventData { delta = new Vector2(12, -4) });
		Run(0.1f);
		Assert.Equal(new Vector3(12, -4, 0), drag.transform.localPosition);

		var handle = Add<uTools.uDragObject>("handle");
		// With target set, the drag moves the target window and leaves the handle at the origin.
		handle.target = (RectTransform)new GameObject("window").transform;
		handle.OnDrag(new PointerEventData { delta = new Vector2(5, 7) });
		Run(0.1f);
		Assert.Equal(new Vector3(5, 7, 0), handle.target.localPosition);
		Assert.Equal(new Vector3(0, 0, 0), handle.transform.localPosition);
	}

	[Fact]
	public void ThePlayMakerActionsRunInTheirState() {
		var go = new GameObject("actor");
		var arm = new GameObject("arm");
		arm.transform.SetParent(go.transform, false);
		var anim = go.AddComponent<Animation>();
		anim.AddClip(new AnimationClip(), "wave");
		var body = go.AddComponent<Rigidbody>();
		var fsm = go.AddComponent<PlayMakerFSM>();
		var mix = new AddMixingTransform { gameObject = new FsmOwnerDefault(), animationName = "wave", transform = "arm", recursive = true };
		var wakeAll = new WakeAllRigidBodies { everyFrame = true };
		// Idle goes to Mix on GO, and Mix goes to Wake on FINISHED. Mix holds the mixing action
		// and Wake holds the every-frame wake action.
		fsm.Fsm.AddState("Idle", null, ("GO", "Mix"));
		fsm.Fsm.AddState("Mix", null, ("FINISHED", "Wake")).Actions.Add(mix);
		fsm.Fsm.AddState("Wake").Actions.Add(wakeAll);
		Engine.Step();
		// The GO event runs Mix at once: its action adds arm as a mixing transform of wave and
		// finishes, so the machine is already in Wake when Event returns.
		fsm.Fsm.Event("GO");
		Assert.Equal(arm.transform, anim["wave"].MixingTransforms.Single().mix);
		Assert.Equal("Wake", fsm.ActiveStateName);
		// Because everyFrame is set, the wake action runs on each step and never reports Finished.
		// A sleeping body is awake again after one step.
		body.Sleep();
		Engine.Step();
		Assert.False(body.IsSleeping());
		Assert.False(wakeAll.Finished);

		var single = new WakeUp { gameObject = new FsmOwnerDefault() };
		fsm.Fsm.AddState("One").Actions.Add(single);
		// The global transition reaches One from any state, and its WakeUp acts on entry with no
		// step needed.
		fsm.Fsm.AddGlobalTransition("ONE", "One");
		body.Sleep();
		fsm.Fsm.Event("ONE");
		Assert.False(body.IsSleeping());
	}

	[Fact]
	public void TheCaptureCapabilitiesResponseReadsAndDisposesItsHandle() {
		// A zero pointer gives no response object.
		Assert.Null(GetCaptureCapabilitiesResponse.FromPointer(IntPtr.Zero));
		// A VALID status succeeds and carries data, while ERROR_TIMEOUT fails and GetData returns
		// null.
		var ok = GetCaptureCapabilitiesResponse.FromPointer(VideoManager.VideoManager_GetCaptureCapabilitiesResponse_New(CommonErrorStatus.ResponseStatus.VALID));
		Assert.True(ok.RequestSucceeded());
		Assert.NotNull(ok.GetData());
		ok.Dispose();
		var failed = GetCaptureCapabilitiesResponse.FromPointer(VideoManager.VideoManager_GetCaptureCapabilitiesResponse_New(CommonErrorStatus.ResponseStatus.ERROR_TIMEOUT));
		Assert.False(failed.RequestSucceeded());
		Assert.Null(failed.GetData());
	}

	[Fact]
	public void AnAdminsLogViewerHoldsTheStartsLines() {
		using (var run = new GameRun()) {
			// Before the save is marked as admin, the start screen has no GOReporter line.
			Assert.DoesNotContain("GOReporter", run.Play("ControllerTitle.OnClickGameStart"));
			var save = System.Text.Json.Nodes.JsonNode.Parse(run.Pref("UqgwrrCj"));
			save["StrSet"].AsArray().Add("IsAdmin");
			run.SetPref("UqgwrrCj", save.ToJsonString());
			var screen = run.Play("ControllerTitle.OnClickGameStart");
			// Splitting on "  log: " yields one more part than there are log lines: 3 lines give 4
			// parts and an expected count of 3. The reporter must hold every log line of the
			// start.
			Assert.Contains("Managers/DeployManager/GOReporter: " + (screen.Split("  log: ").Length - 1) + " log lines", screen);
		}
	}

	[Fact]
	public void TheEditorTestLogsItsLine() {
		var test = Add<talrevex_test>();
		// After two steps, Engine.Log holds exactly one matching line and Go has been reset to
		// false, so the work runs once per Go.
		test.Go = true;
		Engine.Step();
		Engine.Step();
		Assert.Single(Engine.Log, l => l == "testaaa: bbb");
		Assert.False(test.Go);
	}
}
