// Panel 13 of the town: the missions and shops list (ControllerTown.MissionManager) and its rows.
using UnityEngine;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		static partial void TownMissions(ControllerTown town, GameObject[] panels) {
			var missions = town.MissionManager;
			// The row and the two trailing "about" rows are GridMissionRow prefabs.
			missions.RowPrefab = Prefab(typeof(GridMissionRow), missions.transform);
			missions.PrefabAbout1 = Prefab(typeof(GridMissionRow), missions.transform);
			missions.PrefabAbout2 = Prefab(typeof(GridMissionRow), missions.transform);
			Hide(missions, "GOEventPoint", "GOBtnHelpGSItems");
		}
	}
}
