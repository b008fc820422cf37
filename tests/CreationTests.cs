// Character creation: the cost is charged and the run starts; too few soulstones refuse.
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class CreationTests {
	const string Save = "UqgwrrCj";

	/// <summary>
	/// Each call reads playerprefs.json afresh, so the reread after the second run sees the save
	/// that run wrote.
	/// </summary>
	static JsonObject SaveOf(GameRun run) { return JsonNode.Parse(run.Pref(Save)).AsObject(); }

	[Fact]
	public void CreatingACharacterChargesItsCostAndOpensTheMainSceneWithIt() {
		using (var run = new GameRun()) {
			// The first start only creates the save. Its soulstone gain is then set to 100 so that
			// the next run can pay for the character.
			run.Play("ControllerTitle.OnClickGameStart");
			var save = SaveOf(run);
			save["Soulstone"]["gain"] = 100;
			run.SetPref(Save, save.ToJsonString());

			// The Fire Bomb (20 soulstones) is taken along.
			var screen = run.Play("ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog",
				"ControllerTown.OnClickOpenCharaCreation", "pick CharaCreationManager.DDConsumable 2",
				"type CharaCreationManager.IPFName Tess", "CharaCreationManager.OnClickConfirmChara");
			// The save charges by raising used, so the 100 gained less the 20 used shows as 80,
			// wrapped in a red color tag.
			Assert.Contains("SOULSTONE/LblBody: <color=#F00>80</color>", screen);
			Assert.Contains("[scene main]", screen);

			save = SaveOf(run);
			Assert.Equal(20, (double)save["Soulstone"]["used"]);
			var chara = save["Charas"].AsArray().Single();
			Assert.Equal("Tess", (string)chara["ByName"]);
			Assert.Equal("JOB00001", (string)chara["JobID"]);
			Assert.Contains("SKL00202", chara["CharaBattler"]["Skills"].AsArray().Select(s => (string)s["SkillID"]));
		}
	}

	[Fact]
	public void TooFewSoulstonesRefuseTheCharacter() {
		using (var run = new GameRun()) {
			// No soulstones are planted here, so the fresh save's own balance must fall short of
			// the cost of consumable option 1.
			var screen = run.Play("ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog",
				"ControllerTown.OnClickOpenCharaCreation", "pick CharaCreationManager.DDConsumable 1",
				"CharaCreationManager.OnClickConfirmChara");
			Assert.Contains("LblBody: Not enough soulstones.", screen);
			Assert.DoesNotContain("[scene main]", screen);
			var save = SaveOf(run);
			// A refused creation leaves the save as it was: no character is added and used stays
			// at 0.
			Assert.Empty(save["Charas"].AsArray());
			Assert.Equal(0, (double)save["Soulstone"]["used"]);
		}
	}
}
