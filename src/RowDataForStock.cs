using System;

/// <summary>
/// A stock row as the game reads it (GameServerHelper.GetStock results).
/// </summary>
public class RowDataForStock
{
	public string open_key = string.Empty;
	public string poster = string.Empty;
	public string type = string.Empty;
	public string body = string.Empty;
	public double value;
	public DateTime updated;

	public RowDataForStock () {}

	public static RowDataForStock ConvertEPToGame (EPRowDataForStock row)
	{
		return new RowDataForStock () {
			open_key = row.open_key,
			poster = row.poster,
			type = row.type,
			body = row.body,
			value = row.value,
			updated = row.updated
		};
	}
}
