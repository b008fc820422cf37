using System.Collections.Generic;

/// <summary>
/// One room of a floor: its colour, its room state (Order of a "roomstate" master, 0 for none),
/// extra states, and the events queued in it.
/// </summary>
public class StoredRoomData : StoredData
{
	public bool Closed;
	public int RoomColor;
	public int RoomState;
	public List<int> RoomStates = new List<int> ();
	public List<StoredRoomEventData> NewRoomEvents = new List<StoredRoomEventData> ();

	public StoredRoomData () {}

	/// <summary>
	/// The "roomstate" master whose Order is RoomState; null when the room has none.
	/// </summary>
	public ExMasterData ThisRoomState ()
	{
		if (RoomState == 0) {
			return null;
		}
		return Masters.GetOneByCond ("roomstate", r => (int)r.Order == RoomState);
	}

	const string RUN = "A run in the main scene: rooms, events and battles, to victory, defeat or escape";

	public bool ContainRoomState (string key) { throw new System.NotImplementedException (RUN); }
	public void AddEvent (string type, int eventType = 0) { throw new System.NotImplementedException (RUN); }
	public void AddEvent (StoredRoomEventData ev) { throw new System.NotImplementedException (RUN); }
	public StoredRoomEventData Recent () { throw new System.NotImplementedException (RUN); }
}
