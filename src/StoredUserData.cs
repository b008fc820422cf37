using System.Collections.Generic;

/// <summary>
/// The old save format (LitJson, PlayerPrefs or ES2 key "VrDU6U0tEsKiCa38"). LoadUserManager2 reads
/// it once at the init scene and UserData.ConvertUserDataTo2 turns it into a StoredUserData2.
/// </summary>
public class StoredUserData
{
	public string UserID;
	public Currency Soulstone = new Currency ();
	public NumberSet FlagOfDeath = new NumberSet ();
	public StringSet StrSet = new StringSet ();
	public PossItems FreeVals = new PossItems ();
	public Dictionary<string, string> PossKeys = new Dictionary<string, string> ();
	// IDs of the jobs owned.
	public List<string> JobList = new List<string> ();

	public StoredUserData () {}
}
