using System.Collections.Generic;
using System.Linq;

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

	/// <summary>
	/// Whether the room's state or one of its extra states has this ParamKey.
	/// </summary>
	public bool ContainRoomState (string key)
	{
		return RoomStates.Concat (new [] { RoomState }).Any (o => o != 0 && Masters.GetOneByCond ("roomstate", r => (int)r.Order == o && r.ParamKey == key) != null);
	}

	public void AddEvent (string type, int eventType = 0)
	{
		NewRoomEvents.Add (new StoredRoomEventData () { RoomType = type, RoomEventType = eventType });
	}

	public void AddEvent (StoredRoomEventData ev)
	{
		NewRoomEvents.Add (ev);
	}

	/// <summary>
	/// The event played now: the first of the queue (null when none is left).
	/// </summary>
	public StoredRoomEventData Recent ()
	{
		return NewRoomEvents.FirstOrDefault ();
	}
}
