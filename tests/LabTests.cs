// The labs, from the start with a planted save: a remodel paid and kept, a part attached
// then detached, a part developed, and the refusal for too little FoD.
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class LabTests {
	/// <summary>
	/// This is the shared opening tap sequence of every lab test: start, close the dialog that
	/// follows, then open the lab.
	/// </summary>
	static readonly string[] ToLab = { "ControllerTitle.OnClickGameStart", "PrefabDialogManager.CloseDialog", "ControllerTown.OnClickLab" };

	// A device save with this FoD and these parts, 500 soulstones, the parts lab's notice already seen.
	static void Plant(GameRun run, double fod, string parts = "[]") {
		// The save is written before any start, so the first run loads it as it stands. The fod
		// value goes into FlagOfDeath.gain with used at 0, so each test reads the amount spent
		// back from used.
		run.SetPref("UqgwrrCj", "{\"UserID\":\"LabTest000000001\",\"Soulstone\":{\"paid\":0,\"gain\":500,\"used\":0},\"FlagOfDeath\":{\"gain\":" + fod +
			",\"used\":0},\"StrSet\":[\"UseNetwork\"],\"FreeVals\":{\"Lab2Tutorial\":{\"gain\":1,\"used\":0}},\"JobList\":[],\"PossLabParts\":" + parts + "}");
	}

	static JsonObject Save(GameRun run) { return JsonNode.Parse(run.Pref("UqgwrrCj")).AsObject(); }

	static double Used(JsonObject save, string currency) { return (double)save[currency]["used"]; }

	/// <summary>
	/// A job that is missing from JobList, or has no Remodels, gives an empty array, so Empty also
	/// holds for a job that was never remodelled.
	/// </summary>
	static JsonArray Remodels(JsonObject save, string job) {
		return (JsonArray)save["JobList"].AsArray().FirstOrDefault(j => (string)j["ID"] == job)?["Remodels"] ?? new JsonArray();
	}

	[Fact]
	public void ARemodelIsPaidAndKept() {
		using (var run = new GameRun()) {
			Plant(run, 1000);
			// The confirm is tapped twice. After that, the screen is expected to offer Keep result
			// and the save to hold one remodel for Warrior.
			var screen = run.Play(ToLab.Concat(new[] { "TownLabManager.OpenLabMenu", "TownLabManager.OnClickLabConfirm", "TownLabManager.OnClickLabConfirm" }).ToArray());
			Assert.Contains("LblBtnDo: Keep result", screen);
			Assert.Contains("DDJobs/captionText: Warrior <color=#0F0>+1</color>", screen);
			// The button shows -200, while the save records 100 used after the one remodel, so the
			// shown price and the amount charged differ here.
			Assert.Contains("LblBtnDo: Remodel\\n<color=#F00>-200</color>", screen);
			var save = Save(run);
			Assert.Equal(100, Used(save, "FlagOfDeath"));
			Assert.Single(Remodels(save, "JOB00001"));
		}
	}

	[Fact]
	public void APartIsAttachedThenDetached() {
		using (var run = new GameRun()) {
			// One planted part, an STR effect of 1. It is attached to the job and then detached,
			// with each step confirmed.
			Plant(run, 1000, "[{\"EffectID\":\"EF000001\",\"ParamKey\":\"STR\",\"value\":1}]");
			var screen = run.Play(ToLab.Concat(new[] {
				"TownNewLabManager.OnClickOpenRemodelSelectJob", "GridSelectJobRow.OnClickEvent",
				"TownNewLabManager.OnClickOpenSelectParts", "GridLabPartsRow.OnClickEvent", "ConfirmManager.CloseDialog true",
				"TownNewLabManager.OnClickJobPartsDettach", "ConfirmManager.CloseDialog true" }).ToArray());
			Assert.Contains("GORemodel/LblJob: Warrior <color=#0F0>+1</color>", screen);
			// A real newline here: after detaching, the job label ends at Warrior with no +1.
			Assert.Contains("GORemodel/LblJob: Warrior\n", screen);
			var save = Save(run);
			// Attaching charges 100 Flags of Death and 100 soulstones, and detaching gives neither
			// back.
			Assert.Equal(100, Used(save, "FlagOfDeath"));
			Assert.Equal(100, Used(save, "Soulstone"));
			// The part does not return to PossLabParts after detaching, and the job keeps no
			// remodel.
			Assert.Empty(save["PossLabParts"].AsArray());
			Assert.Empty(Remodels(save, "JOB00001"));
		}
	}

	[Fact]
	public void APartIsDevelopedAndKept() {
		using (var run = new GameRun()) {
			// 150 Flags of Death cover the 100 that one development charges.
			Plant(run, 150);
			var screen = run.Play(ToLab.Concat(new[] {
				"TownNewLabManager.OnClickOpenPossParts", "GridLabPartsRow.OnClickEvent", "ConfirmManager.CloseDialog true",
				"ReceiveDialogManager.OnClose", "ConfirmManager.CloseDialog true", "ConfirmManager.CloseDialog false" }).ToArray());
			Assert.Contains("LblPartsNum: 1/50", screen);
			var save = Save(run);
			Assert.Equal(100, Used(save, "FlagOfDeath"));
			Assert.Single(save["PossLabParts"].AsArray());
		}
	}

	[Fact]
	public void TooLittleFoDIsRefused() {
		using (var run = new GameRun()) {
			// 50 is less than the 100 that one remodel charges, so the refusal leaves used at 0
			// and adds no remodel.
			Plant(run, 50);
			var screen = run.Play(ToLab.Concat(new[] { "TownLabManager.OpenLabMenu", "TownLabManager.OnClickLabConfirm" }).ToArray());
			Assert.Contains("DialogManager/GOPanel/LblBody: Not enough Flags of Death.", screen);
			var save = Save(run);
			Assert.Equal(0, Used(save, "FlagOfDeath"));
			Assert.Empty(Remodels(save, "JOB00001"));
		}
	}
}
