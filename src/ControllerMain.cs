using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The main scene's controller: the run of the current character. Its rooms, events and battles
/// come with the run itself.
/// </summary>
public class ControllerMain : Singleton<ControllerMain>
{
	/// <summary>
	/// The character whose run the main scene plays.
	/// </summary>
	public static StoredCharaData CurrentChara;

	/// <summary>
	/// Whether the player's input is taken now.
	/// </summary>
	public static bool CanOperate;

	/// <summary>
	/// A skill tapped while input was locked, kept for when input opens again.
	/// </summary>
	public static StoredUsingSkillData TempSelectedSkill;

	/// <summary>
	/// Whether the battle on screen is a versus battle.
	/// </summary>
	public static bool IsVersusMode;

	/// <summary>
	/// How much one kill adds to the kill counts.
	/// </summary>
	public static int GainAchiveCount = 1;

	/// <summary>
	/// The room chooser, the battle panel (BattleManager's visuals and skill lists sit in it), the
	/// enemy's cooldowns and the header.
	/// </summary>
	public RoomProgressManager Rooms;
	public GameObject PanelBattle;
	public GridSmallSkillCDManager EnemySkillCDs;
	public BattleHeaderManager BattleHeader;

	/// <summary>
	/// The room types played as a battle.
	/// </summary>
	static readonly string[] BattleTypes = { "battle", "risky", "boss", "sbattle", "pbattle", "seasonboss", "conquest", "disaster", "d-boss-battle", "boss100-battle", "karma-battle", "jbattle-d", "roamer" };

	/// <summary>
	/// A run starts in an empty room of its floor, four rooms ahead; a run taken up again goes on
	/// with its current event (its battle, if one was on: the saved enemy counts only while the
	/// "InBattle" flag is set).
	/// </summary>
	void Start() {
		var chara = CurrentChara;
		if (!PPFlgHelper.Get("InBattle:" + chara.OpenKey)) {
			chara.CurrentEnemyBattler = null;
		}
		if (chara.CurrentRoom == null) {
			chara.CurrentRoom = new StoredRoomData();
			chara.SetNewFloor();
			chara.ResetFloorRoomsData();
		}
		CanOperate = true;
		SetHeaderValue();
		OpenCurrentEvent();
	}

	/// <summary>
	/// FoD a win gives on this floor: the difficulty, once more every 10 floors.
	/// </summary>
	public static double GainFoDInThisFloor() {
		return CurrentDifficulty() * (1 + CurrentChara.CurrentFloor / 10);
	}

	/// <summary>
	/// 1 in the normal dungeon, 2 in nightmare, 3 in hell (ThisDungeonTypes 0-2).
	/// </summary>
	public static double CurrentDifficulty() {
		return 1 + CurrentChara.ThisDungeonTypes;
	}

	public static bool CanTeleport() {
		return CurrentChara.CharaBattler.HasParam("Teleport");
	}

	/// <summary>
	/// The name of the dungeon of the given type (its Order), in the dungeon's text color; "" when
	/// there is none.
	/// </summary>
	public static string DungeonNameForShareWithColor(int dungeonTypes) {
		var dungeon = Masters.GetOneByCond("dungeon", d => (int)d.Order == dungeonTypes);
		if (dungeon == null) {
			return string.Empty;
		}
		return L.CL(dungeon.DispName, dungeon.EffectTextColor);
	}

	/// <summary>
	/// The score category of a ranking: a job ID, "Versus-Result" or "Season-<id>" after the total
	/// ranking's key ("Score-v1.0.0-JOB00001").
	/// </summary>
	public static string JobRankingKey(string key) {
		return DeployManager.Values.ScoreKey + "-" + key;
	}

	public void SetHeaderValue() {
		BattleHeader.SetValue(CurrentChara.CurrentFloor, (int)CurrentChara.CurrentScore);
	}

	/// <summary>
	/// Opens the current room's next event: a battle, the end of the run ("defeat"), or a find
	/// (an equip or a skill, given at once; "corpse-eq" forges an equip, "corpse-lg" gives a legendary
	/// arm not held yet (else any), "corpse-sk" and "coapse" teach a learnable skill). With no event
	/// left, the room chooser opens.
	/// </summary>
	public void OpenCurrentEvent() {
		var chara = CurrentChara;
		var ev = chara.CurrentRoom.Recent();
		if (ev == null) {
			PanelBattle.SetActive(false);
			Rooms.gameObject.SetActive(true);
			Rooms.SetList();
			UserData.SaveData();
			return;
		}
		if (BattleTypes.Contains(ev.RoomType)) {
			StartBattle(ev.RoomType);
			return;
		}
		if (ev.RoomType == "defeat") {
			EndRun();
			return;
		}
		chara.RemoveRecentEvent();
		var b = chara.CharaBattler;
		if (ev.RoomType == "event") {
			OpenEventScene(Masters.GetOneByCond("eventscene", m => (int)m.Order == ev.RoomEventType));
			return;
		}
		if (ev.RoomType == "corpse-eq" && ev.PickingItem == null) {
			ev.PickingPos = Random.Range(0, 3);
			ev.PickingItem = chara.CreateForgedEquip(ev.PickingPos);
		}
		if (ev.RoomType == "corpse-lg" && ev.PickingItem == null) {
			var lg = Masters.GetOneByCond("legendarm", m => !UserData.Instance.HasLegendary(m.ID), true) ?? Masters.GetOneByCond("legendarm", m => true, true);
			ev.PickingPos = lg.ThisPos;
			ev.PickingItem = new StoredEquipData() { DispImage = lg.DispImage, States = lg.MiscStateIn(), IsLegend = true, ParentID = lg.ID };
			UserData.Instance.AddNewLegendary(lg.ID);
		}
		if ((ev.RoomType == "corpse-sk" || ev.RoomType == "coapse") && ev.PickingItem == null && S.N(ev.PickingSkillID)) {
			var learn = Masters.GetOneByCond("skill", m => m.ForLearn && !m.ForAmulet && b.Skills.All(s => s.SkillID != m.ID), true);
			ev.PickingSkillID = learn != null ? learn.ID : string.Empty;
		}
		if (ev.PickingItem != null) {
			ev.PickingItem.ThisPos = ev.PickingPos;
			b.Equips[ev.PickingPos] = ev.PickingItem;
			b.SetEquipParamList();
			b.SetCurrentParamList();
			ToastManager.AddBody(L.S("TEXT_GAINED_EQUIP", string.Join(", ", ev.PickingItem.States.Select(st => st.VisualStateName()))));
		} else if (!S.N(ev.PickingSkillID)) {
			var s = new StoredUsingSkillData();
			s.Init(b, ev.PickingSkillID);
			b.Skills.Add(s);
			UserData.Instance.AddNewSkillToDict(ev.PickingSkillID);
			ToastManager.AddBody(L.S("TEXT_GAINED_SKILL", s.DispName()));
		}
		OpenCurrentEvent();
	}

	/// <summary>
	/// Builds the enemy (unless a battle was on) and opens the battle screen; an escape button
	/// comes in any battle but a boss's.
	/// </summary>
	void StartBattle(string type) {
		var chara = CurrentChara;
		if (chara.CurrentEnemyBattler == null && (type == "roamer" || type == "karma-battle")) {
			// Another player's corpse: a random row of the total ranking (its detail); with none
			// (offline, or no row yet) an enemy row of the room as in a plain battle.
			EndpointManager.GetRankingRand(DeployManager.Values.ScoreKey, (ok, rows) => {
				var row = rows == null ? null : rows.FirstOrDefault();
				chara.CurrentEnemyBattler = row != null ? CorpseEnemy(StoredData.LoadJson<StoredCorpseData>(row.detail).Battler) : NewEnemy(type);
				StartBattle(type);
			});
			return;
		}
		if (chara.CurrentEnemyBattler == null) {
			chara.CurrentEnemyBattler = NewEnemy(type);
		}
		var cb = chara.CharaBattler;
		cb.CanRunawayCount = chara.CurrentEnemyBattler.IsBoss ? 0 : 1;
		cb.Shield = cb.MyShield();
		Rooms.gameObject.SetActive(false);
		PanelBattle.SetActive(true);
		PPFlgHelper.Set("InBattle:" + chara.OpenKey, true);
		BattleManager.Instance.SetDataInit();
		if (cb.CanRunawayCount > 0) {
			BattleManager.Instance.AddRunaway();
		}
		EnemySkillCDs.SetData(chara.CurrentEnemyBattler.Skills.Select(s => new GridUsableSkillRow.UsableSkillRowData() { Skill = s }).ToList());
	}

	/// <summary>
	/// The enemy of a battle room: the season's boss (after its season, a plain enemy), the dungeon's 25F or 100F boss, or a random
	/// "enemy" row of the room's kind (BossFlg 1 boss, 2 prophet, 3 conquest, 4 disaster, 0 else)
	/// whose Rank (first floor) is reached. Its level is DefaultLevel plus the floors below (3
	/// more when risky); its params come from MiscState, its skills from PossSkills.
	/// </summary>
	StoredBattlerData NewEnemy(string type) {
		var chara = CurrentChara;
		var flg = type == "boss" ? 1 : type == "pbattle" ? 2 : type == "conquest" ? 3 : type == "disaster" ? 4 : 0;
		var season = type == "seasonboss" ? ExMasterData.CurrentSeasonEvent() : null;
		var m = season != null ? season.ThisBossEnemy()
			: type == "d-boss-battle" ? chara.ThisDungeon().Boss25F()
			: type == "boss100-battle" ? chara.ThisDungeon().Boss100F()
			: Masters.GetOneByCond("enemy", e => e.BossFlg == flg && e.Rank <= chara.CurrentFloor, true);
		var eb = new StoredBattlerData() {
			IsEnemy = true, IsBoss = m.BossFlg > 0, EnemyID = m.ID, ByName = m.DispName, ThisDungeonTypes = chara.ThisDungeonTypes,
			Level = m.DefaultLevel + chara.CurrentFloor - 1 + (type == "risky" ? 3 : 0), FoodParamList = m.EnemyStateIn(),
		};
		foreach (var sk in m.PossSkillData()) {
			var s = new StoredUsingSkillData();
			s.Init(eb, sk.ID);
			eb.Skills.Add(s);
		}
		eb.SetCurrentParamList();
		eb.HP = eb.MaxHP;
		eb.Shield = eb.MyShield();
		return eb;
	}

	/// <summary>
	/// A corpse's battler as the enemy (no EnemyID): its own level, equips and skills, ready and at full HP.
	/// </summary>
	static StoredBattlerData CorpseEnemy(StoredBattlerData b) {
		b.IsEnemy = true;
		b.TempParamList.Clear();
		b.Skills.ForEach(s => { s.ParentIsEnemy = true; s.LastCooldown = 0; });
		b.SetCurrentParamList();
		b.HP = b.MaxHP;
		b.Shield = b.MyShield();
		return b;
	}

	/// <summary>
	/// An event scene: its text asks, and the answer's actions (YesData or NoData) play: "GainParam"
	/// raises a lasting param by Value, "Trap" deals Value damage (a fall ends the run), "AddBattle"
	/// adds a battle to the room. Then the next event opens.
	/// </summary>
	void OpenEventScene(ExMasterData scene) {
		var chara = CurrentChara;
		var b = chara.CharaBattler;
		ConfirmManager.OpenDialog(scene.DispDesc, L.S(scene.YesText), L.S(scene.NoText), yes => {
			foreach (var a in LitJson.JsonMapper.ToObject<System.Collections.Generic.List<EventSceneActionData>>(yes ? scene.YesData : scene.NoData)) {
				var value = a.ContainsKey("Value") ? double.Parse(a["Value"], System.Globalization.CultureInfo.InvariantCulture) : 0;
				if (a.Type() == "GainParam") {
					b.AddNewParam(a["ParamKey"], value);
				} else if (a.Type() == "Trap") {
					b.HP -= value;
				} else if (a.Type() == "AddBattle") {
					chara.AddLastEvent("battle");
				}
			}
			b.SetCurrentParamList();
			if (b.IsDead()) {
				chara.InsertRecentEvent("defeat");
			}
			OpenCurrentEvent();
		});
	}

	/// <summary>
	/// Redraws the enemy's cooldown rows.
	/// </summary>
	public void SetEnemyCooldowns() {
		EnemySkillCDs.GridRows.ForEach(r => r.GetComponent<GridUsableSkillRow>().SetVisual());
	}

	/// <summary>
	/// The run is over: the corpse goes to the rankings (total and the job's), the best score is
	/// kept, the statistics count the run (overall and the job's), the character leaves the list,
	/// and the town opens after the dialog.
	/// </summary>
	void EndRun() {
		var chara = CurrentChara;
		var corpse = new StoredCorpseData() { Battler = chara.CharaBattler, CurrentFloor = chara.CurrentFloor };
		EndpointManager.PostRanking(chara.OpenKey, DeployManager.Values.ScoreKey, chara.CurrentScore, corpse, null);
		EndpointManager.PostRanking(chara.OpenKey, JobRankingKey(chara.JobID), chara.CurrentScore, corpse, null);
		if (chara.CurrentScore > UserData.FreeVal("BestScore")) {
			UserData.SetFreeValue("BestScore", chara.CurrentScore);
		}
		UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.PLAYNUM, 1);
		UserData.AnalyticsSetValue(UserData.ANALYTICS_KEY.SCORE, chara.CurrentScore);
		UserData.AnalyticsSetJobValue(chara.JobID, UserData.ANALYTICS_KEY.PLAYNUM, UserData.GetAnalyticsJobValue(chara.JobID, UserData.ANALYTICS_KEY.PLAYNUM) + 1);
		UserData.AnalyticsSetJobValue(chara.JobID, UserData.ANALYTICS_KEY.SCORE, chara.CurrentScore);
		UserData.ThisData.Charas.Remove(chara);
		PPFlgHelper.Del("InBattle:" + chara.OpenKey);
		UserData.SaveData();
		DialogManager.OpenDialog(L.S("TEXT_RUN_OVER", chara.ByName, chara.CurrentFloor.ToString(), chara.CurrentScore.ToString()), L.S("WORD_CLOSE"), () => {
			FadeManager.BlackFadeInOut(() => {
				CurrentChara = null;
				SceneManager.LoadSceneAsync("town");
			});
		});
	}

	/// <summary>
	/// The current character's log, its last BattleLogMaxNum lines, in a dialog.
	/// </summary>
	public void OpenBattleLog() {
		DialogManager.OpenDialog(string.Join("\n", CurrentChara.AdventureLog.TakeLast(Masters.Values.BattleLogMaxNum)), L.S("WORD_CLOSE"));
	}
}
