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

	const string RUN = "A run in the main scene: rooms, events and battles, to victory, defeat or escape";

	public static double LevelRatedValue (double baseValue, int level) { throw new System.NotImplementedException (RUN); }
	public double NeedExpNext () { throw new System.NotImplementedException (RUN); }
	public double MyShield () { throw new System.NotImplementedException (RUN); }
	public void HealHP (double val) { throw new System.NotImplementedException (RUN); }
	public void UseSkill (StoredUsingSkillData skill) { throw new System.NotImplementedException (RUN); }
	public void CantUseAnySkill () { throw new System.NotImplementedException (RUN); }
	public bool UseTurnCurrent () { throw new System.NotImplementedException (RUN); }
	public double GetParamValue (string key) { throw new System.NotImplementedException (RUN); }
	public double PVal (string key) { throw new System.NotImplementedException (RUN); }
	public bool HasP (string key) { throw new System.NotImplementedException (RUN); }
	public bool HasParam (string key) { throw new System.NotImplementedException (RUN); }
	public int PPowByLv (string key, int lv) { throw new System.NotImplementedException (RUN); }
	public double GetSpreadCurseValue (string curseID) { throw new System.NotImplementedException (RUN); }
	public void AddNewParam (string key, double value, int turn = 0, int option = 0, bool temp = false) { throw new System.NotImplementedException (RUN); }
	public void AddFoodParam (string key, double value) { throw new System.NotImplementedException (RUN); }
	public void SetCurrentParamList () { throw new System.NotImplementedException (RUN); }
	public void SetEquipParamList () { throw new System.NotImplementedException (RUN); }
	public void AddPopupVisual (string text, string sub) { throw new System.NotImplementedException (RUN); }
	public BattlerVisualCore ThisVisual () { throw new System.NotImplementedException (RUN); }
}
