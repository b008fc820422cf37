// The town's dictionaries (panel 5) and statistics (panel 14), as the scene holds them.
using UnityEngine;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		static partial void TownDicts(ControllerTown town, GameObject[] panels) {
			// Panel 5: the dictionary list, its blank cells, the enemy dialog and the legendary arm's params.
			town.ListDicts.RowPrefab = Prefab(typeof(GridAnyDictRow), town.ListDicts.transform);
			town.ListDicts.GOBlank = Prefab(typeof(GridAnyDictRow), town.ListDicts.transform);
			var visual = Make<DictVisualManager>("DictVisualManager", panels[5].transform);
			visual.EquipState.transform.SetParent(visual.transform, false);
			visual.EquipState.Rows.RowPrefab = Prefab(typeof(GridParamRow), visual.EquipState.Rows.transform);
			Hide(visual, "GOPanel", "EquipState");

			// Panel 14: the player's counters and completion rates, then one row a job.
			town.Statics.RowPrefab = Prefab(typeof(GridCharaAnalyticsRow), town.Statics.transform);
			var analytics = Make<UserAnalyticsManager>("UserAnalyticsManager", panels[14].transform);
			var targets = new System.Collections.Generic.List<TextForUserAnalytics>();
			foreach (UserData.ANALYTICS_KEY k in System.Enum.GetValues(typeof(UserData.ANALYTICS_KEY))) {
				var t = Make<TextForUserAnalytics>(k.ToString(), analytics.transform);
				t.UserKey = k;
				targets.Add(t);
			}
			foreach (TextForUserAnalytics.COMPLETE_KEY k in System.Enum.GetValues(typeof(TextForUserAnalytics.COMPLETE_KEY))) {
				var t = Make<TextForUserAnalytics>(k.ToString(), analytics.transform);
				t.UseComplete = true;
				t.ComKey = k;
				targets.Add(t);
			}
			analytics.Targets = targets.ToArray();
		}
	}
}
