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
			list.Add(new GridSelectCharaRow.SelectCharaRowData() {
				ThisChara = chara,
				OnTapEvent = (t, row) => Singleton<ControllerTown>.Instance.OnClickSelectChara(chara)
			});
		}
		list.Add(new GridSelectCharaRow.SelectCharaRowData() {
			OnTapEvent = (t, row) => Singleton<ControllerTown>.Instance.OnClickOpenCharaCreation()
		});
		SetData(list);
	}

	/// <summary>
	/// The best scores of a category, highest first, each with its rank; the versus category
	/// shows wins.
	/// </summary>
	public void SetListForRanking(string category) {
		int state = category == ControllerMain.JobRankingKey("Versus-Result") ? 2 : 1;
		EndpointManager.GetRankingList(category, (t, res) => SetScoreRows(res, state));
	}

	/// <summary>
	/// The latest deaths, newest first.
	/// </summary>
	public void SetListForRecentDead(string scoreKey) {
		if (!DeployManager.HasInternet) {
			SetScoreRows(null, 1);
			return;
		}
		GameServerHelper.GetScoreRecent(scoreKey, 50, 50, (t, m, n, res) => SetScoreRows(res, 1));
	}

	// Each row's corpse (its posted detail) shown as a character.
	void SetScoreRows(List<StoredScoreData> res, int state) {
		var list = new List<GridSelectCharaRow.SelectCharaRowData>();
		if (res != null) {
			foreach (var row in res) {
				var corpse = StoredData.LoadJson<StoredCorpseData>(row.detail);
				var chara = new StoredCharaData() {
					ByName = corpse.Battler.ByName, JobID = corpse.Battler.JobID, CurrentFloor = corpse.CurrentFloor,
					CurrentScore = row.score, ThisDungeonTypes = corpse.Battler.ThisDungeonTypes, CharaBattler = corpse.Battler
				};
				chara.DispImage = chara.ThisJob().DispImage;
				list.Add(new GridSelectCharaRow.SelectCharaRowData() {
					ThisChara = chara,
					StateFor = state, Ranking = list.Count + 1, Score = row.score
				});
			}
		}
		SetData(list);
	}
}
