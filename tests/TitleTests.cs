/*
 * Drives the title's start button in a full GameRun and checks where it leads: the town, an error
 * code, an offline confirm, a new-version notice or a save migration. Each test edits the run's
 * prefs, environment or server config between Play calls, and later calls see those edits.
 */
using System;
using System.Text.Json.Nodes;
using Xunit;

public class TitleTests {
	const string Start = "ControllerTitle.OnClickGameStart";
	const string Save = "UqgwrrCj";

	/// <summary>
	/// Builds a Playable.json span with yyyy/MM/dd HH:mm:ss timestamps, enable set to 1 and
	/// maintenance set to 0.
	/// </summary>
	static string Span(DateTime from, DateTime to) {
		return "{\"from\":\"" + from.ToString("yyyy/MM/dd HH:mm:ss") + "\",\"to\":\"" + to.ToString("yyyy/MM/dd HH:mm:ss") + "\",\"enable\":1,\"maintenance\":0}";
	}

	[Fact]
	public void TheOnlineStartReachesTheTownWithTheSavedSoulstonesAndStopsOnACorruptSave() {
		using (var run = new GameRun()) {
			Assert.Contains("[scene town]", run.Play(Start));
			var save = JsonNode.Parse(run.Pref(Save));
			// Raising the save's gained soulstones to 150 shows 150 in the header after the next
			// start.
			save["Soulstone"]["gain"] = 150;
			run.SetPref(Save, save.ToJsonString());
			var screen = run.Play(Start);
			Assert.Contains("[scene town]", screen);
			Assert.Contains("Header/SOULSTONE/LblBody: 150", screen);
			// A truncated save stops the start with TTL-USR-001 and is left in the prefs exactly
			// as it was.
			run.SetPref(Save, "{\"UserID\":");
			Assert.Contains("Error code: TTL-USR-001", run.Play(Start));
			Assert.Equal("{\"UserID\":", run.Pref(Save));
		}
	}

	[Fact]
	public void AServerThatAnswersWithAPageThatIsNotJsonShowsTheServerError() {
		// By the machine's name the web server answers its own error page (404, HTML); at the news
		// feed's address every request gets the feed (200, XML).
		foreach (var url in new[] { "http://localhost:{0}/", "http://127.0.0.1:{0}/rss?" }) {
			using (var run = new GameRun()) {
				// run.Port fills the {0} in each address.
				run.Env["GAME_SERVER_URL"] = string.Format(url, run.Port);
				Assert.Contains("Error code: TTL-SVR-002", run.Play(Start));
			}
		}
	}

	[Fact]
	public void OfflineTheStartAsksToConfirmAndReachesTheTown() {
		using (var run = new GameRun()) {
			run.Play(Start);
			// After a first online start, GAME_OFFLINE makes the start open the confirm panel, and
			// answering true goes on to the town.
			run.Env["GAME_OFFLINE"] = "1";
			var screen = run.Play(Start, "ConfirmManager.CloseDialog true");
			Assert.Contains("Canvas/ConfirmManager/GOPanel: (open)", screen);
			Assert.Contains("[scene town]", screen);
		}
	}

	[Fact]
	public void APlayableSpanWithoutTheServerTimeShowsTheNewVersionDialogAndTheNextTapRetries() {
		using (var run = new GameRun()) {
			// The first span ended yesterday, so the first tap shows the new-version dialog. The
			// Action swaps in a span around now between the taps, and the town must appear after
			// the refusal text.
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
	public void AnOldSaveIsMigratedAtTheInitSceneAndACorruptOneIsReported() {
		using (var run = new GameRun()) {
			// The older pref key holds an old-format save. The start copies its UserID into the
			// current save and shows its 77 soulstones.
			run.SetPref("VrDU6U0tEsKiCa38", "{\"UserID\":\"OLDUSER1\",\"Soulstone\":{\"paid\":0,\"gain\":77,\"used\":0},\"JobList\":[\"JOB00001\"]}");
			var screen = run.Play(Start);
			Assert.Equal("OLDUSER1", (string)JsonNode.Parse(run.Pref(Save))["UserID"]);
			Assert.Contains("Header/SOULSTONE/LblBody: 77", screen);
		}
		using (var run = new GameRun()) {
			// A truncated old save is reported in a dialog, but the start still reaches the town.
			run.SetPref("VrDU6U0tEsKiCa38", "{\"UserID\":");
			var screen = run.Play(Start);
			Assert.Contains("LblBody: Could not read the old save data.", screen);
			Assert.Contains("[scene town]", screen);
		}
	}
}
