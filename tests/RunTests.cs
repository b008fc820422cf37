// A run in the main scene: a won battle and its rewards, a defeat ending the run, an escape,
// a floor cleared, a roamer (an earlier run's corpse), a run taken up again (also after a kill), legendary arm
// finds, a season boss room after its season, and the damage and cooldown rules. Each test plays on its own copy of data/ (the
// rooms: always an enemy; the enemies as the test needs them).
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class RunTests {
	static readonly string[] NewCharacter = { "ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog",
		"ControllerTown.OnClickOpenCharaCreation", "CharaCreationManager.OnClickConfirmChara" };
	const string Enter = "RoomProgressManager.OnClickSelectNextRoom 0", Slash = "GridUsableSkillRow#1.OnClickEvent";

	/// data/ copied into the run's home: every room holds an enemy, only the Slime (HP 10, slain by
	/// one Slash) comes, no boss (bossAfter rooms for one), Slash has no cooldown; then the test's edits.
	static GameRun Run(int bossAfter = 1000, params (string table, string id, string col, string value)[] edits) {
		var run = new GameRun();
		var master = run.CopyData();
		var gv = Path.Combine(master, "NewestGameVariables.json");
		var v = JsonNode.Parse(File.ReadAllText(gv));
		v["DefaultEnemyAppearRate"] = 10000; v["RiskyEnemyAppearRate"] = 0; v["RoomStateRandomAppearRate"] = 0;
		v["OriginalCaptureRate"] = 0; v["ForceToBossRoomNum"] = bossAfter; v["DungeonRoamerRate"] = 0;
		File.WriteAllText(gv, v.ToJsonString());
		foreach (var e in new[] { ("enemy", "ENE00001", "HP", "10"), ("enemy", "ENE00002", "Rank", "99"), ("enemy", "ENR00001", "Rank", "99"),
			("skill", "SKL00001", "Cooldown", "0") }.Concat(edits))
			GameRun.SetCell(Path.Combine(master, e.Item1 + ".json"), e.Item2, e.Item3, e.Item4);
		return run;
	}

	static string[] Taps(params object[] parts) {
		return parts.SelectMany(p => p is string s ? new[] { s } : (string[])p).ToArray();
	}

	/// The printed screen from the n-th "screen" tap to the next.
	static string Shot(string screen, int n) {
		var parts = screen.Split("> screen");
		return parts[n].Split("\n> ")[0];
	}

	[Fact]
	public void AWonBattleGivesExpFoDAndScoreAndLevelsUp() {
		using (var run = Run()) {
			var screen = run.Play(Taps(NewCharacter, Enter, "screen", Slash, "screen", Enter, Slash, Enter, Slash, Enter, Slash, Enter, "screen"));
			var battle = Shot(screen, 1);
			Assert.Contains("EnemyBattlerVisual/LblName: Slime Lv1", battle);
			Assert.Contains("PlayerBattlerVisual/LblHP: HP 120/120 EXP 0/100", battle);
			var won = Shot(screen, 2);
			Assert.Contains("LblCurrent: Here", won);
			Assert.Contains("SCORE/LblBody: <color=#FFF>10</color>", won);
			Assert.Contains("FLAGOFDEATH/LblBody: 1", won);
			// Four Slimes give 104 to 140 EXP: level 2, with 40 score and 4 FoD.
			var later = Shot(screen, 3);
			Assert.Matches("PlayerBattlerVisual/LblName: \\S+ Lv2", later);
			Assert.Matches("EXP 1[0-4][0-9]/300", later);
			Assert.Contains("SCORE/LblBody: <color=#FFF>40</color>", later);
			Assert.Contains("FLAGOFDEATH/LblBody: 4", later);
		}
	}

	[Fact]
	public void ADefeatEndsTheRunAndTheCorpseRoamsForOthers() {
		using (var run = Run(edits: new[] { ("enemy", "ENE00001", "HP", "100"), ("enemy", "ENE00001", "MiscState", "[\"STR,500\"]") })) {
			var prefs = Path.Combine(run.Home, "playerprefs.json");
			File.WriteAllText(prefs, "{\"ints\":{\"PlatformLogin\":1}}");
			var screen = run.Play(Taps(NewCharacter, Enter, Slash, "screen", "DialogManager.CloseDialog"));
			Assert.Contains("fell on 1F. Score 0. The run is over.", Shot(screen, 1));
			Assert.Contains("[scene town]", screen.Substring(screen.LastIndexOf("> DialogManager.CloseDialog")));
			Assert.Empty(JsonNode.Parse(run.Pref("UqgwrrCj"))["Charas"].AsArray());
			var rows = run.ServerRows()["score"];
			Assert.Contains("JOB00001", rows["Score-v1.0.0"].ToJsonString());
			Assert.NotNull(rows["Score-v1.0.0-JOB00001"]);
			var dead = System.Text.RegularExpressions.Regex.Match(screen, "(\\S+) fell on 1F").Groups[1].Value;
			// A new device on the same server: every enemy is a roamer, and Slash (Power 10) fells it at once.
			File.Delete(prefs);
			var master = Path.Combine(run.Home, "data", "master");
			var gv = Path.Combine(master, "NewestGameVariables.json");
			File.WriteAllText(gv, File.ReadAllText(gv).Replace("\"DungeonRoamerRate\":0", "\"DungeonRoamerRate\":100"));
			GameRun.SetCell(Path.Combine(master, "skill.json"), "SKL00001", "DataJson", "[{\"Type\": \"Attack\", \"Power\": \"10\", \"Relate\": \"STR\"}]");
			screen = run.Play(Taps(NewCharacter, "screen", Enter, "screen", Slash, "screen"));
			Assert.Contains("Type0/LblName: Corpse", Shot(screen, 1));
			Assert.Contains("EnemyBattlerVisual/LblName: " + dead + " Lv1", Shot(screen, 2));
			Assert.Contains("EnemyBattlerVisual/LblHP: HP 120/120", Shot(screen, 2));
			// A win: 1 FoD for the floor and GainFoDByVersus (5) for the roamer.
			Assert.Contains("FLAGOFDEATH/LblBody: 6", Shot(screen, 3));
		}
	}

	[Fact]
	public void TappingACharacterInARunTakesItUpAgain() {
		using (var run = Run()) {
			run.Play(Taps(NewCharacter, Enter, Slash));
			var screen = run.Play("ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog", "GridSelectCharaRow.OnClickEvent");
			var resumed = screen.Substring(screen.LastIndexOf("> GridSelectCharaRow.OnClickEvent"));
			Assert.Contains("[scene main]", resumed);
			Assert.Contains("LblCurrent: Here", resumed);
			Assert.Contains("SCORE/LblBody: <color=#FFF>10</color>", resumed);
		}
	}

	[Fact]
	public void AnEscapeEndsTheBattleWithoutRewardsAndCutsTheScoreByATenth() {
		using (var run = Run()) {
			// Warrior: Slash, First Aid, then the escape row.
			var screen = run.Play(Taps(NewCharacter, Enter, Slash, Enter, "screen", "GridUsableSkillRow#3.OnClickEvent", "screen"));
			Assert.Contains("RunawaySkillList/GridList/GridUsableSkillRow(Clone)/LblName: Escape", Shot(screen, 1));
			var after = Shot(screen, 2);
			Assert.Contains("LblCurrent: Here", after);
			Assert.Contains("SCORE/LblBody: <color=#FFF>9</color>", after);
			Assert.Contains("FLAGOFDEATH/LblBody: 1", after);
		}
	}

	[Fact]
	public void BeatingTheFloorBossClearsTheFloor() {
		using (var run = Run(bossAfter: 1, edits: new[] { ("enemy", "ENE00003", "HP", "1") })) {
			var screen = run.Play(Taps(NewCharacter, "screen", Enter, "screen", Slash, "screen", "wait 4", "screen"));
			Assert.Contains("Type0/LblName: Boss", Shot(screen, 1));
			Assert.Contains("EnemyBattlerVisual/LblName: Ogre Lv5", Shot(screen, 2));
			Assert.DoesNotContain("RunawaySkillList/GridList/GridUsableSkillRow(Clone)/LblName", Shot(screen, 2));
			var cleared = Shot(screen, 3);
			Assert.Contains("FLOOR/LblBody: <color=#FFF>2F</color>", cleared);
			// Level 5 × 10 × 10 for a boss. The levels gained teach a skill, then the boss leaves its gear.
			Assert.Contains("SCORE/LblBody: <color=#FFF>500</color>", cleared);
			Assert.Contains("ToastManager/GOPanel/LblBody: Learned ", cleared);
			Assert.Contains("ToastManager/GOPanel/LblBody: New equipment: ", Shot(screen, 4));
		}
	}

	[Fact]
	public void DamageAndCooldowns() {
		// On a device whose numbers take a decimal comma; the table writes the Slime's HP as 100.0 and its STR as 1.0.
		using (var run = Run(edits: new[] { ("enemy", "ENE00001", "HP", "100.0"), ("enemy", "ENE00001", "MiscState", "[\"STR,1.0\"]") })) {
			run.Env["LC_ALL"] = "de_DE.UTF-8";
			var aid = "GridUsableSkillRow#2.OnClickEvent";
			var screen = run.Play(Taps(NewCharacter, Enter, Slash, "screen", aid, "screen", aid, "screen"));
			// Slash: Power 1 × (10 + STR 5) = 15; the Slime's Slash: 1 × (10 + STR 1) = 11.
			var hit = Shot(screen, 1);
			Assert.Contains("EnemyBattlerVisual/LblHP: HP 85/100", hit);
			Assert.Contains("PlayerBattlerVisual/LblHP: HP 109/120", hit);
			// First Aid (Power 1 × (10 + PIE 2) = 12, cooldown 3) heals and cools down for 3 turns.
			var healed = Shot(screen, 2);
			Assert.Contains("PlayerBattlerVisual/LblHP: HP 109/120", healed);
			Assert.Contains("SkillList/GridList/GridUsableSkillRow(Clone)/LblCooldown: 3", healed);
			Assert.Contains("This skill is cooling down.", Shot(screen, 3));
		}
	}

	[Fact]
	public void EndedRunsCountInTheJobStatisticsAndGainedSkillsOpenInTheDictionary() {
		using (var run = Run(bossAfter: 1, edits: new[] { ("enemy", "ENE00003", "HP", "1"), ("enemy", "ENE00001", "HP", "100"), ("enemy", "ENE00001", "MiscState", "[\"STR,500\"]") })) {
			// Run 1: the boss (a skill learned, 500 score), then a Slime on 2F fells the Warrior; run 2 falls at once with 0.
			var screen = run.Play(Taps(NewCharacter, Enter, Slash, "wait 4", "RoomProgressManager.OnClickSelectNextRoom 1", Slash, "DialogManager.CloseDialog",
				"ControllerTown.OnClickOpenCharaCreation", "CharaCreationManager.OnClickConfirmChara", "RoomProgressManager.OnClickSelectNextRoom 1", Slash,
				"DialogManager.CloseDialog", "ControllerTown.OnClickOpenAnalytics", "ControllerTown.OnClickOpenSkillDict"));
			Assert.Contains("GridCharaAnalyticsRow(Clone)/LblScore: 500", screen);
			Assert.Contains("GridCharaAnalyticsRow(Clone)/LblPlayed: 2", screen);
			var learned = System.Text.RegularExpressions.Regex.Match(screen, "LblBody: Learned (\\S+)").Groups[1].Value;
			Assert.Contains("GridAnyDictRow(Clone)/LblTitle: Slash", screen);
			Assert.Matches("GridAnyDictRow\\(Clone\\)/LblTitle#\\d+: " + learned + "\n", screen);
		}
	}

	[Fact]
	public void TheSeasonBossWaitsOnItsFloor() {
		using (var run = Run(bossAfter: 1, edits: new[] { ("enemy", "ENE00003", "HP", "1"), ("enemy", "ENE00002", "HP", "1"), ("season", "SEA00001", "BossID", "ENE00002") })) {
			var gv = Path.Combine(run.Home, "data", "master", "NewestGameVariables.json");
			var v = JsonNode.Parse(File.ReadAllText(gv));
			v["SeasonBossAppearFloorStartMin"] = 2; v["SeasonBossAppearFloorStartMax"] = 2; v["SeasonBossAppearRoomMin"] = 1; v["SeasonBossAppearRoomMax"] = 1;
			v["SeasonBossAppearFloorAddMin"] = 5; v["SeasonBossAppearFloorAddMax"] = 5;
			File.WriteAllText(gv, v.ToJsonString());
			var screen = run.Play(Taps(NewCharacter, "screen", Enter, Slash, "wait 4", "screen", Enter, "screen", Slash, "wait 4", "screen"));
			Assert.DoesNotContain("Season Boss", Shot(screen, 1));
			Assert.Contains("Type0/LblName: Season Boss", Shot(screen, 2));
			Assert.Contains("EnemyBattlerVisual/LblName: Cave Bat Lv2", Shot(screen, 3));
			// The kill sends the season boss some floors on.
			Assert.DoesNotContain("Season Boss", Shot(screen, 4));
			// A season boss floor passed without its room: the floor boss's kill (3F) sets it AddMin to AddMax floors on.
			var save = JsonNode.Parse(run.Pref("UqgwrrCj"));
			save["Charas"][0]["SeasonBossFloor"] = 1;
			run.SetPref("UqgwrrCj", save.ToJsonString());
			run.Play("ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog", "GridSelectCharaRow.OnClickEvent", Enter, Slash, "wait 4");
			Assert.Equal(8, (int)JsonNode.Parse(run.Pref("UqgwrrCj"))["Charas"][0]["SeasonBossFloor"]);
		}
	}

	[Fact]
	public void The25FBossClearsTheDungeonAndEvent55FollowsAfterAQuit() {
		// No equipment gives HP, so the HP an event adds shows alone.
		using (var run = Run(bossAfter: 1, edits: new[] { ("enemy", "ENE00003", "HP", "1"), ("effect", "EFR00001", "UseInEquip", "0") })) {
			run.Play(Taps(NewCharacter));
			var save = JsonNode.Parse(run.Pref("UqgwrrCj"));
			save["Charas"][0]["CurrentFloor"] = 25;
			save["Charas"][0]["CurrentRoom"] = null;
			run.SetPref("UqgwrrCj", save.ToJsonString());
			var screen = run.Play("ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog", "GridSelectCharaRow#1.OnClickEvent",
				Enter, "screen", Slash, "wait 4", "screen");
			Assert.Contains("EnemyBattlerVisual/LblName: Ogre Lv29", Shot(screen, 1));
			Assert.Contains("Dungeon-DG000000", run.Pref("UqgwrrCj"));
			var asked = Shot(screen, 2);
			Assert.Contains("ConfirmManager/GOPanel/LblBody: An altar stands where the foe fell.", asked);
			// Quit at the question, then taken up again, yes: HP +20 and a battle with a new enemy, not the slain boss.
			screen = run.Play("ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog", "GridSelectCharaRow#1.OnClickEvent",
				"ConfirmManager.CloseDialog true", "wait 4", "screen");
			var battle = Shot(screen, 1);
			Assert.Contains("EnemyBattlerVisual/LblName: Slime Lv26", battle);
			var maxHP = new System.Text.RegularExpressions.Regex("PlayerBattlerVisual/LblHP: HP \\d+/(\\d+)");
			Assert.Equal(int.Parse(maxHP.Match(asked).Groups[1].Value) + 20, int.Parse(maxHP.Match(battle).Groups[1].Value));
		}
	}

	[Fact]
	public void AncientboxFindsLegendaryArmsThatOpenInTheDictionary() {
		using (var run = Run(edits: new[] { ("job", "JOB00001", "MiscState", "[\"Ancientbox,1\"]") })) {
			var screen = run.Play(Taps(NewCharacter, Enter, Slash, "wait 4", Enter, Slash, "wait 4"));
			// One of each row: Dawn Blade and Moon Staff.
			Assert.Contains("ToastManager/GOPanel/LblBody: New equipment: STR +5, Luck +2", screen);
			Assert.Contains("ToastManager/GOPanel/LblBody: New equipment: INT +5", screen);
			screen = run.Play("ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog", "ControllerTown.OpenDictLegend");
			Assert.Contains("ListDicts/LblPercent: 100.00%", screen);
		}
	}

	[Fact]
	public void ASeasonBossRoomAfterItsSeasonIsAPlainBattle() {
		using (var run = Run(edits: new[] { ("season", "SEA00001", "EndAt", "2025/01/01 00:00:00") })) {
			run.Play(Taps(NewCharacter));
			var save = JsonNode.Parse(run.Pref("UqgwrrCj"));
			save["Charas"][0]["NextRooms"][0]["NewRoomEvents"][0]["RoomType"] = "seasonboss";
			run.SetPref("UqgwrrCj", save.ToJsonString());
			var screen = run.Play("ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog", "GridSelectCharaRow.OnClickEvent", "screen", Enter, "screen");
			Assert.Contains("Type0/LblName: Season Boss", Shot(screen, 1));
			Assert.Contains("EnemyBattlerVisual/LblName: Slime Lv1", Shot(screen, 2));
		}
	}
}
