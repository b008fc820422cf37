/*
 * These tests call the rules classes directly: master loading and lookup, condition lists, spans,
 * temp payments, JSON saves, date helpers and collections. The constructor gives each test its own
 * data directory, an engine reset and a UserData holding an empty StoredUserData2. The "engine"
 * collection stops xUnit from running these alongside other tests of that collection, because
 * Engine and the singletons are static. Row and Cond build one master row in memory, so rules can
 * be checked without data/.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The rules the jobs stand on: masters from data/, conditions and spans, temp payments, JSON saves,
/// the date helpers and the collection helpers; in this process on the engine stand-in.
[Collection("engine")]
public class RulesTests {
	public RulesTests() {
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));
		Engine.Reset();
		new GameObject("user").AddComponent<UserData>().Data2 = new StoredUserData2();
	}

	/// <summary>
	/// Returns what Init hands its callback, or null if the callback has not run by the time Init
	/// returns.
	/// </summary>
	static bool? LoadMasters(params string[] names) {
		var masters = new GameObject("masters").AddComponent<Masters>();
		masters.MasterNames = names;
		bool? ok = null;
		masters.Init(r => ok = r);
		return ok;
	}

	/// <summary>
	/// Takes key/value pairs in turn over a default ID of "ROW"; an odd number of arguments makes
	/// kv[i + 1] throw.
	/// </summary>
	static ExMasterData Row(params string[] kv) {
		var d = new Dictionary<string, string> { { "ID", "ROW" } };
		for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
		var m = new ExMasterData();
		m.SetData(d);
		return m;
	}

	static bool Cond(params string[] elements) {
		return Row("UseCond", "1", "CondBody", LitJson.JsonMapper.ToJson(elements)).IsInCond();
	}

	static string F(DateTime d) { return d.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture); }

	[Fact]
	public void MastersLoadFromDataAndAnswerByOrderTagAndCondition() {
		// One unknown master name fails the whole load and leaves MasterPrepared false.
		Assert.False(LoadMasters("job", "nosuch"));
		Assert.False(Singleton<Masters>.Instance.MasterPrepared);
		Engine.Reset();
		new GameObject("user").AddComponent<UserData>().Data2 = new StoredUserData2();
		Assert.True(LoadMasters(Host.Scenes.MasterNames));
		Assert.True(Singleton<Masters>.Instance.MasterPrepared && Masters.Values != null);

		// column-major cells land in their rows and columns
		var job3 = Masters.GetByID("JOB00003");
		Assert.Equal(("job", 300d, false), (job3.MasterType, job3.Price, job3.IsDefault));
		Assert.Null(Masters.GetByID(""));
		var rows = ScriptableObject.CreateInstance<NeoMasterObject>();
		(rows.TableName, rows.KeyList, rows.ValueList, rows.RecordNum, rows.ColumnNum) = ("t", new List<string> { "ID", "Order" }, new List<string> { "A", "B", "2", "1" }, 2, 2);
		var list = rows.GetMasterList();
		Assert.Equal(new[] { "A:2", "B:1" }, list.Select(m => m.ID + ":" + m.Order));

		// lists come in Order, across the rows of one table only
		Singleton<Masters>.Instance.AllMasterList.AddRange(list);
		// GetAll sorts by Order, putting B (1) before A (2), and leaves out rows from other
		// tables.
		Assert.Equal(new[] { "B", "A" }, Masters.GetAll("t").Select(m => m.ID));
		Assert.Equal(new[] { "A" }, Masters.GetByCond("t", m => m.Order > 1).Select(m => m.ID));
		Assert.Equal("SEA00000", Masters.GetOneByKey("season", "ForVersus", "0").ID);
		Assert.Equal(new[] { "LAB10001", "LAB10002" }, Masters.GetAllWithTag("lab", "Bargain").Select(m => m.ID));
		Assert.Equal(new[] { "MIS00006" }, Masters.GetAllWithTag("mission", "Sum").Select(m => m.ID));
		Assert.Null(Masters.PickRand(new List<ExMasterData>()));
		Assert.Contains(Masters.PickRand(list), list);

		// enabled: Enable, in its span and its conditions (SHP00001 only while under 100 soulstones gained)
		Assert.Equal(new[] { "SHP00001", "SHP00002", "SHP00003", "SHP00004", "SHP00005" }, Masters.GetAllEnables("shopitem").Select(m => m.ID));
		UserData.ThisData.Soulstone.Gain(100);
		UserData.ThisData.FreeVals.Gain("BargainNum", 30);
		Assert.Equal(new[] { "SHP00002", "SHP00003", "SHP00004" }, Masters.GetAllEnables("shopitem").Select(m => m.ID));
		Assert.Equal(new[] { "LAB10001", "LAB10002" }, Masters.GetAllEnables("lab").Select(m => m.ID));

		// a set lists its masters with the amount held
		var poss = new PossItems();
		poss.Gain("JOB00003", 2);
		Assert.Equal(2, poss.MasterList("job").Single().UserPossAmount);
	}

	[Fact]
	public void EveryConditionMustHold() {
		Assert.True(LoadMasters(Host.Scenes.MasterNames));
		var user = UserData.ThisData;
		// UseCond 0 skips the body, so even an unmet StrKeyH passes. Below, a malformed number, an
		// unknown kind and an empty element each count as holding.
		Assert.True(Row("UseCond", "0", "CondBody", "[\"StrKeyH,none\"]").IsInCond());
		Assert.True(Cond("SumSS,abc", "Unknown,1", ""));
		// GainedSoulstone holds only while fewer than the value were ever gained. SumSS holds
		// while the current amount is at least the value, so spending 1 of 100 fails it.
		Assert.True(Cond("GainedSoulstone,100"));
		user.Soulstone.Gain(100);
		Assert.False(Cond("GainedSoulstone,100"));
		Assert.True(Cond("SumSS,100"));
		user.Soulstone.Use(1);
		Assert.False(Cond("SumSS,100"));

		user.FreeVals.Gain("Wins", 3);
		// FreeValG means at least and FreeValL means at most: with 3 Wins both hold at 3, G fails
		// at 4 and L fails at 2.
		Assert.True(Cond("FreeValG:Wins,3", "FreeValL:Wins,3"));
		Assert.False(Cond("FreeValG:Wins,4"));
		Assert.False(Cond("FreeValL:Wins,2"));
		user.StrSet.Gain("k");
		Assert.True(Cond("StrKeyH,k", "StrKeyN,j"));
		Assert.False(Cond("StrKeyH,k", "StrKeyN,k"));
		Assert.True(Cond("PossJob,JOB00002", "NoPossJob,JOB00003"));
		Assert.False(Cond("PossJob,JOB00003"));
		Assert.False(Cond("Mission,MIS00001"));
		user.Missions.Finished.Add("MIS00001");
		Assert.True(Cond("Mission,MIS00001"));
		// DayOfWeek counts Sunday as 0, and the modulo wraps Saturday to 0, so the other day is
		// still a real weekday.
		int today = (int)DeployManager.ThisDay.DayOfWeek;
		Assert.True(Cond("Weekday," + today));
		Assert.False(Cond("Weekday," + (today + 1) % 7));

		// the second dungeon opens once the first is cleared
		Assert.Equal(new[] { "DG000000" }, ExMasterData.GetAvailableDungeons().Select(m => m.ID));
		Singleton<UserData>.Instance.AddDungeonCleared("DG000000");
		Assert.Equal(2, ExMasterData.GetAvailableDungeons().Count);
	}

	[Fact]
	public void SpansIncludeBothEndsOnTheServerClock() {
		// InSpanOfThis includes both ends, down to the second. IsInLifespanTime below is false at
		// either end and true only strictly between them.
		var season = Row("StartAt", "2024/01/01 00:00:00", "EndAt", "2024/01/31 23:59:59");
		Assert.True(season.InSpanOfThis(new DateTime(2024, 1, 1)) && season.InSpanOfThis(new DateTime(2024, 1, 31, 23, 59, 59)));
		Assert.False(season.InSpanOfThis(new DateTime(2023, 12, 31, 23, 59, 59)) || season.InSpanOfThis(new DateTime(2024, 2, 1)));
		var t = new DateTime(2024, 1, 1);
		Assert.False(DateHelper.IsInLifespanTime(t, t, t.AddDays(1)) || DateHelper.IsInLifespanTime(t, t.AddDays(-1), t));
		Assert.True(DateHelper.IsInLifespanTime(t, t.AddDays(-1), t.AddDays(1)));

		var now = DeployManager.ServerTime;
		Assert.True(Row("Always", "1").IsActiveNow());
		Assert.True(Row("SpanFrom", F(now.AddMinutes(-1)), "SpanTo", F(now.AddMinutes(1))).IsActiveNow());
		Assert.False(Row("SpanFrom", "", "SpanTo", F(now.AddDays(1))).IsActiveNow());
		Assert.False(Row("SpanFrom", F(now.AddDays(-2)), "SpanTo", F(now.AddDays(-1))).IsActiveNow());
		Assert.False(Row("SpanFrom", F(now.AddDays(1)), "SpanTo", F(now.AddDays(2))).IsActiveNow());

		Assert.True(LoadMasters(Host.Scenes.MasterNames));
		// Both the versus lookup and the most recent season lookup return the hand-added versus
		// row that spans now, while the current season stays SEA00001.
		var versus = Row("ID", "SEAV", "Order", "5", "StartAt", F(now.AddDays(-1)), "EndAt", F(now.AddDays(1)), "ForVersus", "1");
		versus.MasterType = "season";
		Singleton<Masters>.Instance.AllMasterList.Add(versus);
		Assert.Equal("SEA00001", ExMasterData.CurrentSeasonEvent().ID);
		Assert.Equal("SEAV", ExMasterData.CurrentVersusEvent().ID);
		Assert.Equal("SEAV", ExMasterData.RecentSeasonEvent().ID);
	}

	[Fact]
	public void ATempPaymentIsAPreviewUntilApplied() {
		var stones = UserData.ThisData.Soulstone;
		stones.Gain(100);
		stones.Purchase(50);
		stones.Use(30);
		Assert.Equal(120, stones.Current());
		var heard = new List<double>();
		stones.OnChanged().AddListener(heard.Add);

		// The held amount is 100 + 50 − 30 = 120. A temp of −150 previews −30 in red and is not
		// enough; −120 is exactly enough, and Current stays 120 until the payment is applied.
		UserData.SetTempPayingSoulstone(-150);
		Assert.False(stones.EnoughTemp());
		Assert.Equal(("120→-30", "<color=#F00>-30</color>"), (stones.View(), UserData.VisualSoulstone));
		UserData.SetTempPayingSoulstone(-120);
		Assert.True(stones.EnoughTemp());
		Assert.Equal(120, stones.Current());
		// Applying moves the 120 into used (30 + 120 = 150), brings Current to 0 and fires
		// OnChanged with 0.
		UserData.ApplyTempPayingSoulstone();
		Assert.Equal((0d, 150d, "0", "0"), (stones.Current(), stones.used, stones.View(), UserData.VisualSoulstone));
		Assert.Equal(0, heard.Last());

		var fod = UserData.FoD;
		fod.SetTemp(5);
		Assert.Equal("<color=#0FF>5</color>", fod.CurrentForPlusMinus());
		// ResetTemp drops the +5 preview, so the ApplyTemp after it adds nothing.
		fod.ResetTemp();
		fod.ApplyTemp();
		Assert.Equal(("0", 0d), (fod.CurrentForPlusMinus(), fod.gain));
	}

	[Fact]
	public void SavedJsonBringsBackTheValuesButNotThePreview() {
		var user = new StoredUserData2();
		user.Soulstone.Gain(10);
		user.Soulstone.Purchase(5);
		user.Soulstone.SetTemp(-3);
		user.FreeVals.Gain("Wins", 2);
		user.StrSet.Gain("k");
		user.JobList.Gain(new StoredJobData { ID = "JOB00003" });
		user.Missions.Finished.Add("MIS00001");
		var back = new StoredUserData2();
		// Each part round-trips through its own JSON key. The −3 temp is not carried over, so 10 +
		// 5 = 15 comes back.
		foreach (var key in new[] { "soulstone", "fval", "sset", "job", "mission" }) back.SetByJson(key, user.JsonByKey(key));
		Assert.Equal((15d, "15", 2d), (back.Soulstone.Current(), back.Soulstone.View(), back.FreeVals.Amount("Wins")));
		// A new StoredUserData2 already holds LocalNotice and UseNetwork, so both come back ahead
		// of k.
		Assert.Equal(new[] { "LocalNotice", "UseNetwork", "k" }, back.StrSet);
		Assert.Equal("JOB00003", back.JobDataByID("JOB00003").ID);
		Assert.Equal(new[] { "MIS00001" }, back.Missions.Finished);

		Assert.Null(StoredData.LoadData<StoredCharaData>("chara"));
		var chara = new StoredCharaData { ByName = "Ann", CurrentFloor = 3 };
		chara.FreeVals.Gain("Steps", 4);
		// Temp values are not saved, so "shown" reads 0 after the load.
		chara.SetTempValue("shown", 1);
		chara.SaveData("chara");
		var loaded = StoredData.LoadData<StoredCharaData>("chara");
		Assert.Equal(("Ann", 3, 4d, 0d), (loaded.ByName, loaded.CurrentFloor, loaded.FreeVals.Amount("Steps"), loaded.GetTempNumber("shown")));
		StoredData.DeleteData("chara");
		Assert.Null(StoredData.LoadData<StoredCharaData>("chara"));
	}

	[Fact]
	public void DateHelpersFloorToTheirUnitAndTheDayRollsAtFive() {
		var a = new DateTime(2024, 3, 5, 4, 59, 7);
		// Each s is how many seconds before a the other time lies. Results floor to their unit,
		// and anything under a minute, including the future −5, shows as "1min-".
		var diffs = new[] { -5, 59, 60, 3599, 3600, 86399, 86400, 2 * 86400 - 1 }.Select(s => DateHelper.TimeDiff(a, a.AddSeconds(-s)));
		Assert.Equal(new[] { "1min-", "1min-", "1min", "59min", "1hour", "23hour", "1day", "1day" }, diffs);
		Assert.Equal(("2024/03/05", "04:59:07", "04-59"), (DateHelper.GetDateString(a), DateHelper.GetTimeString(a), DateHelper.GetTimeShortString(a, "-")));
		// The day rolls at 05:00: 04:59:07 still belongs to 4 March, and 53 seconds later, at
		// 05:00:00, the date is 5 March.
		Assert.Equal(new DateTime(2024, 3, 4), DateHelper.CurrentDate(a));
		Assert.Equal(new DateTime(2024, 3, 5), DateHelper.CurrentDate(a.AddSeconds(53)));
		Assert.Equal("01:01:01", DateHelper.SecToTimeFormat(3661));

		DeployManager.Values = ScriptableObject.CreateInstance<DeployVariables>();
		DeployManager.Values.RankingStart = F(DeployManager.ServerTime.AddMinutes(150));
		Assert.Equal("@2hour", DeployManager.RankingOpenTime());
		var chat = ChatData.NewInstance("u", "Ann", "hi");
		// The chat timestamp is in milliseconds and Tick is in seconds. The timestamp is taken
		// first, so the gap falls between −2 and 0 seconds.
		Assert.InRange(chat.timestamp / 1000 - DateHelper.Tick(ServerTimeManager.Now()), -2, 0);

		// With CanUse false, L logs nothing, so the single log entry comes from DB.W. The finally
		// block resets CanUse to false even if W throws.
		DebugHelper.CanUse = false;
		DebugHelper.L("hidden");
		DebugHelper.CanUse = true;
		try {
			DB.W("body", "Title");
		} finally {
			DebugHelper.CanUse = false;
		}
		Assert.Single(Engine.Log);
		// The title is wrapped in one of four colours and followed by a newline and the body.
		// Matching starts at the first '<' to skip anything printed before it.
		Assert.Matches("^<color=#(F00|0F0|00F|F0F)>Title</color>\nbody$", Engine.Log[0].Substring(Engine.Log[0].IndexOf('<')));
	}

	[Fact]
	public void SetsAndListsKeepTheirBounds() {
		var unique = new UniqueNumberList();
		unique.Gain(3);
		unique.Gain(3.0);
		unique.Gain(4);
		var numbers = new NumberList();
		numbers.Gain(3);
		numbers.Gain(3.0);
		numbers.Lose(3);
		Assert.Equal(new double[] { 3, 4 }, unique);
		Assert.Equal(new double[] { 3 }, numbers);

		var multi = new MultiKeyDictionary<string, int, string>();
		Assert.False(multi.ContainsKey("a", 1));
		Assert.Empty(multi);
		// Indexing creates the inner dictionary for a key while ContainsKey does not. Reading
		// multi["b"] therefore adds an empty one, and Count, which counts outer keys, becomes 2.
		multi["a"][1] = "x";
		Assert.True(multi.ContainsKey("a", 1) && !multi.ContainsKey("a", 2));
		Assert.Empty(multi["b"]);
		Assert.Equal(2, multi.Count);

		var poss = new PossItems();
		var heard = new List<string>();
		poss.OnChanged().AddListener((k, v) => heard.Add(k + "=" + v));
		// The third argument caps the amount, so 5 is held as 3. Losing 10 afterwards leaves 0,
		// not a negative amount.
		poss.Gain("A", 5, 3);
		Assert.Equal(3, poss.Amount("A"));
		poss.Lose("A", 10);
		// NotYet is true only the first time a key is asked about; that call also marks the key.
		Assert.True(poss.NotYet("B") && !poss.NotYet("B") && !poss.NotYet("A"));
		heard.Clear();
		poss.Set("C", 2.5);
		Assert.Equal(new[] { "C=2.5", "C=2.5" }, heard);
		Assert.Equal((0d, 2), (poss.Amount("A"), poss.TypeCount()));
		Assert.Equal(new[] { "B", "C", "C", "C" }, poss.PossIDList());

		var simple = new SimpleNumberSet();
		simple.Gain("A", 5, 3);
		simple.Lose("B", 1);
		Assert.True(simple.NotYet("C") && !simple.NotYet("C"));
		Assert.Equal(new[] { "A", "C" }, simple.PossIDList().Distinct());
		Assert.Equal((3d, 0d), (simple.Amount("A"), simple.Amount("B")));

		var strings = new StringSet();
		var changed = 0;
		strings.AddListener(k => changed++);
		foreach (var k in new[] { "a", "b", "a", "c" }) strings.Gain(k);
		strings.Lose("zz");
		// Every Gain notifies, the repeated "a" included, and so does the Lose of an absent key: 4
		// + 1 = 5.
		Assert.Equal(5, changed);
		// Limit keeps the newest entries, so of a, b and c only b and c remain.
		strings.Limit(2);
		Assert.Equal(new[] { "b", "c" }, strings);
		Assert.True(strings.NotYet("d") && !strings.NotYet("d"));

		var jobs = new MasterIDSet<StoredJobData>();
		var order = new List<string>();
		jobs.OnChanged().AddListener(() => order.Add("changed"));
		jobs.OnAdd().AddListener(() => order.Add("add"));
		jobs.OnRemove().AddListener(() => order.Add("remove"));
		var job = new StoredJobData { ID = "JOB00001" };
		jobs.Gain(job);
		// Deleting a job without an ID fires nothing. Gain fires changed before add, and Delete
		// fires changed before remove.
		jobs.Delete(new StoredJobData());
		jobs.Delete(job);
		Assert.Equal(new[] { "changed", "add", "changed", "remove" }, order);
		Assert.Equal(("Ace", ""), (new MasterID { ID = "NOPE", ByName = "Ace" }.ThisName(), new MasterID().ThisName()));
	}
}
