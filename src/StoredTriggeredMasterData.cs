using System.Collections.Generic;

/// <summary>
/// Mission progress: Values holds the progress by mission ID, Dealing the missions whose reward is
/// due, Finished the missions whose reward was taken.
/// </summary>
public class StoredTriggeredMasterData
{
	public Dictionary<string, double> Values = new Dictionary<string, double> ();
	public List<string> Dealing = new List<string> ();
	public List<string> Finished = new List<string> ();

	public StoredTriggeredMasterData () {}

	/// <summary>
	/// The mission's reward was given: it leaves Dealing and is marked Finished.
	/// </summary>
	public void AfterDeal (ExMasterData mission)
	{
		Dealing.Remove (mission.ID);
		if (!Finished.Contains (mission.ID)) {
			Finished.Add (mission.ID);
		}
	}
}
