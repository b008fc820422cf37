/*
 * These tests check the enemy and legendary dictionaries and the statistics screen by what they
 * print, using a save planted with met entries and counters. PlantSave must come after a first
 * start has created the save. It appends keys of the form Kind-ID to StrSet, which opens those
 * entries, and can swap in a whole Analytics object. Each later run starts from the edited prefs
 * and opens the screen under test.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class DictStatTests {
	const string Start = "ControllerTitle.OnClickGameStart";

	/// Starts once for a save, then changes it as a played run would have.
	static void PlantSave(GameRun run, string[] keys, string analytics) {
		// Without this start there is no save yet, so Pref would give null and the parse would
		// have nothing to edit.
		run.Play(Start);
		var save = JsonNode.Parse(run.Pref("UqgwrrCj"));
		foreach (var k in keys) save["StrSet"].AsArray().Add(k);
		// The Analytics object is replaced as a whole, not merged into the existing one, so any
		// counter left out is gone.
		if (analytics != null) save["Analytics"] = JsonNode.Parse(analytics);
		run.SetPref("UqgwrrCj", save.ToJsonString());
	}

	[Fact]
	public void TheDictionariesOpenWhatWasMetAndHideTheRest() {
		using (var run = new GameRun()) {
			PlantSave(run, new[] { "Enemy-ENE00002", "Legendary-LGA00001" }, null);
			// GridAnyDictRow#2 taps the second enemy row. The planted Enemy-ENE00002 opens that
			// row as Cave Bat, while the first row stays hidden as ????.
			var screen = run.Play(Start, "ControllerTown.OnClickOpenEnemyDict", "GridAnyDictRow#2.OnClickEvent",
				"DictVisualManager.CloseDialog", "ControllerTown.OpenDictLegend", "GridAnyDictRow.OnClickEvent");
			Assert.Contains("ListDicts/GridList/GridAnyDictRow(Clone)/LblTitle: ????", screen);
			Assert.Contains("ListDicts/GridList/GridAnyDictRow(Clone)/LblTitle#2: Cave Bat", screen);
			// With one enemy met, the percentage must be above zero and printed with two decimals.
			Assert.Matches(new Regex(@"ListDicts/LblPercent: [1-9]\d*\.\d\d%"), screen);
			// The doubled backslash is a literal backslash and n in the expected text, so the
			// screen prints the skill list's line break escaped.
			Assert.Contains("DictVisualManager/GOPanel/LblBody: Slash\\nStab", screen);
			Assert.Contains("ListDicts/GridList/GridAnyDictRow(Clone)/LblTitle: Dawn Blade", screen);
			Assert.Contains("EquipState/Rows/GridList/GridParamRow(Clone)/LblBody: STR +5", screen);
		}
	}

	[Fact]
	public void TheStatisticsShowTheCountersAndEachJob() {
		using (var run = new GameRun()) {
			var fresh = run.Play(Start, "ControllerTown.OnClickOpenAnalytics");
			// A fresh save has met none of the enemies, so the line reads 0 out of the total at
			// 0.0%. The KILLTOTAL row is expected to be absent until the save holds a value for
			// it.
			Assert.Matches(new Regex(@"COMPLETE_ENEMY_ALL/LblTarget: 0/\d+ \(0\.0%\)"), fresh);
			Assert.DoesNotContain("KILLTOTAL/LblTarget", fresh);
			// JobValues is keyed by job id. JOB00001 is expected to list as Warrior with a score
			// of 120 and 2 plays.
			PlantSave(run, new[] { "Enemy-ENE00001" }, "{\"Values\":{\"KILLTOTAL\":3,\"PLAYNUM\":2},\"JobValues\":{\"JOB00001\":{\"PLAYNUM\":2,\"SCORE\":120}},\"JobCleared\":{}}");
			var screen = run.Play(Start, "ControllerTown.OnClickOpenAnalytics");
			Assert.Contains("UserAnalyticsManager/KILLTOTAL/LblTarget: 3", screen);
			Assert.Contains("UserAnalyticsManager/PLAYNUM/LblTarget: 2", screen);
			Assert.Matches(new Regex(@"COMPLETE_ENEMY_ALL/LblTarget: 1/\d+"), screen);
			Assert.Contains("GridCharaAnalyticsRow(Clone)/LblName: Warrior", screen);
			Assert.Contains("GridCharaAnalyticsRow(Clone)/LblScore: 120", screen);
			Assert.Contains("GridCharaAnalyticsRow(Clone)/LblPlayed: 2", screen);
		}
	}
}
