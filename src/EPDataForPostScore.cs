using System.Collections.Generic;

/// <summary>
/// A score post request body: category (table) -> "put" -> rows.
/// </summary>
public class EPDataForPostScore : Dictionary<string, Dictionary<string, List<EPRowDataForPostScore>>>
{
	public void AddPostPut (string table, EPRowDataForPostScore row)
	{
		if (!this.ContainsKey (table)) {
			this [table] = new Dictionary<string, List<EPRowDataForPostScore>> ();
		}
		if (!this [table].ContainsKey ("put")) {
			this [table] ["put"] = new List<EPRowDataForPostScore> ();
		}
		this [table] ["put"].Add (row);
	}
}
