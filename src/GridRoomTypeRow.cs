/*
 * Turns a room type key or room-state ID into a label and an icon, where the sprite name comes
 * from a localized string. Several keys share one label and icon. A key with no case is looked up
 * as a roomstate master ID and shown through SetRoomState; if nothing matches, the row is left as
 * it was. SetRoomState switches the row on, and when the current character has the Royalroad
 * param, it uses a fixed name and a localized atlas for any state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridRoomTypeRow : MonoBehaviour {

	public Text LblName;
	public Image ImgIcon;

	public void SetRoomData( string RoomType){
		switch (RoomType) {
		case "battle":
			LblName.text = L.S("WORD_ENEMY");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_ENEMY") );
			break;
		// Same label as "battle", but a different icon.
		case "risky":
			LblName.text = L.S("WORD_ENEMY");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_RISKY_ENEMY") );
			break;
		case "seasonboss":
			LblName.text = L.S ("WORD_SEASON_BOSS");
			TextureManager.SetSpriteImage (ImgIcon, "IconAtlas", L.S ("WORD_IMAGE_ICON_SEASON_BOSS"));
			break;
		case "sbattle":
			LblName.text = L.S("WORD_SPECIAL_ENEMY");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_RARE_ENEMY") );
			break;
		case "boss":
			LblName.text = L.S("WORD_BOSS");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_BOSS") );
			break;
		case "disaster":
			LblName.text = L.S("WORD_DISASTER");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_DISASTER") );
			break;
		case "pbattle":
		case "prophet":
			LblName.text = L.S ("WORD_PROPHET");
			TextureManager.SetSpriteImage (ImgIcon, "IconAtlas", L.S ("WORD_IMAGE_ICON_PROPHET_ENEMY"));
			break;
		case "conquest":
			LblName.text = L.S("WORD_CONQUEST");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_CONQUEST") );
			break;
		// These four keys share the corpse label and icon.
		case "coapse":
		case "corpse-eq":
		case "corpse-sk":
		case "corpse-lg":
			LblName.text = L.S("WORD_COPRSE");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_CORPSE") );
			break;
		case "roamer":
		case "karma-battle":
		// Same corpse label as above, but with the player-corpse icon.
		case "pcorpse":
			LblName.text = L.S("WORD_COPRSE");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_PLAYER_CORPSE") );
			break;
		case "event":
			LblName.text = L.S("WORD_EVENT");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_EVENT") );
			break;
		case "s-curse":
			LblName.text = L.S("WORD_EVENT");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_ICON_IMAGE_SPREAD_CURSE") );
			break;
		case "e-nightmare":
			LblName.text = L.S("WORD_DUNGEON_HARD");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_NIGHTMARE") );
			break;
		case "e-hell":
			LblName.text = L.S("WORD_DUNGEON_HELL");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_HELL") );
			break;
		case "e-karma":
			LblName.text = L.S("WORD_DUNGEON_KARMA");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_KARMA") );
			break;
		case "d-boss":
        case "d-boss-battle":
        case "d-boss-after":
        case "boss100":
        case "boss100-battle":
        case "boss100-after":
			LblName.text = L.S("WORD_BOSS");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ICON_DUNGEON_BOSS") );
			break;
		case "multi-state":
			LblName.text = L.S ("WORD_ROOM_STATE_MULTIPLE");
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , L.S ("WORD_IMAGE_ROOM_STATE_MULTIPLE") );
			break;
		default:
			// Falls back to matching the key against the roomstate master IDs.
			var state = Masters.GetOneByCond ("roomstate", rs => rs.ID == RoomType );
			if (state != null) {
				this.SetRoomState (state);
			}
			break;
		}
	}
	public void SetRoomState( ExMasterData state){
		// The row is switched on even when state is null.
		this.gameObject.SetActive (true);
		// The CurrentChara and CharaBattler null checks run before HasParam; the Royalroad branch
		// takes its atlas name from a localized string but still uses the state's image.
		if (ControllerMain.CurrentChara != null && ControllerMain.CurrentChara.CharaBattler != null &&  ControllerMain.CurrentChara.CharaBattler.HasParam ("Royalroad")) {
            LblName.text = L.S("MasterName-EFL00009");
			TextureManager.SetSpriteImage( ImgIcon , L.S("WORD_IMAGE_ROYAL_ROAD") , state.DispImage );
		}else if (state != null) {
			LblName.text = state.DispName;
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas" , state.DispImage );
		}
	}
}
