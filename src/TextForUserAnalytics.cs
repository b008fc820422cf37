/*
 * Writes Prefix, a computed value and Suffix into LblTarget whenever SetValue is called, since
 * OnEnable does nothing. Without UseComplete the value is a UserData analytics counter. With
 * UseComplete it is a completion figure "done/total (percent%)", which compares master-data counts
 * with the user's gained records for the category chosen by ComKey.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TextForUserAnalytics : MonoBehaviour {
	#region enum
	public enum COMPLETE_KEY {
		COMPLETE_ALL,
		COMPLETE_ENEMY_ALL,
		COMPLETE_BOSS,
		COMPLETE_CONQUEST,
		COMPLETE_DISASTER,
		COMPLETE_SKILL,
		COMPLETE_AMULET,
		COMPLETE_FOOD,
		COMPLETE_LEGEND,
		COMPLETE_JOB
	}
	#endregion

	#region Member
	public Text LblTarget;
	/// <summary>
	/// When true, the object stays active even if the counter is zero or below.
	/// </summary>
	public bool IsParent;
	public bool UseComplete;
	public UserData.ANALYTICS_KEY UserKey;
	public COMPLETE_KEY ComKey;
	public string Prefix;
	public string Suffix;
	#endregion

	#region Methods
	void OnEnable() {
	}

	/// <summary>
	/// Sets the value.
	/// </summary>
	public void SetValue() {
		string st = string.Empty;
		if (!UseComplete) {
			double val = UserData.GetAnalyticsValue (UserKey);
			// "N0" rounds to a whole number and adds group separators, for example 12345.6 becomes
			// "12,346" under an English culture.
			st = val.ToString ("N0");
			// Hides the object when the counter is zero or negative, but the label text is still
			// set below.
			if (val <= 0 && !IsParent) {
				gameObject.SetActive (false);
			}
		} else {
			int all = 0;
			int comp = 0;
			float per = 0;
			List<ExMasterData> mds = null;
			// The boss, conquest and disaster cases fill flgs with their BossFlg sets {1,2,5,9},
			// {3} and {4}, and both the master filter and the user filter read it.
			List<int> flgs = new List<int>();
			switch(ComKey) {
			case COMPLETE_KEY.COMPLETE_ALL:	// 全部の敵＋技＋アイテム＋レジェンダ＋ジョブ＋アミュレットタイプ
				// Sums six master totals against six user counts, so the total and completed
				// figures cover the same six categories.
				all = Masters.GetAll("enemy").Count + ExMasterData.GetDictSkillList().Count
					+ Masters.GetAll("food").Count + Masters.GetAll("legendarm").Count + Masters.GetAll("job").Count + ExMasterData.GetSkillForAmuletList().Count;
				comp = Singleton<UserData>.Instance.DictEnemy().Count + Singleton<UserData>.Instance.DictSkill().Count
					+ Singleton<UserData>.Instance.GainedAmulet().Count + Singleton<UserData>.Instance.GainedFood().Count + Singleton<UserData>.Instance.GainedJob().Count + Singleton<UserData>.Instance.GainedLegendary().Count;
				break;
			case COMPLETE_KEY.COMPLETE_ENEMY_ALL:
				all = Masters.GetAll("enemy").Count;
				comp = Singleton<UserData>.Instance.DictEnemy().Count;
				break;
			case COMPLETE_KEY.COMPLETE_BOSS:
				flgs = new List<int>() { 1, 2, 5, 9 };
				// The total counts enemy masters whose BossFlg is in flgs. The completed count
				// looks up each key in the user's DictEnemy with GetByID and applies the same
				// test.
				mds = Masters.GetByCond("enemy", (ExMasterData m) => {
					return flgs.Contains(m.BossFlg);
				});
				all = mds.Count;
				comp = Singleton<UserData>.Instance.DictEnemy().Where((string key) => {
					return flgs.Contains(Masters.GetByID(key).BossFlg);
				}).Count();
				break;
			case COMPLETE_KEY.COMPLETE_CONQUEST:
				flgs = new List<int>() { 3 };
				mds = Masters.GetByCond("enemy", (ExMasterData m) => {
					return flgs.Contains(m.BossFlg);
				});
				all = mds.Count;
				comp = Singleton<UserData>.Instance.DictEnemy().Where((string key) => {
					return flgs.Contains(Masters.GetByID(key).BossFlg);
				}).Count();
				break;
			case COMPLETE_KEY.COMPLETE_DISASTER:
				flgs = new List<int>() { 4 };
				mds = Masters.GetByCond("enemy", (ExMasterData m) => {
					return flgs.Contains(m.BossFlg);
				});
				all = mds.Count;
				comp = Singleton<UserData>.Instance.DictEnemy().Where((string key) => {
					return flgs.Contains(Masters.GetByID(key).BossFlg);
				}).Count();
				break;
			case COMPLETE_KEY.COMPLETE_SKILL:
				mds = ExMasterData.GetDictSkillList();
				all = mds.Count;
				comp = Singleton<UserData>.Instance.DictSkill().Count;
				break;
			case COMPLETE_KEY.COMPLETE_AMULET:
				mds = ExMasterData.GetSkillForAmuletList();
				all = mds.Count;
				comp = Singleton<UserData>.Instance.GainedAmulet().Count;
				break;
			case COMPLETE_KEY.COMPLETE_FOOD:
				mds = Masters.GetAll("food");
				all = mds.Count;
				comp = Singleton<UserData>.Instance.GainedFood().Count;
				break;
			case COMPLETE_KEY.COMPLETE_LEGEND:
				mds = Masters.GetAll("legendarm");
				all = mds.Count;
				comp = Singleton<UserData>.Instance.GainedLegendary().Count;
				break;
			case COMPLETE_KEY.COMPLETE_JOB:
				mds = Masters.GetAll("job");
				all = mds.Count;
				comp = Singleton<UserData>.Instance.GainedJob().Count;
				break;
			}
			// Casting comp to float avoids integer division. For example, 37 of 120 gives 30.83,
			// which is formatted as "30.8", so st reads "37/120 (30.8%)".
			per = (float)comp / all * 100f;
			st = S.F("{0}/{1} ({2}%)", new string[] { comp.ToString(), all.ToString(), per.ToString("0.0") });
		}

		// Prefix and Suffix wrap st in both modes.
		LblTarget.text = S.F("{0}{1}{2}", new string[] {Prefix, st, Suffix});
	}
	#endregion
}
