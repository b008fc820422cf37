using System;

/// <summary>
/// A stock row as sent to and read from the game server (stock/post/ and stock/get/):
/// {open_key, poster, type, body, value, updated}.
/// </summary>
public class EPRowDataForStock
{
	public string open_key = string.Empty;
	public string poster = string.Empty;
	public string type = string.Empty;
	public string body = string.Empty;
	public double value;
	public DateTime updated;

	public EPRowDataForStock () {}

	public static EPRowDataForStock NewInstance (string open_key)
	{
		return new EPRowDataForStock () { open_key = open_key };
	}

	public static EPRowDataForStock NewInstance (string open_key, string poster, string type, string body, DateTime updated)
	{
		return NewInstance (open_key, poster, type, body, 0, updated);
	}

	public static EPRowDataForStock NewInstance (string open_key, string poster, string type, double amount, DateTime updated)
	{
		return NewInstance (open_key, poster, type, string.Empty, amount, updated);
	}

	public static EPRowDataForStock NewInstance (string open_key, string poster, string type, string body, double value, DateTime updated)
	{
		return new EPRowDataForStock () { open_key = open_key, poster = poster, type = type, body = body, value = value, updated = updated };
	}
}
