using System.Collections.Generic;

/// <summary>
/// One action of an event scene's YesData/NoData JSON array: a row of string cells, its kind in
/// "Type" ("GainParam", "Trap", "AddBattle", ...).
/// </summary>
public class EventSceneActionData : Dictionary<string, string>
{
	public EventSceneActionData () {}

	public string Type ()
	{
		string t;
		return TryGetValue ("Type", out t) ? t : string.Empty;
	}
}
