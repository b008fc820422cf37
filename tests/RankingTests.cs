/*
 * These tests seed the server's "score" table through PostRows, then open the ranking screen and
 * check the order, the per-job filter and the offline alert. Each row's detail is a JSON string of
 * the run's corpse, and the list shows name, job, level and floor from it.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class RankingTests {
	const string Start = "ControllerTitle.OnClickGameStart";

	/// <summary>
	/// Level is fixed at 3 and every row has the same updated time, so only name, job, floor and
	/// score set the rows apart.
	/// </summary>
	static JsonObject Row(string category, string key, string name, string job, int floor, double score) {
		var corpse = new JsonObject { ["Battler"] = new JsonObject { ["JobID"] = job, ["ByName"] = name, ["Level"] = 3 }, ["CurrentFloor"] = floor };
		return new JsonObject { ["openkey"] = key, ["category"] = category, ["poster"] = "P" + key, ["score"] = score, ["search"] = "score",
			["detail"] = corpse.ToJsonString(), ["updated"] = "2025/01/01 00:00:00" };
	}

	/// Two runs that ended, as the stand-in keeps them: the total ranking and each job's.
	static void PostRows(GameRun run) {
		// One play comes before ServerRows is read. The whole "score" table is then replaced: Bob
		// (420, JOB00002) and Alice (150, JOB00001) go into the total category, and each also goes
		// into their own job's category.
		run.Play(Start);
		var rows = run.ServerRows();
		rows["score"] = new JsonObject {
			["Score-v1.0.0"] = new JsonObject { ["a"] = Row("Score-v1.0.0", "a", "Alice", "JOB00001", 6, 150), ["b"] = Row("Score-v1.0.0", "b", "Bob", "JOB00002", 9, 420) },
			["Score-v1.0.0-JOB00001"] = new JsonObject { ["a"] = Row("Score-v1.0.0-JOB00001", "a", "Alice", "JOB00001", 6, 150) },
			["Score-v1.0.0-JOB00002"] = new JsonObject { ["b"] = Row("Score-v1.0.0-JOB00002", "b", "Bob", "JOB00002", 9, 420) },
		};
		run.SetServerRows(rows);
	}

	[Fact]
	public void TheTotalRankingShowsTheHigherScoreFirst() {
		using (var run = new GameRun()) {
			PostRows(run);
			var screen = run.Play(Start, "ControllerTown.OnClickOpenRanking");
			var bob = screen.IndexOf("RankList/GridList/GridSelectCharaRow(Clone)/LblName: #1 Bob (Mage Lv3)");
			var alice = screen.IndexOf("RankList/GridList/GridSelectCharaRow(Clone)/LblName#2: #2 Alice (Warrior Lv3)");
			Assert.True(bob >= 0 && alice > bob, screen);
			Assert.Contains("F9 score 420", screen);
		}
	}

	[Fact]
	public void AJobsCategoryShowsOnlyThatJobsRun() {
		using (var run = new GameRun()) {
			PostRows(run);
			var list = run.Play(Start, "ControllerTown.OnClickOpenRanking", "RankingManager.OnOpenSelectCategory");
			// Finds the Warrior row's index in the category list. The pattern needs the "#n"
			// suffix, so if Warrior were the unnumbered first row, n would be empty.
			var n = Regex.Match(list, @"CategoryList/GridList/GridAnyDictRow\(Clone\)/LblTitle#(\d+): Warrior").Groups[1].Value;
			var screen = run.Play(Start, "ControllerTown.OnClickOpenRanking", "RankingManager.OnOpenSelectCategory", "GridAnyDictRow#" + n + ".OnClickEvent");
			var shown = screen.Substring(screen.IndexOf("> GridAnyDictRow#"));
			Assert.Contains("RankingManager/LblName: Warrior", shown);
			Assert.Contains("GridSelectCharaRow(Clone)/LblName: #1 Alice (Warrior Lv3)", shown);
			Assert.Contains("- ControllerTown/Rotater/PanelRanking/RankList/GridList/GridSelectCharaRow(Clone)/LblName#2", shown);
			Assert.DoesNotContain("Bob", shown);
		}
	}

	[Fact]
	public void OfflineTheRankingRefusesWithItsAlert() {
		using (var run = new GameRun()) {
			PostRows(run);
			run.Env["GAME_OFFLINE"] = "1";
			// With GAME_OFFLINE set, a confirm dialog follows the start and is answered yes before
			// the ranking is tapped.
			var screen = run.Play(Start, "ConfirmManager.CloseDialog true", "ControllerTown.OnClickOpenRanking");
			var shown = screen.Substring(screen.IndexOf("> ControllerTown.OnClickOpenRanking"));
			Assert.Contains("DialogManager/GOPanel/LblBody: The ranking needs a connection to the server.", shown);
			Assert.DoesNotContain("PanelRanking", shown);
		}
	}
}
