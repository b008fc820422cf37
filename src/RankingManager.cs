/*
 * Drives a ranking screen through the static SelectedListKey. Every entry point sets that key,
 * usually with the title label, then calls OnChangeDDRankingJob, which picks the list RankList
 * loads. The key "Recent" loads recent deaths. Any other key, depending on the N() check, is
 * either passed through ControllerMain.JobRankingKey or causes the label to be cleared and the
 * overall ScoreKey ranking to be loaded. Keys come from "Versus-Result", "Season-" plus an ID, or
 * a job ID. The category picker builds one row per option and routes taps back through
 * OnSelectCategory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class RankingManager : Singleton<RankingManager> {

	public GameObject GOCategoryList;
	public GridPanelBase CategoryList;
	public SelectCharaListManager RankList;
	public Text LblName;
	public Button BtnPlatform;

	/// <summary>
	/// Because the key is static, the selection is shared by all instances and survives closing the
	/// screen; OpenRanking clears it.
	/// </summary>
	public static string SelectedListKey = string.Empty;

	public void OpenRanking () {
		// When offline, close the loading indicator and show a dialog instead of loading any list.
		if (!DeployManager.HasInternet) {
			LoadingManager.CloseLoading();
			DialogManager.OpenDialog(L.S("TEXT_ALERT_OFFLINE_RANKING"), L.S("WORD_CLOSE"));
			return;
		}

		SelectedListKey = string.Empty;
		// The overall ranking is loaded first, then OnChangeDDRankingJob chooses again with the
		// just-cleared key.
		RankList.SetListForRanking(DeployManager.Values.ScoreKey);
		OnChangeDDRankingJob();
		// The platform leaderboard button is shown only when platform login is enabled and the
		// local user is authenticated.
		BtnPlatform.gameObject.SetActive(UserData.IsEnablePlatformLogin() && Social.localUser.authenticated);
	}

	public void OnChangeDDRankingJob () {
		if (SelectedListKey == "Recent") RankList.SetListForRecentDead(DeployManager.Values.ScoreKey);
		else if (!SelectedListKey.N()) RankList.SetListForRanking(ControllerMain.JobRankingKey(SelectedListKey));
		else {
			LblName.text = string.Empty;
			RankList.SetListForRanking(DeployManager.Values.ScoreKey);
		}
	}

	public void OnOpeningVersusRanking () {
		SelectedListKey = "Versus-Result";
		LblName.text = L.S("WORD_VERSUS");
		OnChangeDDRankingJob();
	}

	public void OnOpeningCurrentSeason () {
		var se = ExMasterData.CurrentSeasonEvent();
		if (se == null) return;

		SelectedListKey = "Season-" + se.ID;
		LblName.text = se.DispName;
		OnChangeDDRankingJob();
	}

	public void OnOpenSelectCategory () {
		GOCategoryList.SetActive(true);

		var list = new List<GridAnyDictRow.DictRowData> {
			new GridAnyDictRow.DictRowData {
				TexturePath = L.S("WORD_IMAGE_TOTAL_RANKING"), TitleName = L.S("WORD_TOTAL_RANKING"),
				OnTapEvent = OnSelectCategory, IncludeBody = string.Empty, Opened = true
			},
			new GridAnyDictRow.DictRowData {
				TexturePath = L.S("WORD_IMAGE_REGISTER_VERSUS2"), TitleName = L.S("WORD_VERSUS"),
				OnTapEvent = OnSelectCategory, IncludeBody = "Versus-Result", Opened = true
			},
			new GridAnyDictRow.DictRowData {
				TexturePath = L.S("WORD_IMAGE_GRAVE"), TitleName = L.S("WORD_RECENT_DEAD"),
				OnTapEvent = OnSelectCategory, IncludeBody = "Recent", Opened = true
			}
		};

		Masters.GetAll("season").ForEach(se => {
			// A season is listed once it has started and until 14 days after its end. For example,
			// a season that ended 10 days ago still shows, while one that ended 20 days ago does
			// not.
			if (se.ThisEndAt() > ServerTimeManager.Now().AddDays(-14.0f) && ServerTimeManager.Now() > se.ThisStartAt()) {
				list.Add(new GridAnyDictRow.DictRowData {
					TexturePath = se.DispImage, TitleName = se.DispName, OnTapEvent = OnSelectCategory,
					IncludeBody = "Season-" + se.ID, Opened = true
				});
			}
		});

		Masters.GetAll("job").ForEach(j => {
			list.Add(new GridAnyDictRow.DictRowData {
				TexturePath = j.DispImage, TitleName = j.DispName, OnTapEvent = OnSelectCategory,
				IncludeBody = j.ID, Opened = true
			});
		});

		CategoryList.SetData(list);
	}

	public void OnSelectCategory (bool t, RowDataBase rd) {
		GOCategoryList.SetActive(false);

		// Every row comes from OnOpenSelectCategory as DictRowData, and IncludeBody carries the
		// list key.
		var rdat = rd as GridAnyDictRow.DictRowData;
		SelectedListKey = rdat.IncludeBody;
		LblName.text = rdat.TitleName;

		OnChangeDDRankingJob();
	}

	public void OnClickOpenPlatform () {
		UserData.OpenPlatformLeaderboard();
	}
}
