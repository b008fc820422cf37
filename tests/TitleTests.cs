using System;
using System.Text.Json.Nodes;
using Xunit;

public class TitleTests {
	const string Start = "ControllerTitle.OnClickGameStart";
	const string Save = "UqgwrrCj";

	static string Span(DateTime from, DateTime to) {
		return "{\"from\":\"" + from.ToString("yyyy/MM/dd HH:mm:ss") + "\",\"to\":\"" + to.ToString("yyyy/MM/dd HH:mm:ss") + "\",\"enable\":1,\"maintenance\":0}";
	}

	[Fact]
	public void TheOnlineStartReachesTheTownWithTheSavedSoulstones() {
		using (var run = new GameRun()) {
			Assert.Contains("[scene town]", run.Play(Start));
			var save = JsonNode.Parse(run.Pref(Save));
			save["Soulstone"]["gain"] = 150;
			run.SetPref(Save, save.ToJsonString());
			var screen = run.Play(Start);
			Assert.Contains("[scene town]", screen);
			Assert.Contains("Header/SOULSTONE/LblBody: 150", screen);
		}
	}

	[Fact]
	public void OfflineTheStartAsksToConfirmAndReachesTheTown() {
		using (var run = new GameRun()) {
			run.Play(Start);
			run.Env["GAME_OFFLINE"] = "1";
			var screen = run.Play(Start, "ConfirmManager.CloseDialog true");
			Assert.Contains("Canvas/ConfirmManager/GOPanel: (open)", screen);
			Assert.Contains("[scene town]", screen);
		}
	}

	[Fact]
	public void APlayableSpanWithoutTheServerTimeShowsTheNewVersionDialogAndTheNextTapRetries() {
		using (var run = new GameRun()) {
			run.SetServerConfig("Playable.json", Span(DateTime.UtcNow.AddDays(-30), DateTime.UtcNow.AddDays(-1)));
			var screen = run.Play(Start,
				(Action)(() => run.SetServerConfig("Playable.json", Span(DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(30)))),
				Start);
			var refused = screen.IndexOf("DialogManager/GOPanel/LblBody: A new version is available. Please update the game.");
			Assert.True(refused > 0);
			Assert.Contains("DialogManager/GOPanel/LblOK: Close", screen);
			Assert.True(screen.IndexOf("[scene town]") > refused);
		}
	}

	[Fact]
	public void AnOldSaveIsMigratedAtTheInitScene() {
		using (var run = new GameRun()) {
			run.SetPref("VrDU6U0tEsKiCa38", "{\"UserID\":\"OLDUSER1\",\"Soulstone\":{\"paid\":0,\"gain\":77,\"used\":0},\"JobList\":[\"JOB00001\"]}");
			var screen = run.Play(Start);
			Assert.Equal("OLDUSER1", (string)JsonNode.Parse(run.Pref(Save))["UserID"]);
			Assert.Contains("Header/SOULSTONE/LblBody: 77", screen);
		}
	}
}
