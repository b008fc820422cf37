using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The main scene's route panel: the room the character stands in (row 0) and the rooms ahead.
/// </summary>
public class RoomProgressManager : MonoBehaviour
{
	public GridPanelBase RoomList;

	public void SetList() {
		var chara = ControllerMain.CurrentChara;
		var rooms = new[] { chara.CurrentRoom }.Concat(chara.NextRooms).ToList();
		RoomList.SetData(rooms.Select((r, i) => new GridRoomProgressRow.RoomRowData() { ThisRoom = r, index = i }).ToList());
	}

	/// <summary>
	/// Enters the index-th room ahead (the rooms before it are passed by): the floor's room count
	/// rises, camp items cool down a room, new rooms come into view, and the room's events open.
	/// </summary>
	public void OnClickSelectNextRoom(int index) {
		var chara = ControllerMain.CurrentChara;
		if (index < 0 || !ControllerMain.CanOperate) {
			return;
		}
		chara.CurrentRoom = chara.NextRooms[index];
		chara.NextRooms.RemoveRange(0, index + 1);
		chara.ProgressInFloor++;
		chara.CharaBattler.Skills.Where(s => s.ThisSkill().CampItem).ToList().ForEach(s => s.ReduceCooldown());
		chara.FillNextRooms();
		ControllerMain.Instance.OpenCurrentEvent();
	}
}
