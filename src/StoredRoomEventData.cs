/// <summary>
/// One event queued in a room: its type and event number, and for a pick-up the slot and the
/// item or skill offered.
/// </summary>
public class StoredRoomEventData : StoredData
{
	public string RoomType = string.Empty;
	public int RoomEventType;
	public int PickingPos;
	public StoredEquipData PickingItem;
	public string PickingSkillID = string.Empty;

	public StoredRoomEventData () {}
}
