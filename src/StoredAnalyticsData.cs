using System.Collections.Generic;

/// <summary>
/// Statistics: totals by key (UserData.ANALYTICS_KEY names or any string), per-job values, and the
/// per-job cleared marks (dungeon IDs, "ID-Last", ANALYTICS_CLEAR names). Used for the player
/// (StoredUserData2.Analytics) and for one run (StoredCharaData.Statistic).
/// </summary>
public class StoredAnalyticsData
{
	public Dictionary<string, double> Values = new Dictionary<string, double> ();
	public Dictionary<string, Dictionary<string, double>> JobValues = new Dictionary<string, Dictionary<string, double>> ();
	public Dictionary<string, List<string>> JobCleared = new Dictionary<string, List<string>> ();

	public StoredAnalyticsData () {}

	public void AddValue (string key, double value)
	{
		double cur;
		Values.TryGetValue (key, out cur);
		Values [key] = cur + value;
	}
}
