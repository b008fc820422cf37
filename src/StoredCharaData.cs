using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One run's character: who it is, how far it got, its battler, the enemy it faces and the room it
/// stands in. Saved with LitJson in StoredUserData2.Charas, so the data are plain public fields.
/// </summary>
public class StoredCharaData : UniqueStoredData
{
	public string ByName = string.Empty;
	public string JobID = string.Empty;
	public string FoodID = string.Empty;
	public string AmuletID = string.Empty;
	public string ConsumableID = string.Empty;
	public string DispImage = string.Empty;
	public string LastMessage = string.Empty;
	public int ThisDungeonTypes;
	public int CurrentFloor;
	public int ProgressInFloor;
	public double CurrentScore;
	public int SeasonBossFloor;
	public int SeasonBossRoomNum;
	public int ProphetBossFloor;
	public int ProphetBossRoomNum;
	public bool AlreadyVersusRegistered;
	public List<string> KilledBossList = new List<string> ();
	public List<int> MiasmaColors = new List<int> ();
	public StringSet FreeKeys = new StringSet ();
	public PossItems FreeVals = new PossItems ();
	public StoredAnalyticsData Statistic = new StoredAnalyticsData ();
	public StoredBattlerData CharaBattler;
	public StoredBattlerData CurrentEnemyBattler;
	public StoredRoomData CurrentRoom;

	public StoredCharaData () {}

	/// <summary>
	/// A new character on floor 1: its battler at the job's level and HP, with the job's skills, then
	/// the amulet and the consumable; the job's three equips; the food's states, the job's remodels and
	/// the next bonus as lasting params. During a season its boss waits on a floor and room drawn
	/// from the SeasonBossAppear values.
	/// </summary>
	public void Init (string name, string jobID, string foodID, string consumableID, string amuletID)
	{
		var job = Masters.GetByID (jobID);
		OpenKey = S.R (16);
		ByName = name;
		JobID = jobID;
		FoodID = foodID;
		ConsumableID = consumableID;
		AmuletID = amuletID;
		DispImage = job.DispImage;
		CurrentFloor = 1;
		MiasmaColors = new List<int> { 0, 0, 0, 0, 0, 0, 0 };
		var b = CharaBattler = new StoredBattlerData () { JobID = jobID, ByName = name, Level = System.Math.Max (1, job.DefaultLevel), MaxHP = job.HP, HP = job.HP };
		var skills = job.PossSkills.Split (',').ToList ();
		skills.Add (amuletID);
		skills.Add (consumableID);
		foreach (var id in skills.Where (id => Masters.GetByID (id) != null)) {
			var s = new StoredUsingSkillData ();
			s.Init (b, id);
			b.Skills.Add (s);
			Singleton<UserData>.Instance.AddNewSkillToDict (id);
		}
		for (int pos = 0; pos < 3; pos++) {
			b.Equips.Add (new StoredEquipData () { ThisPos = pos, DispImage = job.EquipIcon (pos), ParentID = jobID, States = job.EquipStateIn (pos) });
		}
		var food = Masters.GetByID (foodID);
		var lasting = (food != null ? food.FoodStateIn () : new List<StoredStateData> ()).Concat (Singleton<UserData>.Instance.GetRemodelList (job).States).ToList ();
		var bonus = UserData.GetNextBonus ();
		if (bonus != null) {
			lasting.Add (bonus);
		}
		lasting.ForEach (st => b.AddFoodParam (st.ParamKey, st.value));
		b.SetEquipParamList ();
		b.SetCurrentParamList ();
		if (ExMasterData.CurrentSeasonEvent () != null) {
			var v = Masters.Values;
			SeasonBossFloor = UnityEngine.Random.Range (v.SeasonBossAppearFloorStartMin, v.SeasonBossAppearFloorStartMax + 1);
			SeasonBossRoomNum = b.GetParamValue ("Fragrance") > 0 ? UnityEngine.Random.Range (v.SeasonBossAppearRoomMinOnFragrance, v.SeasonBossAppearRoomMaxOnFragrance + 1)
				: UnityEngine.Random.Range (v.SeasonBossAppearRoomMin, v.SeasonBossAppearRoomMax + 1);
		}
	}

	public ExMasterData ThisJob ()
	{
		return Masters.GetByID (JobID);
	}

	/// <summary>
	/// The dungeon whose Order equals ThisDungeonTypes (creation stores the chosen dungeon's Order there).
	/// </summary>
	public ExMasterData ThisDungeon ()
	{
		return Masters.GetOneByCond ("dungeon", d => (int)d.Order == ThisDungeonTypes);
	}

	/* The run */

	/// <summary>
	/// The rooms ahead on this floor (CurrentRoom is the one the character stands in).
	/// </summary>
	public List<StoredRoomData> NextRooms = new List<StoredRoomData> ();
	public List<string> AdventureLog = new List<string> ();
	public List<string> CharaLog = new List<string> ();
	/// <summary>
	/// The "spreadcurse" IDs lying on this floor.
	/// </summary>
	public List<string> SpreadCurses = new List<string> ();

	/// <summary>
	/// Drops skills whose master is gone.
	/// </summary>
	public void CheckContainValidData ()
	{
		CharaBattler.Skills.RemoveAll (s => s.ThisSkill () == null);
	}

	public void AddAdventureLog (string body)
	{
		LastMessage = body;
		AdventureLog.Add (body);
		while (AdventureLog.Count > Masters.Values.CharaAdventureLogNumMax) {
			AdventureLog.RemoveAt (0);
		}
	}

	public void AddCharaLog (int type, string id, int floor = 0)
	{
		CharaLog.Add (S.F ("{0},{1},{2}", type.ToString (), id, floor.ToString ()));
	}

	public int GainedStone (int num)
	{
		Statistic.AddValue ("GainedStone", num);
		return num;
	}

	public int GainedFod (double num)
	{
		var n = NumberHelper.Round (num);
		Statistic.AddValue ("GainedFod", n);
		return n;
	}

	public void AfterGainCurrentExp (double exp)
	{
		Statistic.AddValue ("GainedExp", exp);
	}

	/// <summary>
	/// A level up raises MaxHP (the HP refill comes after, in BattleManager).
	/// </summary>
	public void AfterGainCurrentLevel (int up)
	{
		CharaBattler.SetCurrentParamList ();
	}

	/// <summary>
	/// The floor's 100th-floor boss: 1000 a floor.
	/// </summary>
	public void AddScoreFor100Boss ()
	{
		AddScore (CurrentFloor * 1000 * ControllerMain.CurrentDifficulty ());
	}

	/// <summary>
	/// A kill: the enemy's level × 10 (× 10 for a boss) × the difficulty.
	/// </summary>
	public void AddScoreByCurrentEnemy ()
	{
		AddScore (CurrentEnemyBattler.Level * 10 * (CurrentEnemyBattler.IsBoss ? 10 : 1) * ControllerMain.CurrentDifficulty ());
	}

	/// <summary>
	/// The score stops at the dungeon type's cap.
	/// </summary>
	void AddScore (double v)
	{
		var max = ThisDungeonTypes == 2 ? Masters.Values.ScoreMaxForHell : ThisDungeonTypes == 1 ? Masters.Values.ScoreMaxForHard : Masters.Values.ScoreMaxForNormal;
		CurrentScore = System.Math.Min (CurrentScore + v, max);
	}

	public void GainCurrentFloor (int num)
	{
		CurrentFloor += num;
	}

	/// <summary>
	/// A new floor: its room count starts again; from RoomStateInDeepFloorFrom on, a spread curse
	/// may lie on it (SpecificFloorAppearSpreadCurse %).
	/// </summary>
	public void SetNewFloor ()
	{
		ProgressInFloor = 0;
		SpreadCurses.Clear ();
		if (CurrentFloor >= Masters.Values.RoomStateInDeepFloorFrom && NumberHelper.Dice (0, 100) < Masters.Values.SpecificFloorAppearSpreadCurse) {
			var curse = Masters.GetOneByCond ("spreadcurse", c => c.IsActiveNow (), true);
			if (curse != null) {
				SpreadCurses.Add (curse.ID);
			}
		}
	}

	public void ResetFloorRoomsData ()
	{
		NextRooms.Clear ();
		FillNextRooms ();
	}

	/// <summary>
	/// Four rooms ahead. On the season boss's floor, from its room number on, a room holds the
	/// season boss (one at a time, while the season lasts). The floor's n-th room holds its boss
	/// (the dungeon's 25F or 100F boss on those floors, where it names one) with
	/// (n/ForceToBossRoomNum)² odds (surely from then on), one boss room at a time; else an enemy at
	/// DefaultEnemyAppearRate/10000 (a roamer, another player's corpse, at DungeonRoamerRate %, else
	/// risky at RiskyEnemyAppearRate %), and a room state of the
	/// dungeon at RoomStateRandomAppearRate %.
	/// </summary>
	public void FillNextRooms ()
	{
		var v = Masters.Values;
		var dungeon = ThisDungeon ();
		var bossType = CurrentFloor == 25 && dungeon.Boss25F () != null ? "d-boss-battle" : CurrentFloor == 100 && dungeon.Boss100F () != null ? "boss100-battle" : "boss";
		while (NextRooms.Count < 4) {
			var room = new StoredRoomData () { RoomColor = UnityEngine.Random.Range (1, 7) };
			var boss = NextRooms.Any (r => r.NewRoomEvents.Any (e => e.RoomType == bossType));
			var n = ProgressInFloor + NextRooms.Count + 1;
			if (CurrentFloor == SeasonBossFloor && n >= SeasonBossRoomNum && ExMasterData.CurrentSeasonEvent () != null
				&& !NextRooms.Concat (new [] { CurrentRoom }).Any (r => r.NewRoomEvents.Any (e => e.RoomType == "seasonboss"))) {
				room.AddEvent ("seasonboss");
			} else if (!boss && NumberHelper.Dice (0, v.ForceToBossRoomNum * v.ForceToBossRoomNum) < n * n) {
				room.AddEvent (bossType);
			} else if (NumberHelper.Dice (0, 10000) < v.DefaultEnemyAppearRate) {
				room.AddEvent (NumberHelper.Dice (0, 100) < v.DungeonRoamerRate ? "roamer" : NumberHelper.Dice (0, 100) < v.RiskyEnemyAppearRate ? "risky" : "battle");
			}
			if (!S.N (dungeon.RoomStates) && NumberHelper.Dice (0, 100) < v.RoomStateRandomAppearRate) {
				var state = Masters.PickRand (dungeon.RandomRoomState ());
				room.RoomState = state != null ? (int)state.Order : 0;
			}
			NextRooms.Add (room);
		}
	}

	/// <summary>
	/// The sum of the floor's spread curses whose ID or ParamKey is key.
	/// </summary>
	public double GetSpreadCurseValue (string key)
	{
		return SpreadCurses.Select (id => Masters.GetByID (id)).Where (c => c != null && (c.ID == key || c.ParamKey == key)).Sum (c => c.DefaultValue);
	}

	public bool ContainCurrentRoomState (string key)
	{
		return CurrentRoom != null && CurrentRoom.ContainRoomState (key);
	}

	/// <summary>
	/// The type of the event being played (the first of the room's queue); "" when none.
	/// </summary>
	public string NewRecentRoomType ()
	{
		var e = CurrentRoom == null ? null : CurrentRoom.Recent ();
		return e == null ? string.Empty : e.RoomType;
	}

	/// <summary>
	/// From min, each step up to max succeeds at width % plus a tenth of Luck.
	/// </summary>
	public int LuckedRangingValue (int min, int max, int width = 25)
	{
		var v = min;
		while (v < max && NumberHelper.Dice (0, 100) < width + CharaBattler.GetParamValue ("Luck") / 10) {
			v++;
		}
		return v;
	}

	public StoredEquipData CreateForgedEquip (int pos)
	{
		return NewEquip (pos, 5, 3);
	}

	/// <summary>
	/// The enemy's gear: num states of rarity 1 to maxRarity (by luck), named after the enemy.
	/// </summary>
	public StoredEquipData CreateNewEquipForCapture (ExMasterData enemy, int pos, int num, int maxRarity)
	{
		var eq = NewEquip (pos, num, maxRarity);
		eq.ByName = enemy.DispName;
		eq.DispImage = ExMasterData.EquipIconForCapture (pos);
		return eq;
	}

	StoredEquipData NewEquip (int pos, int num, int maxRarity)
	{
		var eq = new StoredEquipData () { ThisPos = pos };
		for (var i = 0; i < num; i++) {
			var e = ExMasterData.RandomItemEffect (LuckedRangingValue (1, maxRarity), pos);
			if (e != null) {
				eq.States.Add (new StoredStateData () { EffectID = e.ID, ParamKey = e.ParamKey, value = e.LevelRelated ? StoredBattlerData.LevelRatedValue (e.DefaultValue, CharaBattler.Level) : e.DefaultValue });
			}
		}
		return eq;
	}

	public void RemoveRecentEvent ()
	{
		if (CurrentRoom.NewRoomEvents.Count > 0) {
			CurrentRoom.NewRoomEvents.RemoveAt (0);
		}
	}

	/// <summary>
	/// An event played next.
	/// </summary>
	public void InsertRecentEvent (string type)
	{
		CurrentRoom.NewRoomEvents.Insert (0, new StoredRoomEventData () { RoomType = type });
	}

	public void AddLastEvent (string type)
	{
		CurrentRoom.AddEvent (type);
	}

	/// <summary>
	/// A room the "RoomChange" state turned over (its dead leave a corpse).
	/// </summary>
	public bool IsChangedRoom ()
	{
		return ContainCurrentRoomState ("RoomChange");
	}
}

/// <summary>
/// Kinds of entry in a character's log (AddCharaLog takes the value cast to int).
/// </summary>
public enum CharaLogType
{
	SLAIN,
	CLEAR,
	DEFEAT,
}
