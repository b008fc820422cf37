// Character creation: panel 4's CharaCreationManager (ControllerTown.Creation) with its
// lines, dropdowns, grid pickers and the status list, as the scene holds them.
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		static partial void TownCreation(ControllerTown town, GameObject[] panels) {
			var c = town.Creation;
			c.TxtsNameEn = new TextAsset("Alan,Bella,Cedric,Dana,Edgar,Fiona");
			c.TxtsNameJp = new TextAsset("アラン,ベラ,セドリック,ダナ,エドガー,フィオナ");
			// Each line holds its dropdown, icon and row.
			Under(c.GOFood, c.DDFood, c.ImgIconFood, c.FoodRow);
			Under(c.GOAmulet, c.DDAmulet, c.ImgIconAmulet, c.AmulRow);
			Under(c.GODungeon, c.LblDistDungeon);
			// The pickers: each grid inside its list panel, hidden until opened.
			Under(c.GOListjob, c.GridListJob);
			Under(c.GOListCommon, c.LblSelListHeader, c.GridListOther);
			Under(c.GOListDungeon, c.GridListDungeon);
			c.GridListJob.RowPrefab = Prefab(typeof(GridSelectJobRow), c.GridListJob.transform);
			c.GridListOther.RowPrefab = Prefab(typeof(GridAnyDictRow), c.GridListOther.transform);
			c.GridListDungeon.RowPrefab = Prefab(typeof(GridDungeonRow), c.GridListDungeon.transform);
			// The new character's parameters.
			if (c.StatusList.Rows == null) c.StatusList.Rows = Make<GridParamRowManager>("Rows", c.StatusList.transform);
			c.StatusList.Rows.RowPrefab = Prefab(typeof(GridParamRow), c.StatusList.Rows.transform);
			// The free-cost icons, shown while a key is in use.
			var icon = new GameObject("IconFreeCost");
			icon.transform.SetParent(c.transform, false);
			c.IconFreeCosts = new[] { icon };
			// The dropdowns call their handlers, as the scene wires them.
			c.DDJob.onValueChanged.AddListener(i => c.OnSelectJob());
			c.DDFood.onValueChanged.AddListener(i => c.OnSelectFood());
			c.DDAmulet.onValueChanged.AddListener(i => c.OnSelectAmulet());
			c.DDConsumable.onValueChanged.AddListener(i => c.OnSelectConsumable());
			Hide(c, "GOListjob", "GOListCommon", "GOListDungeon", "StatusList");
		}

		/// Moves the children under parent, in order.
		static void Under(GameObject parent, params Component[] children) {
			foreach (var ch in children) ch.transform.SetParent(parent.transform, false);
		}
	}
}
