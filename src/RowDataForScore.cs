/*
 * Builds a score row from a dictionary of strings: each key that is present is copied into its
 * field, and a missing key leaves the field's default. Score and updated are parsed with the
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A score row read from a list of string dictionaries (the keys of StoredScoreData).
/// </summary>
public class RowDataForScore
{
	public string openkey = string.Empty;
	public string category = string.Empty;
	public string poster = string.Empty;
	public double score;
	public string search = string.Empty;
	public string detail = string.Empty;
	public DateTime updated;

	public RowDataForScore () {}

	public static RowDataForScore ConvertEPToGame (Dictionary<string, string> row)
	{
		string v;
		var res = new RowDataForScore ();
		if (row.TryGetValue ("openkey", out v)) res.openkey = v;
		if (row.TryGetValue ("category", out v)) res.category = v;
		if (row.TryGetValue ("poster", out v)) res.poster = v;
		// A score that fails to parse, such as "abc", leaves score at 0.
		if (row.TryGetValue ("score", out v)) double.TryParse (v, NumberStyles.Float, CultureInfo.InvariantCulture, out res.score);
		if (row.TryGetValue ("search", out v)) res.search = v;
		if (row.TryGetValue ("detail", out v)) res.detail = v;
		// A date that fails to parse leaves updated at DateTime.MinValue.
		if (row.TryGetValue ("updated", out v)) DateTime.TryParse (v, CultureInfo.InvariantCulture, DateTimeStyles.None, out res.updated);
		return res;
	}
}
