using System.Collections.Generic;

/// <summary>
/// The data of a score list reply: {"max":int, "num":int, "data":[score rows]}.
/// </summary>
public class GameServerScoreResult
{
	public int max;
	public int num;
	public List<StoredScoreData> data = new List<StoredScoreData> ();

	public GameServerScoreResult () {}
}
