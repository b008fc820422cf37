/*
 * Draws a character slot in one of three layouts chosen by StateFor: 1 is a ranking row with
 * floor, score and rank; 2 is a versus row with a win count; any other value is a plain list row.
 * A slot with no ThisChara shows only the "new" label.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridSelectCharaRow : GridRowBase<GridSelectCharaRow.SelectCharaRowData> {
	public RawImage ImgChara;
	public Text LblName , LblNew;
	public class SelectCharaRowData : RowDataBase{
		public StoredCharaData ThisChara;
		public int StateFor = 0;
		public int Ranking;
		public bool HasMessage;
		public double Score;
		public bool ContainChara(){
			return ThisChara != null;
		}
	}

	public override void SetVisual ()
	{
		base.SetVisual ();
		// StateFor 1 and 2 apply only when a character is present; without one, the slot falls
		// through to the empty layout.
		if (ThisData.StateFor == 1 && ThisData.ContainChara ()) {
			ImgChara.gameObject.SetActive (true);
			TextureManager.SetImage (ImgChara, ThisData.ThisChara.DispImage);
			// The template takes eight arguments in this order, and HasMessage adds a green marker
			// as the seventh.
			LblName.text = L.S ("WORD_SET_RANKING_ROW", ThisData.ThisChara.ByName, 
				ThisData.ThisChara.ThisJob ().DispName,
				ThisData.ThisChara.CharaBattler.Level.ToString (),
				ThisData.ThisChara.CurrentFloor.ToString (),
				ThisData.ThisChara.CurrentScore.ToString (), 
				ThisData.Ranking.ToString (),
				ThisData.HasMessage ? "<color=#0F0> ...!</color>" : string.Empty,
				ControllerMain.DungeonNameForShareWithColor(this.ThisData.ThisChara.CharaBattler.ThisDungeonTypes) );
			LblName.gameObject.SetActive (true);
			LblNew.gameObject.SetActive (false);
		} else if (ThisData.StateFor == 2 && ThisData.ContainChara ()) {
			ImgChara.gameObject.SetActive (true);
			TextureManager.SetImage (ImgChara, ThisData.ThisChara.DispImage);
			// Keeps the same eight argument positions as the ranking row: the fourth is the win
			// count, and the fifth and eighth are empty strings.
			LblName.text = L.S ("WORD_SET_VERSUS_RANKING_ROW", ThisData.ThisChara.ByName, 
				ThisData.ThisChara.ThisJob ().DispName,
				ThisData.ThisChara.CharaBattler.Level.ToString (),
				L.S ("WORD_WIN_NUM", ThisData.Score.ToString ()),
				string.Empty,
				ThisData.Ranking.ToString (),
				ThisData.HasMessage ? "<color=#0F0> ...!</color>" : string.Empty,
				string.Empty );
			LblName.gameObject.SetActive (true);
			LblNew.gameObject.SetActive (false);
		} else if (ThisData.ContainChara ()) {
			ImgChara.gameObject.SetActive (true);
			TextureManager.SetImage (ImgChara, ThisData.ThisChara.DispImage);
			// This layout reads ThisDungeonTypes from the character, while the ranking layout
			// reads it from CharaBattler.
			LblName.text = L.S ("WORD_SET_LIST_CHARA_ROW", ThisData.ThisChara.ByName, 
				ThisData.ThisChara.ThisJob ().DispName,
				ThisData.ThisChara.CharaBattler.Level.ToString (),
				ThisData.ThisChara.CurrentFloor.ToString (),
				ControllerMain.DungeonNameForShareWithColor(this.ThisData.ThisChara.ThisDungeonTypes) );
			LblName.gameObject.SetActive (true);
			LblNew.gameObject.SetActive (false);
		} else {
			ImgChara.gameObject.SetActive (false);
			// Clearing the name stops text from an earlier binding showing up in an empty slot.
			LblName.text = string.Empty;
			LblName.gameObject.SetActive (false);
			LblNew.gameObject.SetActive (true);
		}
	}

}
