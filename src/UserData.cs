using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The player's save (Data2, a StoredUserData2) and what is done with it: flags, free values,
/// currencies, owned things, missions, statistics, and saving it on the device ("UqgwrrCj") and in
/// the stock table of the game server, one row a section ("{UserID}:{section}:{UserPS}").
/// Owned things live in StrSet under a prefix ("Food-", "Amulet-", "Enemy-", "Skill-", "Legendary-",
/// "Dungeon-", "Tutorial-"); jobs in JobList.
/// </summary>
public class UserData : Singleton<UserData>
{
	const string SAVE_KEY = "UqgwrrCj";
	const string PREF_USER_ID = "j4qCzMCql2x5UWd9";
	const string PREF_USER_PS = "UserPS";
	const string PREF_PLATFORM_LOGIN = "PlatformLogin";
	// The sections of StoredUserData2.JsonByKey, as ServerLoginManager reads them back.
	static readonly string[] SECTIONS = { "soulstone", "goldenshard", "fod", "sep", "sset", "fval", "posskey", "mission", "analytics", "labparts", "charas", "job" };

	public enum ANALYTICS_KEY
	{
		SCORE,
		PLAYNUM,
		SCORE_VERSUS,
		KILLTOTAL,
		KILLCONQUEST,
		KILLDISASTER,
		KILLPROPHET,
		KILLBOSS,
		KILLPCORPSE,
		CLEARFLOOR,
		CLEARFLOORNM,
		CLEARFLOORHL,
	}

	// Cleared marks kept per job beside the dungeon IDs ("<id>", "<id>-Last").
	public static class ANALYTICS_CLEAR
	{
		public const string NORMAL = "NORMAL";
		public const string NM = "NM";
		public const string HL = "HL";
		public const string NORMAL_PRO = "NORMAL_PRO";
		public const string NM_PRO = "NM_PRO";
		public const string HL_PRO = "HL_PRO";
	}

	public StoredUserData2 Data2;
	// Gifts received from the server and not yet taken (ControllerTown takes them one by one).
	public List<GiftData> Gifts = new List<GiftData> ();

	/* The save */

	public static StoredUserData2 ThisData {
		get { return Instance == null ? null : Instance.Data2; }
	}

	// Saves are refused until the loaded data is initialised (ControllerTitle sets this).
	public static bool PreparedForSave { get; set; }

	// Kept on the device; a new one takes the save's UserID.
	public static string UserID {
		get {
			if (!PlayerPrefs.HasKey (PREF_USER_ID)) {
				UserID = ThisData != null ? ThisData.UserID : S.R (16);
			}
			return PlayerPrefs.GetString (PREF_USER_ID);
		}
		set {
			PlayerPrefs.SetString (PREF_USER_ID, value);
			PlayerPrefs.Save ();
			if (ThisData != null) {
				ThisData.UserID = value;
			}
		}
	}

	public static string UserPS {
		get {
			if (!PlayerPrefs.HasKey (PREF_USER_PS)) {
				UserPS = S.R (8);
			}
			return PlayerPrefs.GetString (PREF_USER_PS);
		}
		set {
			PlayerPrefs.SetString (PREF_USER_PS, value);
			PlayerPrefs.Save ();
		}
	}

	public static bool IsAdmin {
		get { return ThisData != null && HasStrKey ("IsAdmin"); }
	}

	public static bool IsPurchaseUser ()
	{
		return ThisData != null && ThisData.Soulstone.paid > 0;
	}

	public void LoadDataForDebug (TextAsset txt, UnityAction<bool> OnEnd)
	{
		Data2 = JsonMapper.ToObject<StoredUserData2> (txt.text);
		AsyncManager.RunBoolReturn (OnEnd, Data2 != null);
	}

	/// <summary>
	/// After the save is loaded or made: the device's UserID and the save's are made one.
	/// </summary>
	public void AfterLoadOrInit ()
	{
		if (Data2 == null) {
			Data2 = new StoredUserData2 ();
		}
		if (PlayerPrefs.HasKey (PREF_USER_ID)) {
			Data2.UserID = UserID;
		} else {
			UserID = Data2.UserID;
		}
		TempPayingSoulstone = 0;
	}

	public static StoredUserData2 ConvertUserDataTo2 (StoredUserData old)
	{
		var d = new StoredUserData2 ();
		if (!S.N (old.UserID)) {
			d.UserID = old.UserID;
		}
		if (old.Soulstone != null) {
			d.Soulstone = old.Soulstone;
		}
		if (old.FlagOfDeath != null) {
			d.FlagOfDeath = old.FlagOfDeath;
		}
		if (old.StrSet != null) {
			old.StrSet.ForEach (k => d.StrSet.Gain (k));
		}
		if (old.FreeVals != null) {
			d.FreeVals = old.FreeVals;
		}
		if (old.PossKeys != null) {
			foreach (var kv in old.PossKeys) {
				d.PossKeys [kv.Key] = kv.Value;
			}
		}
		if (old.JobList != null) {
			old.JobList.ForEach (id => d.JobList.Gain (new StoredJobData () { ID = id }));
		}
		return d;
	}

	/// <summary>
	/// The local save. False (nothing saved) before PreparedForSave.
	/// </summary>
	public static bool SaveData ()
	{
		if (!PreparedForSave || ThisData == null) {
			return false;
		}
		return SaveHelper.SaveData (SAVE_KEY, JsonMapper.ToJson (ThisData));
	}

	/// <summary>
	/// The local save, then every section to the server. OnEnd gets false when either fails or
	/// there is no internet.
	/// </summary>
	public static void SaveDataImmediately (UnityAction<bool> OnEnd = null)
	{
		if (!SaveData ()) {
			AsyncManager.RunBoolReturn (OnEnd, false);
			return;
		}
		PostSections (OnEnd);
	}

	static DateTime CanServerSaveTime = DateTime.MinValue;

	// The next server save by SaveServerAll waits until this many seconds from now (-1: at once).
	public static void SetCanServerSaveTime (double sec)
	{
		CanServerSaveTime = DeployManager.ServerTime.AddSeconds (sec);
	}

	/// <summary>
	/// As SaveDataImmediately, but the server save is skipped (OnEnd true) until the save span
	/// (GameVariables SaveSpanForMobile/Web, after a failure SaveSpanForWebStock) has passed.
	/// </summary>
	public static void SaveServerAll (UnityAction<bool> OnEnd = null)
	{
		if (!SaveData ()) {
			AsyncManager.RunBoolReturn (OnEnd, false);
			return;
		}
		if (DeployManager.ServerTime < CanServerSaveTime) {
			AsyncManager.RunBoolReturn (OnEnd, true);
			return;
		}
		PostSections (t => {
			SetCanServerSaveTime (!t ? Masters.Values.SaveSpanForWebStock : DeployManager.IsMobile ? Masters.Values.SaveSpanForMobile : Masters.Values.SaveSpanForWeb);
			AsyncManager.RunBoolReturn (OnEnd, t);
		});
	}

	static string SectionKey (string section)
	{
		return S.F ("{0}:{1}:{2}", UserID, section, UserPS);
	}

	static void PostSections (UnityAction<bool> OnEnd)
	{
		if (!DeployManager.HasInternet) {
			AsyncManager.RunBoolReturn (OnEnd, false);
			return;
		}
		var table = DeployManager.Values.StockServerStock;
		var pos = new EPDataForPostStock ();
		foreach (var k in SECTIONS) {
			pos.AddPostPut (table, EPRowDataForStock.NewInstance (SectionKey (k), UserID, k, ThisData.JsonByKey (k), DeployManager.ServerTime));
		}
		GameServerHelper.PostStock (pos, t => AsyncManager.RunBoolReturn (OnEnd, t));
	}

	/// <summary>
	/// Every section of UserID/UserPS from the stock table, made into the save of this device.
	/// OnEnd gets false (and null) when the server fails or holds no section.
	/// </summary>
	public static void LoadServerAll (UnityAction<bool, StoredUserData2> OnEnd)
	{
		var table = DeployManager.Values.StockServerStock;
		var eps = new EPDataForGetStock ();
		foreach (var k in SECTIONS) {
			eps.AddGet (table, SectionKey (k));
		}
		GameServerHelper.GetStock (eps, (t, res) => {
			if (!t || res [table].Count <= 0) {
				OnEnd (false, null);
				return;
			}
			var d = new StoredUserData2 ();
			res [table].ForEach (row => d.SetByJson (row.type, row.body));
			d.UserID = UserID;
			Instance.Data2 = d;
			OnEnd (true, d);
		});
	}

	// A copy of the save in the log table, one a day of the month ("{id}:backup:{day}:{ps}").
	public void PutAutoBackup ()
	{
		if (!DeployManager.HasInternet || Data2 == null) {
			return;
		}
		GameServerHelper.PostStock (DeployManager.Values.StockServerLog, S.F ("{0}:backup:{2}:{1}", UserID, UserPS, ServerTimeManager.CurrentSystemDay ().Day.ToString ()), UserID, "backup", JsonMapper.ToJson (Data2), DeployManager.ServerTime);
	}

	/* Platform login (a device setting) */

	public static bool PlatformLogin { get; set; }

	public static bool IsEnablePlatformLogin ()
	{
		return PlayerPrefs.GetInt (PREF_PLATFORM_LOGIN, 0) == 1;
	}

	public static void DoEnablePlatformLogin ()
	{
		PlayerPrefs.SetInt (PREF_PLATFORM_LOGIN, 1);
		PlayerPrefs.Save ();
	}

	public static void DisablePlatformLogin ()
	{
		PlayerPrefs.SetInt (PREF_PLATFORM_LOGIN, 0);
		PlayerPrefs.Save ();
		PlatformLogin = false;
	}

	public static void SendPlatformAchivement (string id, double progress)
	{
		if (IsEnablePlatformLogin () && Social.localUser.authenticated) {
			Social.ReportProgress (id, progress, t => {});
		}
	}

	public static void OpenPlatformAchivement ()
	{
		Social.ShowAchievementsUI ();
	}

	public static void OpenPlatformLeaderboard ()
	{
		Social.ShowLeaderboardUI ();
	}

	/* Flags, free values and keys */

	public static bool HasStrKey (string key)
	{
		return ThisData.StrSet.Has (key);
	}

	public static void SetStrKey (string key)
	{
		ThisData.StrSet.Gain (key);
	}

	public static void SetStrKey (string key, bool on)
	{
		if (on) {
			SetStrKey (key);
		} else {
			RemoveStrKey (key);
		}
	}

	public static void RemoveStrKey (string key)
	{
		ThisData.StrSet.Lose (key);
	}

	static List<string> StrKeysWith (string prefix)
	{
		return ThisData.StrSet.Where (k => k.StartsWith (prefix)).Select (k => k.Substring (prefix.Length)).ToList ();
	}

	public static double FreeVal (string key)
	{
		return ThisData.FreeVals.Amount (key);
	}

	public static double GetFreeValue (string key)
	{
		return FreeVal (key);
	}

	public static void SetFreeValue (string key, double value)
	{
		ThisData.FreeVals.Set (key, value);
	}

	// A seed kept until reset: rolled when there is none.
	public static double GetDiceFreeValue (string key)
	{
		if (FreeVal (key) == 0) {
			SetFreeValue (key, UnityEngine.Random.Range (1, 1000000));
		}
		return FreeVal (key);
	}

	public static void ResetDiceFreeValue (string key)
	{
		ThisData.FreeVals.Reset (key);
	}

	public static string PossKey (string key)
	{
		string v;
		return ThisData.PossKeys.TryGetValue (key, out v) ? v : string.Empty;
	}

	public static void SetPossKey (string key, string value)
	{
		ThisData.PossKeys [key] = value;
	}

	// A date kept in PossKeys as StoredUserData2 keeps "RecentNews"; DateTime.MinValue when none.
	public static DateTime PossDate (string key)
	{
		DateTime d;
		return DateTime.TryParse (PossKey (key), out d) ? d : DateTime.MinValue;
	}

	public static void SetPossDate (string key, DateTime date)
	{
		SetPossKey (key, date.ToString ());
	}

	public static void ViewNews (DateTime postDate)
	{
		if (postDate > PossDate ("RecentNews")) {
			SetPossDate ("RecentNews", postDate);
		}
	}

	/* Currencies */

	public static NumberSet FoD {
		get { return ThisData.FlagOfDeath; }
	}

	public static int AMULET_PRICE {
		get { return Masters.Values.PurchaseAmuletCost; }
	}

	public static int FOOD_PRICE {
		get { return Masters.Values.PurchaseContractCost; }
	}

	public static void GainSoulstone (double value)
	{
		ThisData.Soulstone.Gain (value);
	}

	public static bool EnoughSoulstone (double value)
	{
		return ThisData.Soulstone.Enough (value);
	}

	public static string VisualSoulstone {
		get { return ThisData.Soulstone.CurrentForPlusMinus (); }
	}

	// The pending soulstone change (negative = a cost), shown by the header until applied.
	public static double TempPayingSoulstone { get; private set; }

	public static void SetTempPayingSoulstone (double value)
	{
		TempPayingSoulstone = value;
		ThisData.Soulstone.SetTemp (value);
	}

	public static void ResetTempPayingSoulstone ()
	{
		TempPayingSoulstone = 0;
		ThisData.Soulstone.ResetTemp ();
	}

	public static void ApplyTempPayingSoulstone ()
	{
		TempPayingSoulstone = 0;
		ThisData.Soulstone.ApplyTemp ();
	}

	public static double CurrentSeasonPoint (ExMasterData season)
	{
		return ThisData.SeasonPoint.Amount (season.ID);
	}

	public static bool EnoughFreeCostPoss ()
	{
		return ThisData.FreeVals.Has ("FreeCostPoss");
	}

	public static double NumFreeCostPoss ()
	{
		return ThisData.FreeVals.Amount ("FreeCostPoss");
	}

	public static void LoseFreeCostPoss (int num)
	{
		ThisData.FreeVals.Lose ("FreeCostPoss", num);
	}

	public static bool EnoughFreeChestPoss ()
	{
		return ThisData.FreeVals.Has ("FreeChestPoss");
	}

	public static double NumFreeChestPoss ()
	{
		return ThisData.FreeVals.Amount ("FreeChestPoss");
	}

	public static void LoseFreeChestPoss (int num = 1)
	{
		ThisData.FreeVals.Lose ("FreeChestPoss", num);
	}

	// Called right before every FoD spend. The currencies here are plain numbers with no tamper
	// watch to arm, and nothing in these files reads a checker, so there is nothing to set.
	public static void SetCurrencyChecker ()
	{
	}

	/* Gifts, rewards and shop items */

	// Keeps each gift not taken yet (no StrKey "Gift-<openkey>") once in Gifts.
	public static void ReceiveGifts (List<GiftData> list)
	{
		foreach (var g in list) {
			if (!HasStrKey ("Gift-" + g.openkey) && !Instance.Gifts.Any (x => x.openkey == g.openkey)) {
				Instance.Gifts.Add (g);
			}
		}
	}

	// A gift's content is its amount, or the master ID of an Amulet, Job or Food (as GiftData names it).
	public static void TakeGiftContents (GiftData gift)
	{
		double amount;
		double.TryParse (gift.content, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amount);
		TakeReward (gift.category, gift.content, amount);
	}

	public static void TakeMissionGiftContents (ExMasterData mission)
	{
		TakeReward (mission.RewardType, mission.RewardMasterID, mission.RewardAmount);
	}

	// Each reward type that ExMasterData.NewRewardBody names. Season points go to the current season;
	// the counted consumables and caps are FreeVals keyed by the type; FreeCost and FreeLab are flags;
	// a NextBonus is kept in PossKeys "NextBonus" (GetNextBonus); BargainNum adds three a unit, as shown.
	static void TakeReward (string type, string mid, double amount)
	{
		switch (type) {
		case "PSoulstone":
		case "Soulstone":
			GainSoulstone (amount);
			break;
		case "GoldShard":
			ThisData.GoldenShard.Gain (amount);
			break;
		case "FoD":
			ThisData.FlagOfDeath.Gain (amount);
			break;
		case "DriedLeaf":
			ThisData.DriedLeaf.Gain (amount);
			break;
		case "SeasonPoint":
			var season = ExMasterData.CurrentSeasonEvent ();
			if (season != null) {
				ThisData.SeasonPoint.Gain (season.ID, amount);
			}
			break;
		case "CharaCap":
		case "PartsCap":
		case "FreeChestPoss":
		case "FreeCostPoss":
		case "RebirthPoss":
			ThisData.FreeVals.Gain (type, amount);
			break;
		case "BargainNum":
			ThisData.FreeVals.Gain (type, amount * 3);
			break;
		case "FreeCost":
		case "FreeLab":
			SetStrKey (type);
			break;
		case "NextBonus":
			SetPossKey ("NextBonus", JsonMapper.ToJson (new StoredStateData () { EffectID = ExMasterData.GetParamByKey (mid).ID, ParamKey = mid, value = amount }));
			break;
		case "Amulet":
			Instance.AddNewAmulet (mid);
			break;
		case "Job":
			Instance.AddNewJob (mid);
			break;
		case "LabParts":
			Instance.AddNewLabParts (Masters.GetByID (mid));
			break;
		default:
			// A gift of an unknown category is a Food (a contract), as GiftData shows it.
			Instance.AddNewFood (mid);
			break;
		}
	}

	// The currency a shop item's PriceType names (SeasonPoint: the points of the season the header shows).
	static NumberSet PriceCurrency (ExMasterData item)
	{
		switch (item.PriceType) {
		case "Soulstone":
			return ThisData.Soulstone;
		case "FoD":
			return ThisData.FlagOfDeath;
		case "DriedLeaf":
			return ThisData.DriedLeaf;
		case "GoldShard":
			return ThisData.GoldenShard;
		case "SeasonPoint":
			var season = ExMasterData.RecentSeasonEvent ();
			if (season == null) {
				return null;
			}
			ThisData.SeasonPoint.Amount (season.ID); // adds the season's entry when missing
			return ThisData.SeasonPoint [season.ID];
		}
		return null;
	}

	public static bool CanPayableShopitem (ExMasterData item)
	{
		var c = PriceCurrency (item);
		return c != null && c.Enough (item.CurrentPrice ());
	}

	public static void PayForShopitem (ExMasterData item)
	{
		PriceCurrency (item).Use (item.CurrentPrice ());
	}

	// The reward is a thing kept once (a job, amulet, contract or flag) and it is already kept.
	public static bool AlreadyHaveMissionGiftContents (ExMasterData item)
	{
		switch (item.RewardType) {
		case "Job":
			return Instance.HasJob (item.RewardMasterID);
		case "Amulet":
			return Instance.HasAmulet (item.RewardMasterID);
		case "Food":
			return Instance.HasFood (item.RewardMasterID);
		case "FreeCost":
			return HasStrKey ("FreeCost");
		case "FreeLab":
			return EnableFreeLab ();
		}
		return false;
	}

	// Bargain parts a day: the default plus what "BargainNum" rewards added, at most the cap.
	public static double BargainStockNum ()
	{
		return Math.Min (Masters.Values.PlayerBargainDefaultMin + FreeVal ("BargainNum"), Masters.Values.PlayerBargainCap);
	}

	// The bargain list of the game day: lab parts tagged "Bargain", drawn anew when the day changes and
	// topped up to BargainStockNum.
	public void ClearBargainList ()
	{
		var today = DeployManager.ThisDay;
		if (PossDate ("BargainDay") != today) {
			Data2.PartsBargainList.Clear ();
			SetPossDate ("BargainDay", today);
		}
		var list = Data2.PartsBargainList;
		foreach (var l in Masters.GetByCond ("lab", m => m.HasTag ("Bargain") && m.IsActiveNow () && m.IsInCond () && !list.Contains (m.ID), shuffle: true)) {
			if (list.Count >= BargainStockNum ()) {
				break;
			}
			list.Add (l.ID);
		}
	}

	// The bonus a "NextBonus" reward keeps for the next character (null when none).
	public static StoredStateData GetNextBonus ()
	{
		return S.N (PossKey ("NextBonus")) ? null : JsonMapper.ToObject<StoredStateData> (PossKey ("NextBonus"));
	}

	// Caps: the default plus what "CharaCap"/"PartsCap" rewards added (FreeVals, keyed by reward type
	// as FreeCostPoss and the others), at most the Max.
	public static int CHARA_NUM_MAX {
		get { return (int)Math.Min (Masters.Values.PlayerCharaCapDefault + FreeVal ("CharaCap"), Masters.Values.PlayerCharaCapMax); }
	}

	/* Missions */

	// Tracks every active mission not tracked or finished yet (progress 0).
	public void AddMainMissions ()
	{
		var ms = Data2.Missions;
		foreach (var m in Masters.GetByCond ("mission", m => m.IsActiveNow ())) {
			if (!ms.Values.ContainsKey (m.ID) && !ms.Finished.Contains (m.ID)) {
				ms.Values [m.ID] = 0;
			}
		}
	}

	// On a new game day the daily missions (Always, not "Main") start again.
	public void CheckDayChanged ()
	{
		var today = DeployManager.ThisDay;
		if (PossDate ("LastDay") == today) {
			return;
		}
		var ms = Data2.Missions;
		foreach (var m in Masters.GetByCond ("mission", m => m.Always && m.ParentID != "Main")) {
			ms.Values.Remove (m.ID);
			ms.Finished.Remove (m.ID);
		}
		SetPossDate ("LastDay", today);
		AddMainMissions ();
	}

	// Adds to each tracked, unfinished mission of this TriggerKey; reaching NeedTriggerValue makes
	// its reward due (Missions.Dealing).
	public void AddMissionsValue (string key, double value = 1)
	{
		var ms = Data2.Missions;
		foreach (var id in ms.Values.Keys.ToList ()) {
			if (ms.Dealing.Contains (id) || ms.Finished.Contains (id)) {
				continue;
			}
			var m = Masters.GetByID (id);
			if (m == null || m.TriggerKey != key || !m.IsActiveNow ()) {
				continue;
			}
			ms.Values [id] += value;
			if (ms.Values [id] >= m.NeedTriggerValue) {
				ms.Dealing.Add (id);
			}
		}
	}

	// A tracked mission not done yet (active, in condition) counts for what its TriggerKey names, e.g.
	// a job ID or ":Room<color>".
	public bool HasMissionForMaster (string id)
	{
		var ms = Data2.Missions;
		return ms.Values.Keys.Any (k => {
			var m = Masters.GetByID (k);
			return m != null && !ms.Dealing.Contains (k) && !ms.Finished.Contains (k) && m.TriggerKey.Contains (id) && m.IsActiveNow () && m.IsInCond ();
		});
	}

	/* Statistics */

	public static void AnalyticsAddValue (ANALYTICS_KEY key, double value)
	{
		ThisData.Analytics.AddValue (key.ToString (), value);
	}

	public static double GetAnalyticsValue (ANALYTICS_KEY key)
	{
		double v;
		ThisData.Analytics.Values.TryGetValue (key.ToString (), out v);
		return v;
	}

	// Keeps the best value (a floor reached).
	public static void AnalyticsSetValue (ANALYTICS_KEY key, double value)
	{
		if (value > GetAnalyticsValue (key)) {
			ThisData.Analytics.Values [key.ToString ()] = value;
		}
	}

	public static void AnalyticsSetJobValue (string jobID, ANALYTICS_KEY key, double value)
	{
		var jv = ThisData.Analytics.JobValues;
		if (!jv.ContainsKey (jobID)) {
			jv [jobID] = new Dictionary<string, double> ();
		}
		if (value > GetAnalyticsJobValue (jobID, key)) {
			jv [jobID] [key.ToString ()] = value;
		}
	}

	public static double GetAnalyticsJobValue (string jobID, ANALYTICS_KEY key)
	{
		Dictionary<string, double> vals;
		double v = 0;
		if (ThisData.Analytics.JobValues.TryGetValue (jobID, out vals)) {
			vals.TryGetValue (key.ToString (), out v);
		}
		return v;
	}

	public static void AnalyticsSetJobCleared (string jobID, string key)
	{
		var jc = ThisData.Analytics.JobCleared;
		if (!jc.ContainsKey (jobID)) {
			jc [jobID] = new List<string> ();
		}
		if (!jc [jobID].Contains (key)) {
			jc [jobID].Add (key);
		}
	}

	public static bool GetAnalyticsJobCleared (string jobID, string key)
	{
		List<string> list;
		return ThisData.Analytics.JobCleared.TryGetValue (jobID, out list) && list.Contains (key);
	}

	/* Owned things and progress */

	// Owned: bought (JobList) or a default job.
	public bool HasJob (string id)
	{
		var job = Masters.GetByID (id);
		return Data2.JobDataByID (id) != null || (job != null && job.IsDefault);
	}

	public void AddNewJob (string id)
	{
		if (!HasJob (id)) {
			Data2.JobList.Gain (new StoredJobData () { ID = id });
		}
	}

	public List<string> GainedJob ()
	{
		return Data2.JobList.Select (j => j.ID).ToList ();
	}

	public bool HasFood (string id)
	{
		return HasStrKey ("Food-" + id);
	}

	public void AddNewFood (string id)
	{
		SetStrKey ("Food-" + id);
	}

	public List<string> GainedFood ()
	{
		return StrKeysWith ("Food-");
	}

	public bool HasAmulet (string id)
	{
		return HasStrKey ("Amulet-" + id);
	}

	public void AddNewAmulet (string id)
	{
		SetStrKey ("Amulet-" + id);
	}

	public List<string> GainedAmulet ()
	{
		return StrKeysWith ("Amulet-");
	}

	public bool HasLegendary (string id)
	{
		return HasStrKey ("Legendary-" + id);
	}

	public void AddNewLegendary (string id)
	{
		SetStrKey ("Legendary-" + id);
	}

	public List<string> GainedLegendary ()
	{
		return StrKeysWith ("Legendary-");
	}

	public bool HasEnemyToDict (string id)
	{
		return HasStrKey ("Enemy-" + id);
	}

	public void AddNewEnemyToDict (string id)
	{
		SetStrKey ("Enemy-" + id);
	}

	public List<string> DictEnemy ()
	{
		return StrKeysWith ("Enemy-");
	}

	public bool HasSkillToDict (string id)
	{
		return HasStrKey ("Skill-" + id);
	}

	// A skill a character gained; only the skills the dictionary lists (OnDict) enter it.
	public void AddNewSkillToDict (string id)
	{
		if (Masters.GetByID (id).OnDict) {
			SetStrKey ("Skill-" + id);
		}
	}

	public List<string> DictSkill ()
	{
		return StrKeysWith ("Skill-");
	}

	// No amulet left that the shop can give (ControllerTown picks from this list).
	public bool NoAmuletForEarn ()
	{
		return ExMasterData.GetPopableAmuletList (GainedAmulet ()).Count == 0;
	}

	// No food left that the shop can give (ControllerTown picks with this condition).
	public bool NoFoodForEarn ()
	{
		return Masters.GetOneByCond ("food", f => f.Rarity > 0 && f.AllowPop && !HasFood (f.ID)) == null;
	}

	public bool IsDungeonCleared (string id)
	{
		return HasStrKey ("Dungeon-" + id);
	}

	public void AddDungeonCleared (string id)
	{
		SetStrKey ("Dungeon-" + id);
	}

	public void FinishedTutorial (int no)
	{
		SetStrKey ("Tutorial-" + no);
	}

	public bool CheckTutorialFinished (int no)
	{
		return HasStrKey ("Tutorial-" + no);
	}

	public void SetClearedFloorMax (int floor)
	{
		if (floor > FreeVal ("ClearedFloorMax")) {
			SetFreeValue ("ClearedFloorMax", floor);
		}
	}

	// The next bonus went to this character (StoredCharaData.Init).
	public void AddNewChara (StoredCharaData chara)
	{
		Data2.Charas.Add (chara);
		SetPossKey ("NextBonus", string.Empty);
	}

	public void GainChallengeCount ()
	{
		Data2.FreeVals.Gain ("ChallengedCount", 1);
	}

	// Other players' corpses slain.
	public void GainKillRoamer ()
	{
		Data2.FreeVals.Gain ("KillRoamer", 1);
	}

	// One line a log entry: time, key, then the arguments.
	public void AddAdventureLog (string key, params string[] args)
	{
		Data2.AdvLog.Add (string.Join (",", new[] { DeployManager.ServerTime.ToString (), key }.Concat (args)));
	}

	/* Jobs' remodels and lab parts */

	// The job's remodels as one list of states (empty for a job without data).
	public StoredEquipData GetRemodelList (ExMasterData job)
	{
		var jd = Data2.JobDataByID (job.ID);
		return new StoredEquipData () { ParentID = job.ID, States = jd != null ? jd.Remodels : new List<StoredStateData> () };
	}

	public static int JobRemodelCount (ExMasterData job)
	{
		return Instance.GetRemodelList (job).States.Count;
	}

	public void ResetRemodel (ExMasterData job)
	{
		var jd = Data2.JobDataByID (job.ID);
		if (jd != null) {
			jd.Remodels.Clear ();
		}
	}

	public void AddRemodelData (ExMasterData job, StoredStateData state)
	{
		EquipPartsToJob (job.ID, state);
	}

	// A default job remodelled before it was used gets its job data here.
	public void EquipPartsToJob (string jobID, StoredStateData state)
	{
		if (Data2.JobDataByID (jobID) == null) {
			Data2.JobList.Gain (new StoredJobData () { ID = jobID });
		}
		Data2.JobDataByID (jobID).Remodels.Add (state);
	}

	// A rare part: its "lab" row (same ParamKey and DefaultValue, as the lab finds it) has Rarity 5 or more.
	public bool JobHasRareParts (ExMasterData job)
	{
		return GetRemodelList (job).States.Any (s => Masters.GetOneByCond ("lab", l => l.ParamKey == s.ParamKey && l.DefaultValue == s.value && l.Rarity >= 5) != null);
	}

	// The next remodel's price: RemodelCostForNum by the remodels kept (its last price past its end), less a lab discount.
	public double CostForRemodel (ExMasterData job)
	{
		var costs = Masters.Values.RemodelCostForNum;
		return DeployManager.Values.CalcedLabPrice (costs [Math.Min (JobRemodelCount (job), costs.Length - 1)]);
	}

	// The job's name and "+N" for its remodels, as the job lists show it.
	public static string RemodelJobName (ExMasterData job)
	{
		var n = JobRemodelCount (job);
		return n > 0 ? job.DispName + " " + L.CL ("+" + n, "0F0") : job.DispName;
	}

	// LabPartsDevelopCostForNum by level (1 to 4), less a lab discount.
	public static double CostForDevelopLabParts (int level)
	{
		var costs = Masters.Values.LabPartsDevelopCostForNum;
		return DeployManager.Values.CalcedLabPrice (costs [Math.Min (level, costs.Length) - 1]);
	}

	// A "FreeLab" reward is a flag, as "FreeCost" is.
	public static bool EnableFreeLab ()
	{
		return HasStrKey ("FreeLab");
	}

	public static int LAB_NUM_MAX {
		get { return (int)Math.Min (Masters.Values.PlayerLabPartsCapDefault + FreeVal ("PartsCap"), Masters.Values.PlayerLabPartsCapMax); }
	}

	public bool HasFullLabParts ()
	{
		return Data2.PossLabParts.Count >= LAB_NUM_MAX;
	}

	public void AddNewLabParts (ExMasterData parts)
	{
		AddNewLabParts (parts.StateFromThis ());
	}

	public void AddNewLabParts (StoredStateData parts)
	{
		Data2.PossLabParts.Add (parts);
	}

	public void LostLabParts (StoredStateData parts)
	{
		Data2.PossLabParts.Remove (parts);
	}
}
