// The main scene (a run): ControllerMain with the room chooser, the battle panel holding
// BattleManager's battlers and skill lists and the enemy's cooldowns, and the header labels.
using System.Linq;
using UnityEngine;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		static partial void RegisterMain() {
			Engine.RegisterScene("main", BuildMain);
		}

		static void BuildMain() {
			var main = Root<ControllerMain>();
			var rooms = main.Rooms.RoomList;
			rooms.RowPrefab = Prefab(typeof(GridRoomProgressRow), rooms.transform);
			var row = rooms.RowPrefab.GetComponent<GridRoomProgressRow>();
			row.TypesIcons = Enumerable.Range(0, 4).Select(i => Make<GridRoomTypeRow>("Type" + i, row.transform)).ToArray();
			// The battle panel: the battlers, the player's skills, the escape row, then the enemy's
			// cooldowns (skill rows count in this order: GridUsableSkillRow#1 is the first skill).
			var bm = Root<BattleManager>();
			foreach (var v in new[] { bm.PlayerBattlerVisual, bm.EnemyBattlerVisual }) {
				v.transform.SetParent(main.PanelBattle.transform, false);
				v.PopupPrefab = Prefab(typeof(GridPopupRow), v.transform);
			}
			foreach (var list in new GridPanelBase[] { bm.SkillList, bm.RunawaySkillList, main.EnemySkillCDs }) {
				list.transform.SetParent(main.PanelBattle.transform, false);
				list.RowPrefab = Prefab(typeof(GridUsableSkillRow), list.transform);
			}
			main.PanelBattle.SetActive(false);
			// The versus result panel, shown when a versus battle ends.
			Make<MainVersusManager>("PanelVersusResult", main.transform).gameObject.SetActive(false);
			Headers(main, LblHeaderSoulstone.LblType.FLOOR, LblHeaderSoulstone.LblType.SCORE, LblHeaderSoulstone.LblType.SOULSTONE,
				LblHeaderSoulstone.LblType.FLAGOFDEATH);
			Activate();
		}
	}
}
