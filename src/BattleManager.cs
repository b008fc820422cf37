/*
 * Runs one battle screen from start to finish: it binds the current character's battler and enemy
 * battler to their visuals, sends taps on skill rows into the battler's skill use, and settles the
 * end of the battle by escape, victory or defeat. All state is read through
 * ControllerMain.CurrentChara, so the accessors below return null whenever no character is loaded.
 * SetDataInit must run first for each battle; FinishBattleScreen, RunawayBattleScreen and
 * DefeatAtBattle are the three endings. The escape and victory endings clear the enemy and reopen
 * the current event after a delay and a black fade, and every path that allows input again sets
 * ControllerMain.CanOperate back to true.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Singleton scene component that ties the two BattlerVisualCore views and the two skill lists to
/// the shared character data in ControllerMain.
/// </summary>
public class BattleManager : Singleton<BattleManager>
{
	public BattlerVisualCore PlayerBattlerVisual;
	public BattlerVisualCore EnemyBattlerVisual;

	public UsingSkillListManager SkillList;
	public UsingSkillListManager RunawaySkillList;

	[SerializeField] public bool SelectingSkill;
	[SerializeField] public int SelectingSkillIdx = -1;

	private void Update()
	{

	}

	/// <summary>
	/// Current character, or null when none is loaded; cbattler and ebattler below follow the same
	/// null rule.
	/// </summary>
	public StoredCharaData chara
	{
		get
		{
			if (ControllerMain.CurrentChara == null) return null;
			return ControllerMain.CurrentChara;
		}
	}

	public StoredBattlerData cbattler
	{
		get
		{
			if (ControllerMain.CurrentChara == null) return null;
			return ControllerMain.CurrentChara.CharaBattler;
		}
	}

	public StoredBattlerData ebattler
	{
		get
		{
			if (ControllerMain.CurrentChara == null) return null;
			if (ControllerMain.CurrentChara.CurrentEnemyBattler == null) return null;
			return ControllerMain.CurrentChara.CurrentEnemyBattler;
		}
		// Assignments are dropped when no character is loaded; the endings set this to null to
		// mark the battle as over.
		set
		{
			if (ControllerMain.CurrentChara != null) ControllerMain.CurrentChara.CurrentEnemyBattler = value;
		}
	}

	/// <summary>
	/// Order matters here: the visuals are bound and cleared and the skill list rebuilt before any
	/// automatic skill fires, because UseSkill may drive the visuals at once. The method returns
	/// early, without setting CanOperate, when an opening skill is used or when no skill is usable,
	/// so input stays blocked until those paths finish.
	/// </summary>
	public void SetDataInit()
	{
		PlayerBattlerVisual.SetBattler(cbattler);
		EnemyBattlerVisual.SetBattler(ebattler);

		PlayerBattlerVisual.ClearAllPops();
		EnemyBattlerVisual.ClearAllPops();

		ClearRunaway();

		SetPlayerSkillList();

		// Runs before cbattler.Skills is searched for an opening skill.
		chara.CheckContainValidData();

		// The automatic opening skill is tried only when the two CanRunawayCount values add up to
		// zero or less, for example 0 and 0; with 1 and 0 it is skipped.
		if (cbattler.CanRunawayCount + ebattler.CanRunawayCount <= 0)
		{
			// Takes the first skill flagged UseInit or with mod key "Scout"; FreeSkill is set just
			// before UseSkill for that one use.
			StoredUsingSkillData initSkill = cbattler.Skills.Where(s => (s.ThisSkill().UseInit || (s.ModKey() == "Scout"))).FirstOrDefault();
			if (initSkill != null)
			{
				cbattler.FreeSkill = true;
				cbattler.UseSkill(initSkill);
				return;
			}
		}

		if (!cbattler.HasUsableSkill())
		{
			cbattler.CantUseAnySkill();
			return;
		}

		ControllerMain.CanOperate = true;
	}

	/// <summary>
	/// Rebuilds the skill list from cbattler.Skills; every row tap goes through
	/// OnClickSelectedSkill, the same entry point as the escape row added by AddRunaway.
	/// </summary>
	public void SetPlayerSkillList()
	{
		SkillList.SetListCommon(cbattler.Skills,
			delegate (bool t, RowDataBase row)
			{
				OnClickSelectedSkill(((GridUsableSkillRow.UsableSkillRowData)row).Skill);
			});
	}

	/// <summary>
	/// Handles a tap on any skill row. An unusable skill opens a dialog whose close action runs
	/// CheckNoSkills. While input is locked the skill is parked in ControllerMain.TempSelectedSkill
	/// instead of being used. Otherwise it is used at once, and CanOperate is set to false first so
	/// that further taps during the action are parked rather than used twice.
	/// </summary>
	public void OnClickSelectedSkill(StoredUsingSkillData skill)
	{
		if (!skill.CanUse())
		{
			DialogManager.OpenDialog(L.S("TEXT_CANT_USE_SKILL"), L.S("WORD_CLOSE"), CheckNoSkills);
			return;
		}

		if (!ControllerMain.CanOperate)
		{
			// The skill with Version -99 is the one AddRunaway puts in the runaway list; it asks
			// for confirmation only when the "EscapeConfirm" string key is set in UserData. A
			// cancel leaves TempSelectedSkill unchanged.
			if (skill.ThisSkill().Version == -99 && UserData.HasStrKey("EscapeConfirm"))
			{
				ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_ESCAPE"), L.S("WORD_DO_CONFIRM"), L.S("WORD_CANCEL"), delegate (bool res)
				{
					if (res) ControllerMain.TempSelectedSkill = skill;
				});
			}
			else
			{
				ControllerMain.TempSelectedSkill = skill;
			}

			return;
		}

		if (skill.ThisSkill().Version == -99 && UserData.HasStrKey("EscapeConfirm"))
		{
			ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_ESCAPE"), L.S("WORD_DO_CONFIRM"), L.S("WORD_CANCEL"), delegate (bool res)
			{
				if (res)
				{
					// Same three steps as the unconfirmed branch below, run only after the player
					// confirms.
					ControllerMain.CanOperate = false;
					ControllerMain.TempSelectedSkill = null;
					cbattler.UseSkill(skill);
				}
			});
		}
		else
		{
			ControllerMain.CanOperate = false;
			ControllerMain.TempSelectedSkill = null;
			cbattler.UseSkill(skill);
		}
	}

	/// <summary>
	/// Close action for the unusable-skill dialog: if the last usable skill is gone, the battler's
	/// no-skill handling runs instead of waiting for input.
	/// </summary>
	void CheckNoSkills()
	{
		if (!cbattler.HasUsableSkill())
		{
			cbattler.CantUseAnySkill();
		}
	}

	/// <summary>
	/// Ends the battle by escape. It marks the battle tutorial finished, drops a pending
	/// DelayDamage temp param and the recent event, and cuts the score by ten percent. For example,
	/// a score of 1000 becomes NumberHelper.Round(900).
	/// </summary>
	public void RunawayBattleScreen()
	{
		var fixedWait = 1f;

		Singleton<UserData>.Instance.FinishedTutorial(FinishedTutorialCode.BATTLE);

		if (cbattler.GetParamValue("DelayDamage") > 0)
		{
			cbattler.RemoveTempParam("DelayDamage");
		}

		chara.RemoveRecentEvent();
		chara.CurrentScore = NumberHelper.Round(chara.CurrentScore * 0.9f);
		LblHeaderSoulstone.SetValues();

		// After one second the screen fades to black. While it is black, the popups are cleared,
		// the enemy reference is nulled and the current event is reopened, so the change happens
		// off screen.
		AsyncManager.AddDelayedAction(fixedWait,
			delegate ()
			{
				FadeManager.BlackFadeInOut(delegate ()
				{
					ClearVisuals();
					ControllerMain.Instance.SetHeaderValue();
					ebattler = null;
					ControllerMain.Instance.OpenCurrentEvent();
					ControllerMain.CanOperate = true;
				});
			});
	}

	/// <summary>
	/// Settles a victory in a fixed order: experience, level-ups and rewards first, then floor
	/// progress, logs and analytics, then the loot events queued on the room, then saving, and last
	/// a delayed fade back to the current event. fixedWait starts at one second and grows by 0.5
	/// for each extra popup shown (level up, each FoD or soulstone drop, roamer FoD), so the fade
	/// waits until they have been shown. Versus mode leaves at once through WinVersusBattleScreen.
	/// </summary>
	public void FinishBattleScreen()
	{
		bool saveServer = false;

		if (ControllerMain.IsVersusMode)
		{
			WinVersusBattleScreen();
			return;
		}

		bool gainLevel = false;

		float fixedWait = 1f;

		// Base experience is 30 per enemy level, or 300 per level for a boss or an enemy with
		// DropExp. gainExpRate is a percentage applied at the end.
		double GainedExp = ebattler.Level * 30;

		double gainExpRate = 100;

		if (ebattler.IsBoss)
		{
			GainedExp = ebattler.Level * 300;

			cbattler.AddNewParam("Luck", 25);
			cbattler.SetCurrentParamList();
		}

		// Multipliers apply in sequence. For example, a level 10 risky-room enemy gives 300,
		// doubled to 600; a dungeon "Exp" value of 20 then cuts it to Round(600 × 80 / 100) = 480.
		if (chara.NewRecentRoomType() == "risky") GainedExp *= 2;
		if (chara.ThisDungeon().DungeonValue("Exp") != 0) GainedExp = NumberHelper.Round(GainedExp * (100 - chara.ThisDungeon().DungeonValue("Exp")) / 100.0);
		if (ebattler.GetParamValue("DropExp") > 0)
		{
			GainedExp = ebattler.Level * 300;
		}

		if (cbattler.GetParamValue("Experience") > 0)
		{
			gainExpRate += cbattler.GetParamValue("Experience");
		}

		// Mindful turns off the Forget cut. With Forget at 30, 480 becomes 336.
		if (cbattler.GetParamValue("Forget") > 0 && cbattler.GetParamValue("Mindful") <= 0)
		{
			GainedExp = Mathf.RoundToInt((float)(GainedExp * (100.0 - cbattler.GetParamValue("Forget")) / 100.0));
		}

		if (chara.GetSpreadCurseValue("Forget") > 0)
		{
			// Each point of the spread curse value removes a quarter. A value of 2 halves the
			// amount, and a value of 4 or more brings it to zero or below, which the floor of 1
			// further down catches.
			GainedExp = Mathf.RoundToInt((float)(GainedExp * (1 - (0.25 * chara.GetSpreadCurseValue("Forget")))));
		}

		if (cbattler.PVal("Roadofthorns") > 0)
		{
			GainedExp *= 2;
		}

		// Halves the amount only while the CostofPower level is above zero but still below the
		// master's NeedLevel2.
		if (cbattler.PVal("CostofPower") > 0 && cbattler.PVal("CostofPower") < ExMasterData.GetParamByKey("CostofPower").NeedLevel2)
		{
			GainedExp = Mathf.RoundToInt((float)(GainedExp * 0.5f));
		}

		if (cbattler.GetParamValue("Sagacity") > 0)
		{
			gainExpRate += 100;
		}

		if (cbattler.HasP("Squirrelly"))
		{
			gainExpRate += 100;
		}

		// penalFloor comes from ProgressInFloor minus 15, passed to NumberHelper.Range with bounds
		// 0 and 99, and is taken as a percentage cut. For example, progress 20 gives 5, so 1000
		// becomes 950.
		int penalFloor = NumberHelper.Range(0, chara.ProgressInFloor - 15, 99);

		if (penalFloor > 0)
		{
			GainedExp = NumberHelper.Round(GainedExp * (100f - penalFloor) / 100.0);
		}

		// Boss kill with BossBonus: experience is doubled, and multiplied by a further 1.25 from
		// NeedLevel1. The soulstone count from GainedStone(1) is doubled from NeedLevel2 and
		// credited at once.
		if (ebattler.IsBoss && cbattler.GetParamValue("BossBonus") > 0)
		{
			GainedExp *= 2;

			if (cbattler.PVal("BossBonus") >= ExMasterData.GetParamByKey("BossBonus").NeedLevel1)
			{
				GainedExp *= 1.25;
			}

			int bsc = chara.GainedStone(1);

			if (cbattler.PVal("BossBonus") >= ExMasterData.GetParamByKey("BossBonus").NeedLevel2)
			{
				bsc *= 2;
			}

			UserData.GainSoulstone(bsc);
			LblHeaderSoulstone.SetValues();
		}

		// A peaceful room forces 1 before the level checks, so it can drop to 0.5 there and is
		// lifted back to 1 after the final rounding.
		if (chara.ContainCurrentRoomState("RoomPeace"))
		{
			GainedExp = 1;
		}

		// The three level checks stack. With player level 20, an enemy at level 14 is below 20 and
		// below 15, so it gets a quarter. An enemy below level 10 falls to 1 whatever came before.
		if (ebattler.Level < cbattler.Level)
		{
			GainedExp /= 2;
		}

		if (ebattler.Level < (cbattler.Level * 0.75f))
		{
			GainedExp /= 2;
		}

		if (ebattler.Level < (cbattler.Level / 2))
		{
			GainedExp = 1;
		}

		// Final value is GainedExp × gainExpRate% × a random 85–115%. For example, 300 at rate 100
		// lands in Round(255)..Round(345); at rate 200 (Sagacity) it lands between 510 and 690.
		GainedExp = NumberHelper.Round(GainedExp * gainExpRate * UnityEngine.Random.Range(85f, 115f) / 10000.0);

		if (GainedExp < 1) GainedExp = 1;

		Singleton<UserData>.Instance.FinishedTutorial(FinishedTutorialCode.BATTLE);

		if (chara.ThisDungeon().ForVersus)
		{
		}
		else
		{
			cbattler.AddPopupVisual(S.F("<color=#0FF>{0}</color>", L.S("WORD_POPUP_EXP", GainedExp.ToString())), string.Empty);

			// The amount is still shown and passed to AfterGainCurrentExp when either spread curse
			// key blocks adding it to cbattler.Exp.
			if (chara.GetSpreadCurseValue("FSP00072") > 0)
			{
			}
			else
			if ((chara.GetSpreadCurseValue("FSP00070") > 0) && ebattler.IsBoss)
			{ }
			else
			{
				cbattler.Exp += GainedExp;
			}

			chara.AfterGainCurrentExp(GainedExp);
		}

		UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.KILLTOTAL, ControllerMain.GainAchiveCount);
		chara.Statistic.AddValue(UserData.ANALYTICS_KEY.KILLTOTAL.ToString(), ControllerMain.GainAchiveCount);

		UserData.SendPlatformAchivement(
			L.S("KEY_PLATFORM_ACHIVE_SLAIN"),
			UserData.GetAnalyticsValue(UserData.ANALYTICS_KEY.KILLTOTAL)
		);

		chara.AddAdventureLog(L.S("WORD_KILLED") + ": " + ebattler.ByName);

		// Repeats while Exp still meets NeedExpNext, so one large gain can grant several levels.
		// AfterGainCurrentLevel is called once per level.
		while (cbattler.Exp >= cbattler.NeedExpNext())
		{
			cbattler.Level++;
			chara.AfterGainCurrentLevel(1);
			gainLevel = true;
		}

		if (ebattler.GetParamValue("GiveLuck") > 0)
		{
			cbattler.AddNewParam("Luck", ebattler.GetParamValue("GiveLuck"));
			cbattler.SetCurrentParamList();
		}

		if (ebattler.HasParam("DropItem"))
		{
			chara.CurrentRoom.AddEvent("corpse-eq");
		}

		if (gainLevel)
		{
			AudioManager.PlaySE("lvup");

			// Applied after a 0.5 second delay: HP is refilled to MaxHP unless the FSP00064 spread
			// curse value is set, the shield is reset to MyShield(), and the visual is snapped
			// before the level-up popup.
			AsyncManager.AddDelayedAction(0.5f,
				delegate ()
				{
					if (chara.GetSpreadCurseValue("FSP00064") > 0)
					{
						cbattler.HP = cbattler.HP;
					}
					else
					if (cbattler.HP < cbattler.MaxHP)
					{
						cbattler.HP = cbattler.MaxHP;
					}

					cbattler.Shield = cbattler.MyShield();
					cbattler.ThisVisual().SetVisualInstantly();
					cbattler.AddPopupVisual(string.Format("<color=#FB0>{0}!</color>", L.S("WORD_POPUP_LEVELUP")), string.Empty);
				});

			chara.AddAdventureLog(L.S("WORD_POPUP_LEVELUP") + ": Lv" + cbattler.Level);
			fixedWait += 0.5f;

			// Two separate rolls: one levels up a random skill, the other grows a random equipment
			// state. Both need Absolutepower, and each is checked against its own master rate.
			if (cbattler.HasP("Absolutepower") && NumberHelper.Dice(0, 100) < Masters.Values.AbsolutepowerEnableRate)
			{
				StoredUsingSkillData upSkill = cbattler.Skills.OrderBy(s => NumberHelper.Dice(0, 100)).FirstOrDefault();
				if (upSkill != null)
				{
					upSkill.LevelUp();
				}
			}

			if (cbattler.HasP("Absolutepower") && NumberHelper.Dice(0, 100) < Masters.Values.GrowthEnableRate)
			{
				List<StoredStateData> GrowthTargets = new List<StoredStateData>();

				cbattler.Equips.ForEach(e => e.States.ForEach(s => GrowthTargets.Add(s)));

				// Growth candidates are states from every equip whose effect is neither level- nor
				// rarity-related and has rarity 1 to 3. The chosen state's own value is added once
				// more as a food param.
				GrowthTargets = GrowthTargets.Where(s => (!s.ThisEffect().LevelRelated && !s.ThisEffect().RarityRelated && s.ThisEffect().Rarity >= 1 && s.ThisEffect().Rarity <= 3)).ToList();

				if (GrowthTargets.Count > 0)
				{
					// A random sort key is used only to shuffle; the first element after sorting
					// is the chosen state to grow.
					GrowthTargets = GrowthTargets.OrderBy(s => NumberHelper.Dice(0, 100)).ToList();
					var t = GrowthTargets.FirstOrDefault();
					cbattler.AddFoodParam(t.ParamKey, t.value);
					cbattler.AddPopupVisual(L.CL(string.Format("+{0}!", t.ThisEffect().DispName), "FB0"), string.Empty);
				}
			}

			if (cbattler.HasP("Embezzle"))
			{
				int enableP = cbattler.PPowByLv("Embezzle", 0);
				if (NumberHelper.Dice(0, 100) < enableP)
				{
					// Embezzle replaces one random equip with fewer than five states by a new
					// forged equip in the same slot, then rebuilds both param lists so the change
					// takes effect.
					var CrtEq = cbattler.Equips.Where(e => e.States.Count < 5).ToList();

					if (CrtEq.Count > 0)
					{
						var n = CrtEq[NumberHelper.Dice(0, CrtEq.Count)];

						if (n != null)
						{
							cbattler.Equips[n.ThisPos] = chara.CreateForgedEquip(n.ThisPos);
							cbattler.AddPopupVisual(L.CL(string.Format("{0}!", L.S("MasterName-EF004002")), "0F0"), string.Empty);

							cbattler.SetEquipParamList();
							cbattler.SetCurrentParamList();
						}
					}
				}
			}
		}
		else
		{
			// Souleater's full heal runs only on kills that gave no level-up; the level-up path
			// already refills HP.
			if (cbattler.GetParamValue("Souleater") > 0)
			{
				if (cbattler.HP < cbattler.MaxHP)
				{
					cbattler.HealHP(cbattler.MaxHP);
				}
				cbattler.ThisVisual().SetVisualInstantly();
			}
		}

		if (cbattler.HasParam("Voiceofgod"))
		{
			// Keeps only temp params whose effect IsGood, discarding all others.
			cbattler.TempParamList = cbattler.TempParamList.Where(t => t.ThisEffect().IsGood).ToList();
		}

		if (cbattler.GetParamValue("Study") > 0)
		{
			cbattler.AddFoodParam("IncPower", 5);
			cbattler.SetCurrentParamList();
		}

		if (cbattler.HasParam("Changeling") && chara.NewRecentRoomType() == "boss")
		{
			var ep = ExMasterData.RandomItemEffect(chara.LuckedRangingValue(1, 3, 35), new List<int> { 0, 1, 2, 3, 4 }, UnityEngine.Random.Range(0, 3));
			var dv = ep.DefaultValue;
			cbattler.AddFoodParam(ep.ParamKey, dv);
			cbattler.AddPopupVisual(string.Format("<color=#0FF>+{0}</color>", ep.DispName), string.Empty);
			cbattler.SetCurrentParamList();
		}

		if (cbattler.HasParam("Yogini"))
		{
			var ep = ExMasterData.RandomItemEffect(chara.LuckedRangingValue(1, 3, 35), new List<int> { 0, 1, 2, 3, 4 }, UnityEngine.Random.Range(0, 3));
			var dv = ep.DefaultValue;
			if (ep.LevelRelated)
			{
				dv = StoredBattlerData.LevelRatedValue(dv, cbattler.Level);
			}
			cbattler.AddNewParam(ep.ParamKey, dv, 10, 0, true);
			cbattler.SetCurrentParamList();
		}

		if (cbattler.GetParamValue("DelayDamage") > 0)
		{
			cbattler.RemoveTempParam("DelayDamage");
		}

		// The floor FoD gain and the DropFoD gain are separate, and each adds its own popup and
		// half second of wait.
		int gainedFod = chara.GainedFod(ControllerMain.GainFoDInThisFloor());
		if (gainedFod > 0)
		{
			fixedWait += 0.5f;
			UserData.FoD.Gain(gainedFod);
			cbattler.AddPopupVisual(L.CL(L.S("WORD_POPUP_EARN_DOF", gainedFod.ToString()), "F0F"), string.Empty);
		}

		if (ebattler.GetParamValue("DropFoD") > 0)
		{
			gainedFod = chara.GainedFod(Masters.Values.GainFoDByDropFoD * ControllerMain.CurrentDifficulty());
			fixedWait += 0.5f;
			UserData.FoD.Gain(gainedFod);
			cbattler.AddPopupVisual(L.CL(L.S("WORD_POPUP_EARN_DOF", gainedFod.ToString()), "F0F"), string.Empty);
		}

		if (ebattler.GetParamValue("DropSoulstone") > 0)
		{
			fixedWait += 0.5f;
			// Unity's integer Random.Range excludes its upper bound, hence the +1. For example,
			// Min 1 and Max 3 give 1, 2 or 3 stones before GainedStone adjusts them.
			var gss = chara.GainedStone(UnityEngine.Random.Range(Masters.Values.DropSoulstonesMin, Masters.Values.DropSoulstonesMax + 1));
			UserData.GainSoulstone(gss);
			cbattler.AddPopupVisual(string.Format("<color=#FF0>+{0}!</color>", L.S("WORD_NUMED_SOULSTONES", gss.ToString())), string.Empty);
			LblHeaderSoulstone.SetValues();
		}

		// Killing this season's boss pushes its next appearance a random number of floors further
		// ahead and rerolls its room number, using the wider Fragrance ranges when that param is
		// present.
		if (chara.NewRecentRoomType() == "seasonboss")
		{
			var se = ExMasterData.CurrentSeasonEvent();
			if (se != null)
			{
				if (se.BossID == ebattler.EnemyID)
				{
					if (cbattler.GetParamValue("Fragrance") > 0)
					{
						chara.SeasonBossFloor += UnityEngine.Random.Range(Masters.Values.SeasonBossAppearFloorAddMinOnFragrance, Masters.Values.SeasonBossAppearFloorAddMaxOnFragrance + 1);
						chara.SeasonBossRoomNum = UnityEngine.Random.Range(Masters.Values.SeasonBossAppearRoomMinOnFragrance, Masters.Values.SeasonBossAppearRoomMaxOnFragrance + 1);
					}
					else
					{
						chara.SeasonBossFloor += UnityEngine.Random.Range(Masters.Values.SeasonBossAppearFloorAddMin, Masters.Values.SeasonBossAppearFloorAddMax + 1);
						chara.SeasonBossRoomNum = UnityEngine.Random.Range(Masters.Values.SeasonBossAppearRoomMin, Masters.Values.SeasonBossAppearRoomMax + 1);
					}
				}
			}
		}

		Singleton<UserData>.Instance.AddMissionsValue("Kill-Monster", 1);

		// Mission, log and bestiary updates run only for enemies with an EnemyID; the dungeon-type
		// number picks the extra mission key (1 and 2 each have their own).
		if (!string.IsNullOrEmpty(ebattler.EnemyID))
		{
			Singleton<UserData>.Instance.AddMissionsValue("Kill-Enemy-" + ebattler.EnemyID, 1);
			Singleton<UserData>.Instance.AddMissionsValue("Kill-Enemy-" + ebattler.EnemyID + "-" + chara.ThisDungeon().ID, 1);

			chara.AddCharaLog((int)CharaLogType.SLAIN, ebattler.EnemyID);
			if (chara.ThisDungeonTypes == 1)
			{
				Singleton<UserData>.Instance.AddMissionsValue("Kill-NMEnemy-" + ebattler.EnemyID, 1);
			}
			else if (chara.ThisDungeonTypes == 2)
			{
				Singleton<UserData>.Instance.AddMissionsValue("Kill-HLEnemy-" + ebattler.EnemyID, 1);
			}

			Singleton<UserData>.Instance.AddNewEnemyToDict(ebattler.EnemyID);
		}

		if (chara.NewRecentRoomType() == "boss100-battle")
		{
			chara.AddScoreFor100Boss();
		}
		else
		{
			chara.AddScoreByCurrentEnemy();
		}

		switch (chara.NewRecentRoomType())
		{
			case "conquest":
				UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.KILLCONQUEST, 1);
				chara.Statistic.AddValue(UserData.ANALYTICS_KEY.KILLCONQUEST.ToString(), ControllerMain.GainAchiveCount);
				chara.CurrentRoom.AddEvent("event", 55);
				break;

			case "disaster":
				UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.KILLDISASTER, 1);
				chara.Statistic.AddValue(UserData.ANALYTICS_KEY.KILLDISASTER.ToString(), ControllerMain.GainAchiveCount);
				chara.CurrentRoom.AddEvent("event", 55);
				break;
		}

		// Checks the recent room's RoomType directly, while the branches below use
		// NewRecentRoomType; a boss100 kill takes this branch and skips the d-boss one.
		if (chara.CurrentRoom.Recent().RoomType == "boss100-battle")
		{
			chara.CurrentRoom.AddEvent("boss100-after");
		}
		else
		if (chara.NewRecentRoomType() == "d-boss-battle")
		{
			UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.KILLPROPHET, 1);
			UserData.AnalyticsSetJobCleared(chara.JobID, chara.ThisDungeon().ID + "-Last");
			// The d-boss-after event is queued only the first time this dungeon is marked cleared.
			if (!Singleton<UserData>.Instance.IsDungeonCleared(chara.ThisDungeon().ID))
			{
				Singleton<UserData>.Instance.AddDungeonCleared(chara.ThisDungeon().ID);
				chara.CurrentRoom.AddEvent("d-boss-after");
			}

			if (chara.ThisDungeon().Order == 0)
			{
				UserData.SendPlatformAchivement(L.S("KEY_PLATFORM_ACHIVE_KILL_PROPHET"), 1000);
			}

			if (chara.ThisDungeon().Rank > 1)
			{
				// Sends one platform achievement for each rank from 2 up to the dungeon's rank, so
				// rank 4 sends ranks 2, 3 and 4.
				for (int r = 2; r <= chara.ThisDungeon().Rank; r++)
				{
					UserData.SendPlatformAchivement(L.S("KEY_PLATFORM_ACHIVE_CLEAR_RANK" + r), 1000);
				}
			}

			Singleton<UserData>.Instance.AddAdventureLog("CLEAR_25F", ebattler.EnemyID);
			chara.CurrentRoom.AddEvent("event", 55);
		}

		if (chara.NewRecentRoomType() == "pbattle")
		{
			UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.KILLPROPHET, 1);
			switch (chara.ThisDungeonTypes)
			{
				case 0: UserData.AnalyticsSetJobCleared(chara.JobID, UserData.ANALYTICS_CLEAR.NORMAL_PRO); break;
				case 1: UserData.AnalyticsSetJobCleared(chara.JobID, UserData.ANALYTICS_CLEAR.NM_PRO); break;
				case 2: UserData.AnalyticsSetJobCleared(chara.JobID, UserData.ANALYTICS_CLEAR.HL_PRO); break;
			}
			UserData.AnalyticsSetJobCleared(chara.JobID, chara.ThisDungeon().ID + "-Last");

			// The "aprophet" event appears only on the first recorded prophet kill; the free value
			// is set afterwards every time.
			if (UserData.GetFreeValue("KilledProphet") == 0)
			{
				chara.CurrentRoom.AddEvent("aprophet");
			}
			UserData.SetFreeValue("KilledProphet", 1);
		}

		// Floor boss kills advance the floor. SetClearedFloorMax and the ClearJobFloor missions
		// use the floor just beaten, then GainCurrentFloor(1) runs, and the later analytics pass
		// CurrentFloor - 1. For example, beating the 10F boss gives SetClearedFloorMax(10), then
		// floor 11, then a CLEARFLOOR value of 10.
		if (chara.NewRecentRoomType() == "boss" || chara.NewRecentRoomType() == "d-boss-battle" || chara.NewRecentRoomType() == "boss100-battle")
		{
			Singleton<UserData>.Instance.SetClearedFloorMax(chara.CurrentFloor);
			Singleton<UserData>.Instance.AddMissionsValue("Kill-FloorBoss", 1);
			Singleton<UserData>.Instance.AddMissionsValue(S.F("ClearJobFloor-{0}-{1}", chara.JobID, chara.CurrentFloor.ToString()));
			Singleton<UserData>.Instance.AddMissionsValue(S.F("ClearJobFloor-{0}-{1}-{2}", chara.ThisDungeon().ID, chara.JobID, chara.CurrentFloor.ToString()));
			UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.KILLBOSS, 1);
			chara.Statistic.AddValue(UserData.ANALYTICS_KEY.KILLBOSS.ToString(), ControllerMain.GainAchiveCount);
			chara.GainCurrentFloor(1);

			// Checked on the floor number after advancing, so a server save is also requested
			// whenever the new floor is a multiple of ten.
			if (chara.CurrentFloor % 10 == 0)
			{
				saveServer = true;
			}

			chara.AddAdventureLog(L.S("WORD_CURRENT_POINT") + ": " + chara.CurrentFloor + "F");

			chara.SetNewFloor();
			chara.ResetFloorRoomsData();

			Singleton<UserData>.Instance.AddMissionsValue("EnterFloor-" + chara.CurrentFloor, 1);
			Singleton<UserData>.Instance.AddMissionsValue(S.F("EnterFloor-{0}-{1}", chara.ThisDungeon().ID, chara.CurrentFloor.ToString()));

			if (chara.CurrentFloor > 100)
			{
				UserData.SendPlatformAchivement(L.S("KEY_PLATFORM_ACHIVE_CLEAR100F"), 1000);
			}

			chara.AddCharaLog((int)CharaLogType.CLEAR, string.Empty, chara.CurrentFloor);

			// Seven miasma color slots are reset to zero on every new floor.
			chara.MiasmaColors = new List<int> { 0, 0, 0, 0, 0, 0, 0 };

			if (chara.CurrentFloor > 10) UserData.AnalyticsSetJobCleared(chara.JobID, UserData.ANALYTICS_CLEAR.NORMAL);

			if (chara.CurrentFloor > 10 && chara.ThisDungeonTypes == 1) UserData.AnalyticsSetJobCleared(chara.JobID, UserData.ANALYTICS_CLEAR.NM);

			if (chara.CurrentFloor > 10 && chara.ThisDungeonTypes == 2) UserData.AnalyticsSetJobCleared(chara.JobID, UserData.ANALYTICS_CLEAR.HL);

			UserData.AnalyticsSetJobCleared(chara.JobID, chara.ThisDungeon().ID);

			switch (chara.ThisDungeonTypes)
			{
				case 1:
					UserData.AnalyticsSetValue(UserData.ANALYTICS_KEY.CLEARFLOORNM, chara.CurrentFloor - 1);
					UserData.AnalyticsSetJobValue(chara.JobID, UserData.ANALYTICS_KEY.CLEARFLOOR, chara.CurrentFloor - 1);
					break;
				case 2:
					UserData.AnalyticsSetValue(UserData.ANALYTICS_KEY.CLEARFLOORHL, chara.CurrentFloor - 1);
					UserData.AnalyticsSetJobValue(chara.JobID, UserData.ANALYTICS_KEY.CLEARFLOOR, chara.CurrentFloor - 1);
					break;

				case 0:
				default:
					UserData.AnalyticsSetValue(UserData.ANALYTICS_KEY.CLEARFLOOR, chara.CurrentFloor - 1);
					UserData.AnalyticsSetJobValue(chara.JobID, UserData.ANALYTICS_KEY.CLEARFLOOR, chara.CurrentFloor - 1);
					break;
			}

			// A scheduled season or prophet boss floor that is now behind the character is
			// rescheduled ahead of the current floor. For the prophet, Random.Range(cur + 1, cur +
			// 4) from floor 12 gives 13, 14 or 15.
			if (chara.SeasonBossFloor > 0)
			{
				if (chara.CurrentFloor > chara.SeasonBossFloor)
				{
					if (cbattler.GetParamValue("Fragrance") > 0)
					{
						chara.SeasonBossFloor = chara.CurrentFloor + UnityEngine.Random.Range(Masters.Values.SeasonBossAppearFloorAddMinOnFragrance, Masters.Values.SeasonBossAppearFloorAddMaxOnFragrance + 1);
						chara.SeasonBossRoomNum = UnityEngine.Random.Range(Masters.Values.SeasonBossAppearRoomMinOnFragrance, Masters.Values.SeasonBossAppearRoomMaxOnFragrance + 1);
					}
					else
					{
						chara.SeasonBossFloor = chara.CurrentFloor + UnityEngine.Random.Range(Masters.Values.SeasonBossAppearFloorAddMin, Masters.Values.SeasonBossAppearFloorAddMax + 1);
						chara.SeasonBossRoomNum = UnityEngine.Random.Range(Masters.Values.SeasonBossAppearRoomMin, Masters.Values.SeasonBossAppearRoomMax + 1);
					}
				}
			}

			if (chara.ProphetBossFloor > 0)
			{
				if (chara.CurrentFloor > chara.ProphetBossFloor)
				{
					chara.ProphetBossFloor = UnityEngine.Random.Range(chara.CurrentFloor + 1, chara.CurrentFloor + 4);
					chara.ProphetBossRoomNum = UnityEngine.Random.Range(Masters.Values.ProphetBossAppearRoomMin, Masters.Values.ProphetBossAppearRoomMax + 1);
				}
			}

			// Placetohide rerolls the values of all equip states. Level-related ones are
			// recomputed at the battler level times a random 0.8–1.6 (level 20 gives 16 to 32),
			// and rarity-related ones become DefaultValue times LuckedRangingValue(1, 5). The
			// param lists are rebuilt afterwards.
			if (cbattler.HasP("Placetohide"))
			{
				StoredBattlerData b = cbattler;
				foreach (StoredEquipData eq in b.Equips)
				{
					foreach (StoredStateData sp in eq.States)
					{
						if (sp.ThisEffect().LevelRelated)
						{
							double LV = NumberHelper.Round(b.Level * UnityEngine.Random.Range(0.8f, 1.6f));
							sp.value = StoredBattlerData.LevelRatedValue(sp.ThisEffect().DefaultValue, (int)LV);
						}
						else
						if (sp.ThisEffect().RarityRelated)
						{
							var ratio = chara.LuckedRangingValue(1, 5);
							sp.value = sp.ThisEffect().DefaultValue * ratio;
						}
					}
				}

				b.SetEquipParamList();
				b.SetCurrentParamList();
			}

			chara.KilledBossList.Add(ebattler.EnemyID);

			// Forces a collection and unloads unused assets after the floor data is reset.
			GC.Collect();
			Resources.UnloadUnusedAssets();
		}
		else
		if (ebattler.ThisEnemy() == null && chara.ThisDungeon().ForVersus)
		{
			Singleton<UserData>.Instance.GainKillRoamer();
			UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.KILLPCORPSE, ControllerMain.GainAchiveCount);
			chara.Statistic.AddValue(UserData.ANALYTICS_KEY.KILLPCORPSE.ToString(), ControllerMain.GainAchiveCount);

			chara.GainCurrentFloor(1);
			saveServer = true;
			chara.AddAdventureLog(L.S("WORD_CURRENT_POINT") + ": " + chara.CurrentFloor + "F");

			Singleton<UserData>.Instance.AddMissionsValue(S.F("EnterFloor-{0}-{1}", chara.ThisDungeon().ID, chara.CurrentFloor.ToString()));

			chara.SetNewFloor();
			LblHeaderSoulstone.SetValues();
		}
		else
		if (ebattler.ThisEnemy() == null)
		{
			Singleton<UserData>.Instance.GainKillRoamer();
			UserData.AnalyticsAddValue(UserData.ANALYTICS_KEY.KILLPCORPSE, 1);
			fixedWait += 0.5f;

			gainedFod = chara.GainedFod(Masters.Values.GainFoDByVersus);
			UserData.FoD.Gain(gainedFod);
			cbattler.AddPopupVisual(L.CL(L.S("WORD_POPUP_EARN_DOF", gainedFod.ToString()), "F0F"), string.Empty);
			LblHeaderSoulstone.SetValues();
		}
		else
		if (chara.NewRecentRoomType() == "jbattle-d")
		{
			chara.CurrentRoom.AddEvent("event", 36);
		}

		chara.RemoveRecentEvent();
		// A room change adds a "corpse-sk" event to the current room after the recent event is
		// removed.
		if (chara.IsChangedRoom()) chara.CurrentRoom.AddEvent("corpse-sk");

		// ゲームクリア前
		if (chara.CurrentFloor > 10 && !UserData.HasStrKey("KillSatan"))
		{
			UserData.SetStrKey("KillSatan");
			chara.InsertRecentEvent("openconq");
			Singleton<UserData>.Instance.AddAdventureLog("KILL_OVERLOAD");
		}
		else
		if (chara.CurrentFloor == 11 && !chara.AlreadyVersusRegistered)
		{
			if (DeployManager.HasInternet && DeployManager.Values.VersusEnable)
			{
				if (chara.ThisDungeon().Order == 0) // メインゲーム時のみ
				{
					chara.InsertRecentEvent("register-versus");

					UserData.SendPlatformAchivement(L.S("KEY_PLATFORM_ACHIVE_KILL_OVERLOAD"), 1000);
				}
			}
		}

		// Two routes to a captured equip for listed enemies: the Capture param, unless the
		// FSP00039 spread curse value is set, or a random roll against OriginalCaptureRate.
		bool CanGainCaptureEq = false;

		if (!string.IsNullOrEmpty(ebattler.EnemyID))
		{
			if (ebattler.GetParamValue("Capture") > 0 && chara.GetSpreadCurseValue("FSP00039") <= 0)
			{
				CanGainCaptureEq = true;
			}

			if (NumberHelper.Dice(0, 100) < Masters.Values.OriginalCaptureRate)
			{
				CanGainCaptureEq = true;
			}
		}

		if (CanGainCaptureEq)
		{
			// Random.Range(0, 3) picks slot 0, 1 or 2 for the new equip built from the enemy; the
			// room then gets a pickup event of type 25.
			int randPos = UnityEngine.Random.Range(0, 3);
			var CapEq = chara.CreateNewEquipForCapture(ebattler.ThisEnemy(), randPos, 4, 2);


			chara.CurrentRoom.AddEvent(new StoredRoomEventData() { RoomType = "coapse", RoomEventType = 25, PickingPos = CapEq.ThisPos, PickingItem = CapEq });
		}

		if (!string.IsNullOrEmpty(ebattler.EnemyID) && ebattler.GetParamValue("Stealeyes") > 0)
		{
			ExMasterData s = ebattler.ThisEnemy().SteelSkill();

			if (s != null)
				chara.CurrentRoom.AddEvent(new StoredRoomEventData() { RoomType = "coapse", RoomEventType = 26, PickingPos = 0, PickingSkillID = s.ID });
		}


		// Enemies without an EnemyID drop one of their own first three equips instead, and only if
		// they hold at least three; Stealeyes picks one of their actual skills at random.
		if (string.IsNullOrEmpty(ebattler.EnemyID) && ebattler.GetParamValue("Capture") > 0 && ebattler.Equips.Count >= 3)
		{
			int randPos = UnityEngine.Random.Range(0, 3);
			var CapEq = ebattler.Equips[randPos];
			chara.CurrentRoom.AddEvent(new StoredRoomEventData() { RoomType = "coapse", RoomEventType = 25, PickingPos = CapEq.ThisPos, PickingItem = CapEq });
		}
		if (string.IsNullOrEmpty(ebattler.EnemyID) && ebattler.GetParamValue("Stealeyes") > 0 && ebattler.Skills.Count > 0)
		{
			StoredUsingSkillData s = ebattler.Skills[UnityEngine.Random.Range(0, ebattler.Skills.Count)];

			if (s != null)
				chara.CurrentRoom.AddEvent(new StoredRoomEventData() { RoomType = "coapse", RoomEventType = 26, PickingPos = 0, PickingSkillID = s.SkillID });
		}

		// Loot events are inserted after the capture events. Boss kills use AddLastEvent instead
		// of InsertRecentEvent for their equip drop.
		if (cbattler.GetParamValue("Glint") > 0)
		{
			chara.InsertRecentEvent("corpse-sk");
		}

		if(ControllerMain.CurrentChara.ContainCurrentRoomState("RoomLeaf"))
		{
			chara.InsertRecentEvent("corpse-sk");
		}

		if (cbattler.GetParamValue("Rummage") > 0)
		{
			chara.InsertRecentEvent("corpse-eq");
		}

		if (ebattler.IsBoss)
		{
			chara.AddLastEvent("corpse-eq");
		}

		if (cbattler.GetParamValue("Ancientbox") > 0)
		{
			chara.InsertRecentEvent("corpse-lg");
		}

		if (gainLevel)
		{
			chara.InsertRecentEvent("coapse");
		}

		chara.CurrentRoom.NewRoomEvents.ForEach(e =>
		{
			DebugHelper.W(e.RoomType, "Last Room Events " + chara.CurrentFloor + "F");
		});

		// Every "Prepared" skill has its cooldown reduced right after a win.
		cbattler.Skills.Where(s => s.ModKey() == "Prepared").ToList().ForEach(s => s.ReduceCooldown(10, 0));

		UserData.SaveData();
		if (saveServer) UserData.SaveServerAll();

		// Clears the "InBattle" flag for this character's OpenKey once the local save is done.
		PPFlgHelper.Del("InBattle:" + chara.OpenKey);

		AsyncManager.AddDelayedAction(fixedWait,
			delegate ()
			{
				FadeManager.BlackFadeInOut(delegate ()
				{
					ClearVisuals();
					ControllerMain.Instance.SetHeaderValue();
					ebattler = null;
					ControllerMain.Instance.OpenCurrentEvent();
					ControllerMain.CanOperate = true;
				});
			});
	}

	/// <summary>
	/// Ends the battle in defeat. It logs the killer when there is one, replaces the recent event
	/// with "defeat", and above floor 5 posts the character as JSON when platform login is enabled.
	/// Unlike the other endings it leaves ebattler and the popups as they are and waits two seconds
	/// before the fade.
	/// </summary>
	public void DefeatAtBattle()
	{
		if (chara != null)
		{
			if (ebattler != null)
			{
				chara.AddCharaLog((int)CharaLogType.DEFEAT, ebattler.EnemyID);
				Singleton<UserData>.Instance.AddAdventureLog("DEATH2", chara.ThisJob().ID, chara.ByName, ebattler.EnemyID, chara.CurrentFloor.ToString(), chara.ThisDungeon().ID);
				chara.AddAdventureLog(L.S("TEXT_BODY_ADV_LOG_DEATH2", chara.ThisJob().DispName, chara.ByName, ebattler.ByName, chara.CurrentFloor.ToString(), chara.ThisDungeon().DispName));
			}

			chara.RemoveRecentEvent();
			chara.InsertRecentEvent("defeat");

			if (UserData.IsEnablePlatformLogin() && chara.CurrentFloor > 5)
				GameServerHelper.PostStock(DeployManager.Values.StockServerLog, L.F("{0}:{1}:{2}/{3}", UserData.UserID, "GameOver", DeployManager.ServerTime.Day.ToString(), DeployManager.ServerTime.Hour.ToString()), UserData.UserID, "GameOver", JsonMapper.ToJson(chara), DeployManager.ServerTime);
		}

		AsyncManager.AddDelayedAction(2f,
			delegate ()
			{
				FadeManager.BlackFadeInOut(delegate ()
				{
					ControllerMain.Instance.SetHeaderValue();
					ControllerMain.Instance.OpenCurrentEvent();
					ControllerMain.CanOperate = true;
				});
			});
	}

	public void WinVersusBattleScreen(bool win = true)
	{
		if (win)
		{

		}
	}

	public void LoseVersusBattleScreen()
	{
		WinVersusBattleScreen(false);
	}

	/// <summary>
	/// Despawns every popup under both visuals; the endings call it inside the fade, while the
	/// screen is black.
	/// </summary>
	void ClearVisuals()
	{
		PlayerBattlerVisual.PopupTarget.DespawnAllChildren();
		EnemyBattlerVisual.PopupTarget.DespawnAllChildren();
	}

	public void ClearRunaway()
	{
		RunawaySkillList.ClearList();
	}

	/// <summary>
	/// Adds the skill whose Version is -99 as the single escape row. It does nothing under
	/// Decisivebattle or in versus mode, and it adds the row only while the list is empty, so
	/// repeated calls never make duplicates. ClearRunaway in SetDataInit empties the list for each
	/// new battle.
	/// </summary>
	public void AddRunaway()
	{
		DebugHelper.L("AddRunaway");

		if (cbattler.HasParam("Decisivebattle"))
		{
			return;
		}

		if (ControllerMain.IsVersusMode)
		{
			return;
		}

		if (RunawaySkillList.GridRows.Count <= 0)
		{
			MasterData m = Masters.GetOneByCond("skill", s => s.Version == -99);

			// The escape skill starts with zero cooldown and belongs to the player side; its tap
			// goes through OnClickSelectedSkill like any other skill.
			StoredUsingSkillData ss = new StoredUsingSkillData() { SkillID = m.ID, LastCooldown = 0, ParentIsEnemy = false };
			RunawaySkillList.AddNewRow(new GridUsableSkillRow.UsableSkillRowData()
			{
				Skill = ss,
				OnTapEvent = delegate (bool t, RowDataBase row)
				{
					OnClickSelectedSkill(((GridUsableSkillRow.UsableSkillRowData)row).Skill);
				},
			}, RunawaySkillList.RowPrefab);
		}
	}
}
