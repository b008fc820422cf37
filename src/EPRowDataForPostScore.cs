/// <summary>
/// A score row as posted to the game server (score/post/, score/update/):
/// {openkey, poster, score, search, body}.
/// </summary>
public class EPRowDataForPostScore
{
	public string openkey = string.Empty;
	public string poster = string.Empty;
	public double score;
	public string search = string.Empty;
	public string body = string.Empty;

	public EPRowDataForPostScore () {}

	public static EPRowDataForPostScore NewInstance (string openkey, string poster, double score, string search, string body)
	{
		return new EPRowDataForPostScore () { openkey = openkey, poster = poster, score = score, search = search, body = body };
	}
}
