// The town's entry parts, as the scene holds them: the news list (under GONewsList), the season
// panel's point labels (panel 8) and the header labels of the counted items.
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		static partial void TownEntry(ControllerTown town, GameObject[] panels) {
			// The news list fills itself when GONewsList opens: a row is a button with a title label.
			var news = Make<NewsListManager>("NewsListManager", town.GONewsList.transform);
			var row = Prefab(typeof(NewsPrefabRowManager), news.transform);
			row.AddComponent<Button>();
			Make<Text>("LblTitle", row.transform);
			news.RowPrefab = row;

			// Panel 8: the season's points beside LblSeasonPoint; the menu panel: the other counters.
			Headers(panels[8].transform, LblHeaderSoulstone.LblType.SEASON_TOTAL);
			Headers(panels[1].transform, LblHeaderSoulstone.LblType.HIGHSCORE, LblHeaderSoulstone.LblType.DRIEDLEAF, LblHeaderSoulstone.LblType.REBIRTH,
				LblHeaderSoulstone.LblType.FREECHEST, LblHeaderSoulstone.LblType.FREEPASS);
		}
	}
}
