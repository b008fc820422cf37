using System;

/// <summary>
/// A score row as the game server returns it (score/self/, high/, rand/, recent/, range/):
/// {openkey, category, poster, score, search, detail, updated}; detail is the body that was posted
/// (a gift's JSON, a corpse's JSON).
/// </summary>
public class StoredScoreData : StoredData
{
	public string openkey = string.Empty;
	public string category = string.Empty;
	public string poster = string.Empty;
	public double score;
	public string search = string.Empty;
	public string detail = string.Empty;
	public DateTime updated;

	public StoredScoreData () {}
}
