// The town's actions: panels, chests, the amulet and food shop, options, restart and exit,
// notifications, the grand menu's buttons and the back key.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class TownActionTests {
	const string Start = "ControllerTitle.OnClickGameStart";

	/// A player who has started once (headlines and season news seen); edit changes the save.
	static GameRun Ready(Action<JsonObject> edit = null) {
		var run = new GameRun();
		run.Play(Start);
		// edit runs after the RecentNews value and the season-news key are set, so it can override
		// either before the save is stored.
		var save = JsonNode.Parse(run.Pref("UqgwrrCj")).AsObject();
		save["PossKeys"]["RecentNews"] = "12/31/2098 00:00:00";
		save["StrSet"].AsArray().Add("SeasonNews-SEA00001");
		edit?.Invoke(save);
		run.SetPref("UqgwrrCj", save.ToJsonString());
		return run;
	}

	static JsonObject Save(GameRun run) { return JsonNode.Parse(run.Pref("UqgwrrCj")).AsObject(); }

	/// <summary>
	/// Counts non-overlapping literal matches; Regex.Escape keeps characters such as [ or ( from
	/// acting as pattern syntax.
	/// </summary>
	static int Count(string screen, string text) { return Regex.Matches(screen, Regex.Escape(text)).Count; }

	[Fact]
	public void PanelsOpenAndOfflineOnesAreRefused() {
		using (var run = Ready()) {
			var screen = run.Play(Start, "ControllerTown.OnClickLab", "ControllerTown.OnClickOpenMenu", "ControllerTown.OpenOfficialWiki");
			Assert.Contains("Rotater/PanelLab: (open)", screen);
			Assert.Contains("- ControllerTown/Rotater/PanelLab", screen);
			// The wiki URL is expected on the run's own port.
			Assert.Contains("url: http://127.0.0.1:" + run.Port + "/wiki/", screen);
			// Offline, the confirm is accepted first. The shop and the ranking are each then
			// refused with a dialog, and the stones panel never opens.
			run.Env["GAME_OFFLINE"] = "1";
			screen = run.Play(Start, "ConfirmManager.CloseDialog true", "ControllerTown.OnClickOpenPurchaseStone", "DialogManager.CloseDialog",
				"ControllerTown.OnClickOpenRanking");
			Assert.Contains("LblBody: The shop needs a connection.", screen);
			Assert.Contains("LblBody: The ranking needs a connection", screen);
			Assert.DoesNotContain("PanelStones: (open)", screen);
		}
	}

	[Fact]
	public void TheAdChestGrantsAGiftAndWaitsFifteenMinutes() {
		using (var run = Ready()) {
			var screen = run.Play(Start, "ControllerTown.OnClickUnityAds", "ConfirmManager.CloseDialog true", "click ControllerTown/ReceiveDlg/BtnClose");
			Assert.Contains("LblBody: Watch an ad to open a bonus chest?", screen);
			Assert.Matches("ReceiveDlg/LblBody: (100 Soulstones|5 Golden Shards|50 Flags of Death)", screen);
			Assert.Contains("- ControllerTown/ReceiveDlg/LblBody", screen);
			Assert.Contains("- ControllerTown/Rotater/PanelCharas/BtnUnityAds/Text", screen);
			// ServerTime is read from the output and OpenAds from the save, both with the
			// invariant culture. Fifteen minutes is 900 s, and the 890 to 960 s range leaves slack
			// on both sides.
			var now = DateTime.Parse(Regex.Match(screen, "ServerTime is (.*)").Groups[1].Value.Trim(), CultureInfo.InvariantCulture);
			var open = DateTime.Parse((string)Save(run)["PossKeys"]["OpenAds"], CultureInfo.InvariantCulture);
			Assert.InRange((open - now).TotalSeconds, 890, 960);
		}
	}

	[Fact]
	public void TheBonusChestIsFreeOnceThenCostsShards() {
		// With one free ticket and 10 golden shards, the first open uses the ticket (1→0), the
		// second spends all 10 shards, and the third is refused.
		using (var run = Ready(s => { s["FreeVals"]["FreeChestPoss"] = new JsonObject { ["gain"] = 1, ["used"] = 0 }; s["GoldenShard"]["gain"] = 10; })) {
			// Only the Flags of Death reward is drawn, so no chest gives shards back.
			var master = run.CopyData();
			foreach (var id in new[] { "ADG00001", "ADG00002" }) GameRun.SetCell(System.IO.Path.Combine(master, "adsgift.json"), id, "Rank", "0");
			var screen = run.Play(Start, "ControllerTown.OnClickBonusChest", "ConfirmManager.CloseDialog true", "ReceiveDialogManager.OnClose",
				"ControllerTown.OnClickBonusChest", "ConfirmManager.CloseDialog true", "ReceiveDialogManager.OnClose", "ControllerTown.OnClickBonusChest");
			Assert.Contains("Free Chest Tickets: 1→0", screen);
			Assert.Contains("GOLDSHARD/LblBody: <color=#F00>0</color>", screen);
			Assert.Contains("LblBody: Not enough golden shards.", screen);
			Assert.Contains("ReceiveDlg/LblBody: 50 Flags of Death", screen);
			// The server's log table must show one BonusChest entry per opened chest, two in all.
			var logs = run.ServerRows()["stock"]["b2rpg2-log"].AsObject().Select(kv => (string)kv.Value["type"]);
			Assert.Equal(2, logs.Count(t => t == "BonusChest"));
		}
	}

	[Fact]
	public void AnAmuletAndAFoodAreBoughtForSoulstones() {
		// With 1000 soulstones, the amulet's 500 leaves 500 (shown in red). The food then leaves
		// 0, so it costs 500 as well, and a second amulet is refused.
		using (var run = Ready(s => s["Soulstone"]["gain"] = 1000)) {
			var screen = run.Play(Start, "ControllerTown.OnClickOpenPurchaseAmulet", "PurchaseInGameItemManager.OnClickPurchase",
				"ControllerTown.OnClickOpenPurchaseFood", "PurchaseInGameItemManager.OnClickPurchase",
				"ControllerTown.OnClickOpenPurchaseAmulet", "PurchaseInGameItemManager.OnClickPurchase");
			Assert.Contains("BuyInGameManager/LblHeader: Cost: 500 soulstones", screen);
			Assert.Contains("SOULSTONE/LblBody: <color=#F00>500</color>", screen);
			Assert.Contains("LblTitleBuyAmulet: You got the amulet", screen);
			Assert.Contains("LblTitleBuyAmulet: You got the contract", screen);
			Assert.Contains("LblBody: Not enough soulstones.", screen);
			Assert.Contains("SOULSTONE/LblBody: 0", screen);
			// Each bought kind is stored once in StrSet under its own prefix.
			var owned = Save(run)["StrSet"].AsArray().Select(k => (string)k).ToList();
			Assert.Single(owned, k => k.StartsWith("Amulet-"));
			Assert.Single(owned, k => k.StartsWith("Food-"));
		}
	}

	[Fact]
	public void OptionsAreShownAndStored() {
		using (var run = Ready()) {
			// Vibration on, sound effects at 0.5 and the second language entry are stored by
			// SetDataToUser. The confirm that follows is declined, and the option dialog is
			// reopened to read the values back.
			var screen = run.Play(Start, "ControllerTown.OpenOption", "pick UserOptionManager.TglVive true", "pick UserOptionManager.SESlider 0.5",
				"pick UserOptionManager.DDLang 1", "UserOptionManager.SetDataToUser", "ConfirmManager.CloseDialog false",
				"OptionDialogManager.CloseDialog", "ControllerTown.OpenOption");
			Assert.Contains("Manager/DDLang/Label: English", screen);
			Assert.Contains("ConfirmManager/GOPanel/LblOK: 再起動する", screen);
			// Only the output after the last OpenOption is checked, so the values shown come from
			// the stored options.
			var last = screen.Substring(screen.LastIndexOf("> ControllerTown.OpenOption"));
			Assert.Contains("Manager/TglVive: [x]", last);
			Assert.Contains("Manager/SESlider: 0.5", last);
			Assert.Contains("Manager/DDLang/Label: Japanese", last);
			Assert.Equal("Japanese", run.Pref("MY_LANG"));
			Assert.Contains("Vive", Save(run)["StrSet"].AsArray().Select(k => (string)k));
		}
	}

	[Fact]
	public void RestartReturnsToTheTitleAndExitQuits() {
		using (var run = Ready()) {
			var screen = run.Play(Start, "ControllerTown.OnClickOpenPurchaseAmulet", "ControllerTown.OnClickRestartGame", Start, "ControllerTown.OnClickExitGame");
			// Restart goes back through the init that logs DoInit, so two starts give two DoInit
			// lines and two town scenes; exit ends the output with (quit).
			Assert.Equal(2, Count(screen, "log: DoInit!"));
			Assert.Equal(2, Count(screen, "[scene town]"));
			Assert.EndsWith("(quit)", screen.Trim());
			Assert.DoesNotContain("Exception", screen);
		}
	}

	[Fact]
	public void PausingSchedulesFiveNoticesAndResumingClearsThem() {
		using (var run = Ready()) {
			var screen = run.Play(Start, "pause", "resume", "ControllerTown.OpenOption", "pick UserOptionManager.TglNotice false",
				"UserOptionManager.SetDataToUser", "pause");
			// The first pause schedules five notices, one of them 57600 s (16 hours) away, and
			// resume clears them. With notices turned off, the second pause adds none, so the
			// count stays at five.
			Assert.Equal(5, Count(screen, "notice in "));
			Assert.Contains("notice in 57600s: ", screen);
			Assert.Contains(": Your next adventurer is waiting.", screen);
			Assert.Contains("notices cleared", screen);
		}
	}

	[Fact]
	public void GrandMenuButtonsOpenTheirMenuAndTheLastThreeStayRecent() {
		using (var run = Ready()) {
			const string Menu = "click ControllerTown/GOGrandMenu/TFGrandMenu/";
			// Four menu clicks keep only the last three, newest first, so BtnLab drops out of
			// RecentMenu.
			var screen = run.Play(Start, "ControllerTown.OpenGrandMenu", Menu + "BtnLab", Menu + "BtnMissionDaily", Menu + "BtnShopMain", Menu + "BtnAnalytics");
			Assert.Contains("Rotater/PanelLab: (open)", screen);
			Assert.Contains("Rotater/PanelStatistics: (open)", screen);
			Assert.Equal("[\"BtnAnalytics\",\"BtnShopMain\",\"BtnMissionDaily\"]", run.Pref("RecentMenu"));
			// The next start rebuilds the recent buttons as clones from that pref, and a recent
			// button opens its panel just as the grand menu's own button does.
			screen = run.Play(Start, "ControllerTown.OpenGrandMenu", "click ControllerTown/GOGrandMenu/Recent/BtnMissionDaily(Clone)");
			Assert.Contains("GOGrandMenu/Recent/BtnAnalytics(Clone)/Text: Analytics", screen);
			Assert.DoesNotContain("Recent/BtnLab(Clone)", screen);
			Assert.Contains("Rotater/PanelMission: (open)", screen);
		}
	}

	[Fact]
	public void TheBackKeyClosesTheDialogOnTopFirst() {
		using (var run = Ready()) {
			var screen = run.Play(Start, "ControllerTown.OpenOption", "ControllerTown.OnClickOpenPurchaseAmulet",
				"PurchaseInGameItemManager.OnClickPurchase", "key Escape", "key Escape").Split("> key Escape");
			Assert.Contains("LblBody: Not enough soulstones.", screen[0]);
			Assert.Contains("- Canvas/DialogManager/GOPanel/LblBody", screen[1]);
			Assert.DoesNotContain("OptionDialog", screen[1]);
			Assert.Contains("- ControllerTown/OptionDialog/GODialog/Manager/DDLang/Label", screen[2]);
		}
	}
}
