using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;

// Transfer by ID and password, Play Games link and unlink, save to the web by hand.
// A second device is the same home with its PlayerPrefs file removed (the server rows stay).
public class AccountTests {
	const string Start = "ControllerTitle.OnClickGameStart";
	const string Close = "PrefabDialogManager.CloseDialog";
	const string Yes = "ConfirmManager.CloseDialog true";
	const string Save = "UqgwrrCj";
	const string Id = "j4qCzMCql2x5UWd9";
	const string PlatformRow = "platform:Android:g-local-1";

	static void NewDevice(GameRun run) { File.Delete(Path.Combine(run.Home, "playerprefs.json")); }

	static JsonObject Stock(GameRun run) { return run.ServerRows()["stock"]["b2rpg2-stock"].AsObject(); }

	// Player A with 500 soulstones, whose start puts its sections on the server; returns its ID and password.
	static string[] PlayerA(GameRun run) {
		run.Play(Start);
		var save = JsonNode.Parse(run.Pref(Save));
		save["Soulstone"]["gain"] = 500;
		run.SetPref(Save, save.ToJsonString());
		run.Play(Start);
		return new[] { run.Pref(Id), run.Pref("UserPS") };
	}

	// A transfer of player A typed on the title; before it, a start and a restart back to the title
	// (so the text table is loaded).
	static object[] Transfer(string[] a, params string[] after) {
		return new object[] { Start, Close, "ControllerTown.OnClickRestartGame", "type ServerLoginManager.IPFUserID " + a[0],
			"type ServerLoginManager.IPFUserPS " + a[1], "ServerLoginManager.OnClickLogin", Yes }.Concat(after).ToArray();
	}

	[Fact]
	public void ATransferByIdAndPasswordBringsPlayerAToANewDevice() {
		using (var run = new GameRun()) {
			var a = PlayerA(run);
			NewDevice(run);
			var screen = run.Play(Transfer(a, Yes, "DialogManager.CloseDialog", Start));
			Assert.Contains("LblBody: Login complete.", screen);
			Assert.Contains("Header/SOULSTONE/LblBody: 500", screen);
			Assert.Equal(a[0], run.Pref(Id));
			Assert.NotNull(Stock(run)[a[0] + ":moved:" + a[1]]);
		}
	}

	[Fact]
	public void ASecondTransferWithinTheMoveDelayIsRefused() {
		using (var run = new GameRun()) {
			var a = PlayerA(run);
			NewDevice(run);
			run.Play(Transfer(a, Yes));
			Assert.Equal(a[0], run.Pref(Id));
			NewDevice(run);
			var screen = run.Play(Transfer(a));
			Assert.Contains("This data was moved recently.", screen);
			Assert.NotEqual(a[0], run.Pref(Id));
		}
	}

	[Fact]
	public void PlayGamesLinkUnlinkAndARestoreOnANewDevice() {
		using (var run = new GameRun()) {
			var screen = run.Play(Start, Close, "PlatformLoginManager.OnClickPlatform", Yes, "DialogManager.CloseDialog");
			var a = run.Pref(Id);
			Assert.Contains("PlatformLogin/LblBtn: Unlink Google Play Games", screen);
			Assert.Equal(a, (string)Stock(run)[PlatformRow]["poster"]);
			screen = run.Play(Start, Close, "PlatformLoginManager.OnClickPlatform", Yes, "DialogManager.CloseDialog",
				"ControllerTown.OpenOption", "UserOptionManager.OnClickConnectPlatform", Yes);
			Assert.Contains("The link with Google Play Games has been removed.", screen);
			Assert.Contains("Account/LblLinked: Linked with Google Play Games", screen);
			Assert.Equal(a, (string)Stock(run)[PlatformRow]["poster"]);
			// Another device links the same Play Games account and takes player A's data.
			var deploy = Path.Combine(run.Home, "server", "config", "Deploy.json");
			run.SetServerConfig("Deploy.json", File.ReadAllText(deploy).Replace("\"DataMoveDelaySec\": 7200", "\"DataMoveDelaySec\": 0"));
			NewDevice(run);
			screen = run.Play(Start, Close, "PlatformLoginManager.OnClickPlatform", Yes, "ConfirmManager.CloseDialog true");
			Assert.Contains("New: " + a, screen);
			Assert.Equal(a, run.Pref(Id));
			Assert.Equal(a, (string)JsonNode.Parse(run.Pref(Save))["UserID"]);
			// The link names an account with no data on the server: the device keeps its own, unlinked.
			NewDevice(run);
			var rows = run.ServerRows();
			rows["stock"]["b2rpg2-stock"][PlatformRow]["poster"] = "NODATA01";
			run.SetServerRows(rows);
			screen = run.Play(Start, Close, "PlatformLoginManager.OnClickPlatform", Yes, "ConfirmManager.CloseDialog true");
			Assert.Contains("Error code: TTL-PLT-103", screen);
			Assert.NotEqual("NODATA01", run.Pref(Id));
			Assert.Equal(0, (int)run.Prefs()["ints"]["PlatformLogin"]);
		}
	}

	[Fact]
	public void ALinkedDeviceRestartsSignedInAndStaysLinked() {
		using (var run = new GameRun()) {
			run.Play(Start, Close, "PlatformLoginManager.OnClickPlatform", Yes);
			// Another device removes the link while this one is in the town; after a restart this one
			// links again.
			var unlink = "{\"b2rpg2-stock\":{\"del\":[{\"open_key\":\"" + PlatformRow + "\"}]}}";
			var screen = run.Play(Start, (Action)(() => new HttpClient().PostAsync("http://127.0.0.1:" + run.Port + "/stock/post/",
				new StringContent(unlink)).Result.Dispose()), "ControllerTown.OnClickRestartGame", Start);
			Assert.Contains("Account/LblLinked: Linked with Google Play Games", screen);
			Assert.Null(Stock(run)["platform:Android:0"]);
			Assert.Equal(run.Pref(Id), (string)Stock(run)[PlatformRow]?["poster"]);
		}
	}

	[Fact]
	public void ALinkedDeviceTakesTheLinkedAccountOnceAccepted() {
		using (var run = new GameRun()) {
			var a = PlayerA(run);
			run.Play(Start, Close, "PlatformLoginManager.OnClickPlatform", Yes);
			// Another device, linked to the same Play Games user.
			File.WriteAllText(Path.Combine(run.Home, "playerprefs.json"), "{\"ints\":{\"PlatformLogin\":1}}");
			Assert.Contains("Header/SOULSTONE/LblBody: 500", run.Play(Start, Yes));
			Assert.Equal(a[0], run.Pref(Id));
			var screen = run.Play(Start);
			Assert.DoesNotContain("Replace the data", screen);
			Assert.Contains("Header/SOULSTONE/LblBody: 500", screen);
		}
	}

	[Fact]
	public void SaveToTheWebByHandPutsTheSectionsOnTheServer() {
		using (var run = new GameRun()) {
			// The option's toggle is saved on the device only; the save by hand takes it to the server.
			var screen = run.Play(Start, Close, "ControllerTown.OpenOption", "pick UserOptionManager.TglVive true", "UserOptionManager.SetDataToUser",
				"OptionDialogManager.CloseDialog", "NeedToSaveWebManager.OnClickSave");
			Assert.Contains("Your data has been saved to the server.", screen);
			var sset = (string)Stock(run)[run.Pref(Id) + ":sset:" + run.Pref("UserPS")]["body"];
			Assert.Contains("Vive", sset);
		}
	}
}
