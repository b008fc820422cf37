/// <summary>
/// One effect state (an equipment affix, a lab part, a food or temporary param): the "effect"
/// master it comes from, its ParamKey and its value.
/// </summary>
public class StoredStateData : StoredData
{
	public string EffectID = string.Empty;
	public string ParamKey = string.Empty;
	public double value;
	/// Turns left for a timed param (0: no limit).
	public int Turn;

	public StoredStateData () {}

	public ExMasterData ThisEffect ()
	{
		return Masters.GetByID (EffectID);
	}

	/// <summary>
	/// The effect's name, with the value when the effect uses a value or levels ("Name +3").
	/// </summary>
	public string VisualStateName ()
	{
		var e = ThisEffect ();
		if (e == null) {
			return ParamKey;
		}
		if (e.UseValue || e.UseLevel) {
			return e.DispName + " +" + value;
		}
		return e.DispName;
	}

	/// <summary>
	/// The effect's description and, for a levelled effect, both tiers marked by whether value
	/// reaches them (as GridParamRowManager lists them).
	/// </summary>
	public string StateDetail ()
	{
		var e = ThisEffect ();
		if (e == null) {
			return string.Empty;
		}
		var desc = e.DispDesc;
		if (e.UseLevel) {
			desc += "\n" + e.EffectDescLevel (1, value >= e.NeedLevel1);
			desc += "\n" + e.EffectDescLevel (2, value >= e.NeedLevel2);
		}
		return desc;
	}
}
