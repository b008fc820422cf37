using System.Collections.Generic;

/// <summary>
/// A list of characters (GridSelectCharaRow): the player's own characters, or ranking rows.
/// </summary>
public class SelectCharaListManager : GridPanelBase
{
	/// <summary>
	/// The player's characters in progress, each continuing its run when tapped, then the "new" row
	/// that opens character creation.
	/// </summary>
	public void SetListForSelect() {
		var list = new List<GridSelectCharaRow.SelectCharaRowData>();
		foreach (var chara in UserData.ThisData.Charas) {
			if (chara.CharaBattler != null && chara.CharaBattler.IsDead()) {
				continue;
			}
			var target = chara;
			list.Add(new GridSelectCharaRow.SelectCharaRowData() {
				ThisChara = target,
				OnTapEvent = (t, row) => Singleton<ControllerTown>.Instance.OnClickSelectChara(target)
			});
		}
		list.Add(new GridSelectCharaRow.SelectCharaRowData() {
			OnTapEvent = (t, row) => Singleton<ControllerTown>.Instance.OnClickOpenCharaCreation()
		});
		SetData(list);
	}

	public void SetListForRanking(string category) {
		throw new System.NotImplementedException("Ranking lists and the versus screens");
	}

	public void SetListForRecentDead(string scoreKey) {
		throw new System.NotImplementedException("Ranking lists and the versus screens");
	}
}
