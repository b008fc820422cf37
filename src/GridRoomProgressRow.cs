/*
 * Draws one room of a room-progress list and passes clicks to RoomProgressManager. RoomRowData
 * works out, from the current character's state, whether the room is open, reachable, visible, and
 * whether its color is visible. SetVisual combines these results: a hidden room shows a "can't
 * see" label, while a visible room shows up to four type or state icons plus a mission marker, and
 * the background is tinted by RoomColor. Index 0 marks the current position, and a click passes
 * index - 1 to the manager. SetVisual also subscribes itself to the battler's scout-change event,
 * so the row redraws when that event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GridRoomProgressRow : GridRowBase<GridRoomProgressRow.RoomRowData> {

	public class RoomRowData : RowDataBase{
		public StoredRoomData ThisRoom;
		public int index;
		/// <summary>
		/// The Through param is checked first, so it overrides even a closed room; the two further
		/// blocks apply only to the row at index 1.
		/// </summary>
		public bool Opened(){
			if (ControllerMain.CurrentChara.CharaBattler.HasParam ("Through")) {
				return true;
			}
			if (ThisRoom.Closed) {
				return false;
			}
			if (index == 1 && ControllerMain.CurrentChara.CharaBattler.GetParamValue ("Grate") > 0) {
				return false;
			}
			if (index == 1 && ControllerMain.CurrentChara.GetSpreadCurseValue ("FSP00042") > 0) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Without teleport, any row past index 2 is unreachable; for example, index 3 returns
		/// false and index 2 returns true.
		/// </summary>
		public bool CanReach(){
			if (!ControllerMain.CanTeleport ()) {
				if (index > 2) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// The darkness checks come before Through, so Through cannot override them; past index 2,
		/// the Scout param or one of the three listed room states is needed.
		/// </summary>
		public bool CanSee(){
			if (ControllerMain.CurrentChara.GetSpreadCurseValue ("Dark") > 0) {
				return false;
			}
			if (ControllerMain.CurrentChara.ContainCurrentRoomState ("RoomLeaf")) {
				return false;
			}
			if (ControllerMain.CurrentChara.CharaBattler.HasParam ("Through")) {
				return true;
			}
			if (index > 2) {
				if( !ControllerMain.CurrentChara.CharaBattler.HasParam("Scout") &&
					!ControllerMain.CurrentChara.ContainCurrentRoomState("RoomTorch") &&
					!ControllerMain.CurrentChara.ContainCurrentRoomState("RoomChamber") &&
					!ControllerMain.CurrentChara.ContainCurrentRoomState("RoomNest") ){
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Color is visible only with Scout or the RoomTorch state.
		/// </summary>
		public bool CanSeeColor(){
			if (ControllerMain.CurrentChara.CharaBattler.HasP ("Scout")) {
				return true;
			}
			if (ControllerMain.CurrentChara.ContainCurrentRoomState ("RoomTorch")) {
				return true;
			}
			return false;
		}
	}

	public Text LblCurrent;
	public Button BtnSelect;
	public Image ImgBack , IconMission;
	public Text LblColor;
	public GridRoomTypeRow[] TypesIcons;

	public override void SetVisual ()
	{
		base.SetVisual ();
		var cansee = this.ThisData.CanSee ();
		var OpenFlag = this.ThisData.Opened ();
		bool SeeColorFlag = this.ThisData.CanSeeColor ();

		// Shared parts are reset on every call, because the same row is redrawn for different
		// rooms.
		BtnSelect.interactable = true;
		LblCurrent.text = L.S ("WORD_CURRENT_POINT");
		LblCurrent.gameObject.SetActive( this.ThisData.index == 0 );
		foreach (var item in TypesIcons) {
			item.gameObject.SetActive (false);
		}
		IconMission.gameObject.SetActive (false);

		// This cut to the first three events changes the stored room data itself, not only what
		// this row shows.
		if( this.ThisData.ThisRoom.NewRoomEvents.Count > 3 ){
			this.ThisData.ThisRoom.NewRoomEvents = this.ThisData.ThisRoom.NewRoomEvents.Take (3).ToList ();
		}
		if (!OpenFlag) {
			LblCurrent.gameObject.SetActive (false);
		} else if (cansee) {
			LblColor.gameObject.SetActive( true );
			var IconDataList = new StringSet ();
			// Event icons are added only when the room is neither Closed nor in the RoomClosed
			// state.
			if (!this.ThisData.ThisRoom.Closed) {
				if (!this.ThisData.ThisRoom.ContainRoomState ("RoomClosed")) {
                    this.ThisData.ThisRoom.NewRoomEvents.ForEach (re => {
                        IconDataList.Gain (re.RoomType);
                    });
                }
			}
			// A non-zero RoomState counts as one, plus one for each RoomStates entry; for example,
			// RoomState 3 with one entry gives 1 + 1 = 2, which collapses into a single
			// "multi-state" icon.
			if ((this.ThisData.ThisRoom.RoomState == 0 ? 0 : 1) + this.ThisData.ThisRoom.RoomStates.Count >= 2) {
				IconDataList.Gain ("multi-state");
			} else {
				if (this.ThisData.ThisRoom.RoomState != 0) {
					IconDataList.Gain (this.ThisData.ThisRoom.ThisRoomState().ID);
				}
				this.ThisData.ThisRoom.RoomStates.ForEach( st => {
					// Each RoomStates entry is matched against the Order of the roomstate masters.
					var state = Masters.GetOneByCond ("roomstate", r => r.Order == st);
					IconDataList.Gain( state.ID );
				});
			}

			// TypesIcons is indexed by position below, so it must have at least as many entries as
			// the icons kept here.
			while (IconDataList.Count > 4) {
				IconDataList.RemoveAt (4);
			}
			int idx = 0;
			IconDataList.ForEach (key => {
				var data = TypesIcons[idx];
				data.gameObject.SetActive( true );
				data.SetRoomData (key);
				idx++;
			});

			// The mission marker checks the room color key first and then the ID of the current
			// room state.
			if( Singleton<UserData>.Instance.HasMissionForMaster (":Room" + this.ThisData.ThisRoom.RoomColor) ){
				IconMission.gameObject.SetActive (true);
			}else if( this.ThisData.ThisRoom.ThisRoomState()!= null && Singleton<UserData>.Instance.HasMissionForMaster ( this.ThisData.ThisRoom.ThisRoomState().ID )){
				IconMission.gameObject.SetActive (true);
			}

		} else {
			LblColor.gameObject.SetActive( false );
			LblCurrent.text = L.S ("WORD_CANT_SEE");
			LblCurrent.gameObject.SetActive( true );
		}

		// An opened room with visible color gets the RoomColor palette, where values other than 1
		// to 6 fall to grey text on black; an opened room without visible color gets black; a room
		// that is not open gets light grey.
		if (OpenFlag) {
			if( SeeColorFlag){
				switch (this.ThisData.ThisRoom.RoomColor) {
				case 1:
					ImgBack.color = new Color (0.2f, 0f, 0f, 1f);
					LblColor.color = new Color (1f, 0f, 0f);
					break;
				case 2:
					ImgBack.color = new Color (0f, 0.1f, 0f, 1f);
					LblColor.color = new Color (0f, 1f, 0f);
					break;
				case 3:
					ImgBack.color = new Color (0f, 0f, 0.2f, 1f);
					LblColor.color = new Color (0f, 0f, 1f);
					break;
				case 4:
					ImgBack.color = new Color (0.1f, 0f, 0.1f, 1f);
					LblColor.color = new Color (1f, 0f, 1f);
					break;
				case 5:
					ImgBack.color = new Color (0.1f, 0.1f, 0f, 1f);
					LblColor.color = new Color (1f, 1f, 0f);
					break;
				case 6:
					ImgBack.color = new Color (0f, 0.1f, 0.1f, 1f);
					LblColor.color = new Color (0f, 1f, 1f);
					break;
				default:
					ImgBack.color = Color.black;
					LblColor.color = new Color (0.3f, 0.3f, 0.3f);
					break;
				}
			}else {
				ImgBack.color = Color.black;
				LblColor.color = Color.black;
			}
		} else {
			LblColor.color = new Color( 0.8f , 0.8f , 0.8f );
			ImgBack.color = new Color (0.8f, 0.8f, 0.8f, 1f);
		}

		// Removing before adding keeps a single registration, even though SetVisual runs many
		// times.
		ControllerMain.CurrentChara.CharaBattler.OnChangeScout ().RemoveListener (SetVisual);
		ControllerMain.CurrentChara.CharaBattler.OnChangeScout ().AddListener( SetVisual );


	}
	/// <summary>
	/// Shows a toast and stops if the room is not open or not reachable; otherwise index 1 selects
	/// next room 0.
	/// </summary>
	public override void OnClickEvent ()
	{
		base.OnClickEvent ();
		if (!this.ThisData.Opened ()) {
			ToastManager.AddBody (L.S ("TEXT_ALERT_ISNT_OPENED"));
			return;
		}
		if (!this.ThisData.CanReach ()) {
			ToastManager.AddBody (L.S ("TEXT_ALERT_CANT_REACH"));
			return;
		}
		// The scene is searched for the manager on every click.
		FindObjectOfType<RoomProgressManager> ().OnClickSelectNextRoom ( this.ThisData.index - 1 );
	}
}
