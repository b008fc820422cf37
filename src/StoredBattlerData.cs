using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

/// <summary>
/// A battler: the player's character or an enemy (a master enemy when EnemyID is set, otherwise
/// another player's corpse). Saved with LitJson, so the data are plain public fields.
/// </summary>
public class StoredBattlerData : StoredData
{
	public string JobID = string.Empty;
	public string ByName = string.Empty;
	public string EnemyID = string.Empty;
	public bool IsEnemy;
	public bool IsBoss;
	public int ThisDungeonTypes;
	public int Level;
	public double Exp;
	public double HP;
	public double MaxHP;
	public double Shield;
	public int CanRunawayCount;
	public bool FreeSkill;
	public List<StoredUsingSkillData> Skills = new List<StoredUsingSkillData> ();
	public List<StoredEquipData> Equips = new List<StoredEquipData> ();
	public List<StoredStateData> TempParamList = new List<StoredStateData> ();
	public List<StoredStateData> CurrentParamList = new List<StoredStateData> ();
	// The equips' states merged by ParamKey, and the lasting params (food, remodels, AddFoodParam).
	public List<StoredStateData> EquipParamList = new List<StoredStateData> ();
	public List<StoredStateData> FoodParamList = new List<StoredStateData> ();

	UnityEvent _OnChangeScout;

	public StoredBattlerData () {}

	/// <summary>
	/// One row of a skill's effect JSON (Type, Effect, Power, Relate, Turn, Option).
	/// </summary>
	public class SkillEffectData : MasterData
	{
		public SkillEffectData (Dictionary<string, string> row)
		{
			SetData (row);
		}
	}

	public UnityEvent OnChangeScout ()
	{
		if (_OnChangeScout == null) {
			_OnChangeScout = new UnityEvent ();
		}
		return _OnChangeScout;
	}

	/// <summary>
	/// The enemy master; null for a player's corpse (no EnemyID).
	/// </summary>
	public ExMasterData ThisEnemy ()
	{
		return Masters.GetByID (EnemyID);
	}

	public bool IsDead ()
	{
		return HP <= 0;
	}

	/// <summary>
	/// The other side of the current battle.
	/// </summary>
	public StoredBattlerData Opponent ()
	{
		return IsEnemy ? ControllerMain.CurrentChara.CharaBattler : ControllerMain.CurrentChara.CurrentEnemyBattler;
	}

	public bool HasUsableSkill ()
	{
		return Skills.Any (s => s.CanUse ());
	}

	public void RemoveTempParam (string key)
	{
		TempParamList.RemoveAll (t => t.ParamKey == key);
	}

	/// <summary>
	/// The skill being used now (UseTurnCurrent reads it); not saved.
	/// </summary>
	StoredUsingSkillData UsingSkill;

	/// <summary>
	/// 10% more a level above 1: a base of 30 is 30 at Lv1 and 60 at Lv11.
	/// </summary>
	public static double LevelRatedValue (double baseValue, int level)
	{
		return NumberHelper.Round (baseValue * (1 + (level - 1) * 0.1));
	}

	/// <summary>
	/// Exp counts up over the run: 100 reaches Lv2, 300 Lv3, 600 Lv4.
	/// </summary>
	public double NeedExpNext ()
	{
		return 50 * Level * (Level + 1);
	}

	public double MyShield ()
	{
		return GetParamValue ("Shield");
	}

	public void HealHP (double val)
	{
		HP = System.Math.Min (MaxHP, HP + val);
	}

	/// <summary>
	/// The escape skill (Version -99) ends the battle at once. Any other skill applies its effect
	/// rows; a skill that uses the turn then lets the enemy act, and the player gets input again
	/// unless one side fell (then the battle ends as a win or a defeat).
	/// </summary>
	public void UseSkill (StoredUsingSkillData skill)
	{
		if (skill.ThisSkill ().Version == -99) {
			BattleManager.Instance.RunawayBattleScreen ();
			return;
		}
		UsingSkill = skill;
		AddPopupVisual (skill.DispName (), string.Empty);
		foreach (var row in skill.GetCurrentSkillEffects ()) {
			ApplyEffect (new SkillEffectData (row));
		}
		if (FreeSkill) {
			FreeSkill = false;
		} else {
			skill.SetCooldown ();
		}
		if (skill.UseOnceOnly ()) {
			Skills.Remove (skill);
		}
		var turn = UseTurnCurrent ();
		UsingSkill = null;
		ThisVisual ().SetVisualInstantly ();
		Opponent ().ThisVisual ().SetVisualInstantly ();
		if (BattleEnded ()) {
			return;
		}
		if (IsEnemy) {
			EndTurn (skill);
		} else if (turn) {
			TurnOver (skill);
		} else {
			ReopenInput ();
		}
	}

	/// <summary>
	/// Effect rows, their Power a multiple of 10 plus the Relate param, rated by level
	/// (LevelRatedValue): Attack (also raised by IncPower %; the shield takes it first), Heal,
	/// Shield; Gain puts the Effect param (Power as it is) on the user for Turn turns, Add on the
	/// opponent. Slash (Power 1, STR 5) at Lv1 deals 15.
	/// </summary>
	void ApplyEffect (SkillEffectData ef)
	{
		var power = ef.GetNumber ("Power");
		var rated = NumberHelper.Round (power * LevelRatedValue (10 + GetParamValue (ef.GetString ("Relate")), Level));
		var target = Opponent ();
		switch (ef.GetString ("Type")) {
		case "Attack":
			var dmg = NumberHelper.Round (rated * (100 + GetParamValue ("IncPower")) / 100);
			var blocked = System.Math.Min (target.Shield, dmg);
			target.Shield -= blocked;
			target.HP = System.Math.Max (0, target.HP - (dmg - blocked));
			target.AddPopupVisual (L.CL ("-" + (dmg - blocked), "F00"), blocked > 0 ? " (" + blocked + ")" : string.Empty);
			break;
		case "Heal":
			HealHP (rated);
			AddPopupVisual (L.CL ("+" + rated, "0F0"), string.Empty);
			break;
		case "Shield":
			Shield += rated;
			break;
		case "Gain":
			AddNewParam (ef.GetString ("Effect"), power, (int)ef.GetNumber ("Turn"), 0, true);
			break;
		case "Add":
			target.AddNewParam (ef.GetString ("Effect"), power, (int)ef.GetNumber ("Turn"), 0, true);
			break;
		}
	}

	bool BattleEnded ()
	{
		var player = IsEnemy ? Opponent () : this;
		if (player.IsDead ()) {
			BattleManager.Instance.DefeatAtBattle ();
			return true;
		}
		if (player.Opponent ().IsDead ()) {
			BattleManager.Instance.FinishBattleScreen ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The end of this battler's turn: its other skills cool down by one and its timed params run
	/// down.
	/// </summary>
	void EndTurn (StoredUsingSkillData used)
	{
		Skills.Where (s => s != used && !s.ThisSkill ().CampItem).ToList ().ForEach (s => s.ReduceCooldown ());
		TempParamList.RemoveAll (t => t.Turn > 0 && --t.Turn == 0);
	}

	/// <summary>
	/// The player's turn is over: the enemy uses one of its usable skills, then input reopens.
	/// </summary>
	void TurnOver (StoredUsingSkillData used)
	{
		EndTurn (used);
		var enemy = Opponent ();
		var es = enemy.Skills.Where (s => s.CanUse ()).OrderBy (s => UnityEngine.Random.Range (0, 100)).FirstOrDefault ();
		if (es != null) {
			enemy.UseSkill (es);
		} else {
			enemy.EndTurn (null);
		}
		if (!IsDead () && !enemy.IsDead ()) {
			ReopenInput ();
		}
	}

	/// <summary>
	/// Input opens again; a skill tapped while it was locked is used now.
	/// </summary>
	void ReopenInput ()
	{
		var bm = BattleManager.Instance;
		bm.SkillList.UpdateList ();
		ControllerMain.Instance.SetEnemyCooldowns ();
		ControllerMain.CanOperate = true;
		if (!HasUsableSkill ()) {
			CantUseAnySkill ();
			return;
		}
		var queued = ControllerMain.TempSelectedSkill;
		if (queued != null) {
			ControllerMain.TempSelectedSkill = null;
			bm.OnClickSelectedSkill (queued);
		}
	}

	/// <summary>
	/// No skill is ready: the player passes the turn.
	/// </summary>
	public void CantUseAnySkill ()
	{
		AddPopupVisual (L.S ("WORD_POPUP_PASS"), string.Empty);
		TurnOver (null);
	}

	/// <summary>
	/// Whether the action now takes the turn (a skill without UseTurn, or with the Handy mod, does not).
	/// </summary>
	public bool UseTurnCurrent ()
	{
		return UsingSkill == null || (UsingSkill.ThisSkill ().UseTurn && UsingSkill.ModKey () != "Handy");
	}

	public double GetParamValue (string key)
	{
		return CurrentParamList.Concat (TempParamList).Where (p => p.ParamKey == key).Sum (p => p.value);
	}

	public double PVal (string key)
	{
		return GetParamValue (key);
	}

	public bool HasP (string key)
	{
		return GetParamValue (key) > 0;
	}

	public bool HasParam (string key)
	{
		return CurrentParamList.Concat (TempParamList).Any (p => p.ParamKey == key);
	}

	/// <summary>
	/// The param's LevelPower for the tier its value reached (NeedLevel1/2), at least tier lv.
	/// </summary>
	public int PPowByLv (string key, int lv)
	{
		var e = ExMasterData.GetParamByKey (key);
		var v = PVal (key);
		var tier = System.Math.Max (lv, v >= e.NeedLevel2 ? 2 : v >= e.NeedLevel1 ? 1 : 0);
		return tier == 2 ? e.LevelPower2 : tier == 1 ? e.LevelPower1 : e.LevelPower0;
	}

	/// <summary>
	/// Spread curses lie on the floor, so both sides read the character's.
	/// </summary>
	public double GetSpreadCurseValue (string curseID)
	{
		return ControllerMain.CurrentChara.GetSpreadCurseValue (curseID);
	}

	/// <summary>
	/// A lasting param (AddFoodParam), or with turns (or temp) a timed one in TempParamList.
	/// </summary>
	public void AddNewParam (string key, double value, int turn = 0, int option = 0, bool temp = false)
	{
		if (!temp && turn <= 0) {
			AddFoodParam (key, value);
			return;
		}
		var e = ExMasterData.GetParamByKey (key);
		TempParamList.Add (new StoredStateData () { EffectID = e != null ? e.ID : string.Empty, ParamKey = key, value = value, Turn = turn });
	}

	/// <summary>
	/// Adds value to FoodParamList's state of that key.
	/// </summary>
	public void AddFoodParam (string key, double value)
	{
		FoodParamList = Merged (FoodParamList.Concat (new [] { new StoredStateData () { EffectID = ExMasterData.GetParamByKey (key).ID, ParamKey = key, value = value } }));
	}

	/// <summary>
	/// The equips' and the lasting params merged by ParamKey; MaxHP is the job's (or enemy's) HP
	/// rated by level plus the HP params.
	/// </summary>
	public void SetCurrentParamList ()
	{
		CurrentParamList = Merged (EquipParamList.Concat (FoodParamList));
		var m = IsEnemy && ThisEnemy () != null ? ThisEnemy () : Masters.GetByID (JobID);
		MaxHP = LevelRatedValue (m.HP, Level) + GetParamValue ("HP");
		HP = System.Math.Min (HP, MaxHP);
	}

	public void SetEquipParamList ()
	{
		EquipParamList = Merged (Equips.Where (e => e != null).SelectMany (e => e.States));
	}

	static List<StoredStateData> Merged (IEnumerable<StoredStateData> states)
	{
		return states.GroupBy (s => s.ParamKey).Select (g => new StoredStateData () { EffectID = g.First ().EffectID, ParamKey = g.Key, value = g.Sum (s => s.value) }).ToList ();
	}

	/// <summary>
	/// A popup line over the battler (it goes away by itself).
	/// </summary>
	public void AddPopupVisual (string text, string sub)
	{
		var v = ThisVisual ();
		GOHelper.AddLoadedUI (v.PopupPrefab, v.PopupTarget).GetComponent<GridPopupRow> ().SetData (text + sub, null);
	}

	public BattlerVisualCore ThisVisual ()
	{
		return IsEnemy ? BattleManager.Instance.EnemyBattlerVisual : BattleManager.Instance.PlayerBattlerVisual;
	}
}
