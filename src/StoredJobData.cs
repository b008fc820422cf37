using System.Collections.Generic;

/// <summary>
/// A job the player owns (ID is the "job" master ID) and the remodels / lab parts fitted to it.
/// </summary>
public class StoredJobData : MasterID
{
	public List<StoredStateData> Remodels = new List<StoredStateData> ();

	public StoredJobData () {}
}
