using System.Collections.Generic;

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

	public void Init (string name, string jobID, string foodID, string consumableID, string amuletID)
	{
		throw new System.NotImplementedException ("Character creation, the character list, and starting a run");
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

	const string RUN = "A run in the main scene: rooms, events and battles, to victory, defeat or escape";

	public void CheckContainValidData () { throw new System.NotImplementedException (RUN); }
	public void AddAdventureLog (string body) { throw new System.NotImplementedException (RUN); }
	public void AddCharaLog (int type, string id, int floor = 0) { throw new System.NotImplementedException (RUN); }
	public int GainedStone (int num) { throw new System.NotImplementedException (RUN); }
	public int GainedFod (double num) { throw new System.NotImplementedException (RUN); }
	public void AfterGainCurrentExp (double exp) { throw new System.NotImplementedException (RUN); }
	public void AfterGainCurrentLevel (int up) { throw new System.NotImplementedException (RUN); }
	public void AddScoreFor100Boss () { throw new System.NotImplementedException (RUN); }
	public void AddScoreByCurrentEnemy () { throw new System.NotImplementedException (RUN); }
	public void GainCurrentFloor (int num) { throw new System.NotImplementedException (RUN); }
	public void SetNewFloor () { throw new System.NotImplementedException (RUN); }
	public void ResetFloorRoomsData () { throw new System.NotImplementedException (RUN); }
	public double GetSpreadCurseValue (string key) { throw new System.NotImplementedException (RUN); }
	public bool ContainCurrentRoomState (string key) { throw new System.NotImplementedException (RUN); }
	public string NewRecentRoomType () { throw new System.NotImplementedException (RUN); }
	public int LuckedRangingValue (int min, int max, int width = 0) { throw new System.NotImplementedException (RUN); }
	public StoredEquipData CreateForgedEquip (int pos) { throw new System.NotImplementedException (RUN); }
	public StoredEquipData CreateNewEquipForCapture (ExMasterData enemy, int pos, int a, int b) { throw new System.NotImplementedException (RUN); }
	public void RemoveRecentEvent () { throw new System.NotImplementedException (RUN); }
	public void InsertRecentEvent (string type) { throw new System.NotImplementedException (RUN); }
	public void AddLastEvent (string type) { throw new System.NotImplementedException (RUN); }
	public bool IsChangedRoom () { throw new System.NotImplementedException (RUN); }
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
