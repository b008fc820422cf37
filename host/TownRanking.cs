// The town's ranking (panel 6) and versus screens (panel 11 versus, panel 12 versus home), as the scene holds them.
using UnityEngine;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		static partial void TownRanking(ControllerTown town, GameObject[] panels) {
			// Panel 6: the ranking rows are ControllerTown's RankList; the category list opens over them.
			var ranking = Make<RankingManager>("RankingManager", panels[6].transform);
			Object.DestroyImmediate(ranking.RankList.gameObject);
			ranking.RankList = town.RankList;
			town.RankList.RowPrefab = Prefab(typeof(GridSelectCharaRow), town.RankList.transform);
			ranking.CategoryList.transform.SetParent(ranking.GOCategoryList.transform, false);
			ranking.CategoryList.RowPrefab = Prefab(typeof(GridAnyDictRow), ranking.CategoryList.transform);
			Hide(ranking, "GOCategoryList", "BtnPlatform");

			// Panels 11 and 12.
			var versus = Make<TownVersusManager>("TownVersusManager", panels[11].transform);
			Hide(versus, "Permanents");
			Make<TownVersusHomeManager>("TownVersusHomeManager", panels[12].transform);
		}
	}
}
