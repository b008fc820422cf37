/// <summary>
/// The main scene's controller: the run of the current character. Its rooms, events and battles
/// come with the run itself.
/// </summary>
public class ControllerMain : Singleton<ControllerMain>
{
	/// <summary>
	/// The character whose run the main scene plays.
	/// </summary>
	public static StoredCharaData CurrentChara;

	/// <summary>
	/// Whether the player's input is taken now.
	/// </summary>
	public static bool CanOperate;

	/// <summary>
	/// A skill tapped while input was locked, kept for when input opens again.
	/// </summary>
	public static StoredUsingSkillData TempSelectedSkill;

	/// <summary>
	/// Whether the battle on screen is a versus battle.
	/// </summary>
	public static bool IsVersusMode;

	/// <summary>
	/// How much one kill adds to the kill counts.
	/// </summary>
	public static int GainAchiveCount = 1;

	public static double GainFoDInThisFloor() {
		throw new System.NotImplementedException("A run in the main scene: rooms, events and battles, to victory, defeat or escape");
	}

	public static double CurrentDifficulty() {
		throw new System.NotImplementedException("A run in the main scene: rooms, events and battles, to victory, defeat or escape");
	}

	public static bool CanTeleport() {
		throw new System.NotImplementedException("A run in the main scene: rooms, events and battles, to victory, defeat or escape");
	}

	/// <summary>
	/// The name of the dungeon of the given type (its Order), in the dungeon's text color; "" when
	/// there is none.
	/// </summary>
	public static string DungeonNameForShareWithColor(int dungeonTypes) {
		var dungeon = Masters.GetOneByCond("dungeon", d => (int)d.Order == dungeonTypes);
		if (dungeon == null) {
			return string.Empty;
		}
		return L.CL(dungeon.DispName, dungeon.EffectTextColor);
	}

	/// <summary>
	/// The score category of a ranking: a job ID, "Versus-Result" or "Season-<id>" after the total
	/// ranking's key ("Score-v1.0.0-JOB00001").
	/// </summary>
	public static string JobRankingKey(string key) {
		return DeployManager.Values.ScoreKey + "-" + key;
	}

	public void SetHeaderValue() {
		throw new System.NotImplementedException("A run in the main scene: rooms, events and battles, to victory, defeat or escape");
	}

	public void OpenCurrentEvent() {
		throw new System.NotImplementedException("A run in the main scene: rooms, events and battles, to victory, defeat or escape");
	}

	public void OpenBattleLog() {
		throw new System.NotImplementedException("Ranking lists and the versus screens");
	}
}
