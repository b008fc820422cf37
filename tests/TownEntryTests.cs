// The town entry: headlines, gifts and mission rewards, each once.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class TownEntryTests {
	const string Start = "ControllerTitle.OnClickGameStart", Restart = "ControllerTown.OnClickRestartGame";

	static int Count(string screen, string text) { return Regex.Matches(screen, Regex.Escape(text)).Count; }

	// After a first start: a player with one run, the season news seen; edit changes the rest.
	static void EditSave(GameRun run, Action<JsonObject> edit) {
		var save = JsonNode.Parse(run.Pref("UqgwrrCj")).AsObject();
		save["FreeVals"]["ChallengedCount"] = new JsonObject { ["gain"] = 1, ["used"] = 0 };
		save["StrSet"].AsArray().Add("SeasonNews-SEA00001");
		edit(save);
		run.SetPref("UqgwrrCj", save.ToJsonString());
	}

	[Fact]
	public void TheEntryGrantsEachGiftAndMissionRewardOnce() {
		using (var run = new GameRun()) {
			run.Play(Start, "PrefabDialogManager.CloseDialog");
			// The pref read here holds the user ID that the gifts below name as their poster.
			var uid = run.Pref("j4qCzMCql2x5UWd9");
			EditSave(run, save => {
				save["PossKeys"]["RecentNews"] = "12/31/2098 00:00:00";
				// MIS00002 is added to Missions.Dealing so the entry has a mission reward to
				// grant.
				save["Missions"]["Dealing"].AsArray().Add("MIS00002");
			});
			var rows = run.ServerRows();
			var gifts = new JsonObject();
			// Two Soulstone gifts, G1 worth 30 and G2 worth 12, are written into the server's Gift
			// scores. Each updated stamp ends in the key's digit, so G1's stamp is one second
			// earlier.
			foreach (var g in new[] { "G1:30", "G2:12" }) {
				var k = g.Split(':');
				var detail = new JsonObject { ["openkey"] = k[0], ["category"] = "Soulstone", ["content"] = k[1] };
				gifts[k[0]] = new JsonObject { ["openkey"] = k[0], ["category"] = "Gift", ["poster"] = uid, ["score"] = 0, ["detail"] = detail.ToJsonString(), ["updated"] = "2020/01/01 00:00:0" + k[0][1] };
			}
			rows["score"].AsObject()["Gift"] = gifts;
			run.SetServerRows(rows);

			// The two gifts give 30 + 12 = 42 soulstones, with the 12 shown in a receive dialog.
			// The mission completes once and brings the flags to 100.
			var screen = run.Play(Start, "ReceiveDialogManager.OnClose", "ReceiveDialogManager.OnClose", "DialogManager.CloseDialog",
				"ReceiveDialogManager.OnClose", Restart, Start, "screen");
			Assert.Contains("ReceiveDlg/LblBody: 12 Soulstones", screen);
			Assert.Contains("SOULSTONE/LblBody: 42", screen);
			Assert.Equal(1, Count(screen, "Mission complete"));
			Assert.Contains("FLAGOFDEATH/LblBody: 100", screen);
			// After the restart, the last screen shows the same totals, so nothing was granted
			// twice.
			var last = screen.Substring(screen.LastIndexOf("> screen"));
			Assert.Contains("SOULSTONE/LblBody: 42", last);
			Assert.Contains("FLAGOFDEATH/LblBody: 100", last);
		}
	}

	[Fact]
	public void EachHeadlineIsShownOnce() {
		using (var run = new GameRun()) {
			// Items 1 and 2 are dated one and two days ahead, written in RFC 1123 form ("r").
			var items = string.Concat(new[] { 1, 2 }.Select(i => "<item><title>Headline " + i + "</title><link>http://127.0.0.1:" + run.Port + "/news/" + i
				+ "</link><pubDate>" + DateTime.UtcNow.AddDays(i).ToString("r") + "</pubDate></item>"));
			// An item without a date is left out.
			items += "<item><title>Headline 3</title><link>http://127.0.0.1:" + run.Port + "/news/3</link></item>";
			run.SetServerConfig("rss.xml", "<rss version=\"2.0\"><channel><title>News</title>" + items + "</channel></rss>");
			run.Play(Start, "PrefabDialogManager.CloseDialog");
			EditSave(run, save => {});

			// Headline 1 is declined and headline 2 accepted, which opens news/2. Each headline
			// shows once, none shows after the restart, and Headline 2 appears in the news list.
			var screen = run.Play(Start, "ConfirmManager.CloseDialog false", "ConfirmManager.CloseDialog true", "ControllerTown.OpenNewsList",
				Restart, Start, "screen");
			Assert.Equal(1, Count(screen, "ConfirmManager/GOPanel/LblBody: Headline 1"));
			Assert.Equal(1, Count(screen, "ConfirmManager/GOPanel/LblBody: Headline 2"));
			Assert.Contains("url: http://127.0.0.1:" + run.Port + "/news/2", screen);
			Assert.Contains("NewsPrefabRowManager(Clone)/LblTitle: Headline 2", screen);
			Assert.DoesNotContain("Headline", screen.Substring(screen.LastIndexOf("> screen")));
			Assert.DoesNotContain("Headline 3", screen);
			// A feed that is not XML: the start goes on without headlines.
			run.SetServerConfig("rss.xml", "<html><body>Service unavailable");
			Assert.Contains("[scene town]", run.Play(Start));
		}
	}
}
