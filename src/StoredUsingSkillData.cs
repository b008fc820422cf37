/*
 * Tracks one skill slot in battle: its skill ID, optional modifier ID, remaining cooldown and
 * bonus level. Init sets the fields that every later lookup relies on. Parent resolves the owning
 * battler from the stored side through ControllerMain.CurrentChara, and methods call Parent and
 * ThisSkill again each time, so results follow the current battle state. CurrentSkillLevel feeds
 * EnableLevel1 and EnableLevel2, and these choose the cooldown tier, the colored detail lines, the
 * name marker and which level effect lists get merged. SetCooldown computes a new cooldown from
 * ThisCoolDown plus battle modifiers, and ReduceCooldown counts it down until CanUse is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoredUsingSkillData : StoredData
{
    /// <summary>
    /// Only the side is stored, not the battler, so Parent returns whichever battler holds that
    /// side when it is called.
    /// </summary>
    public bool ParentIsEnemy;
    public string SkillID;
    public string SkillModID;
    /// <summary>
    /// Remaining turns; zero or less means CanUse returns true.
    /// </summary>
    public int LastCooldown;
    public int SkillLevelPlus;

    public StoredUsingSkillData ()
    {
    }

    /// <summary>
    /// Copies battler.IsEnemy and keeps no reference to the battler itself.
    /// </summary>
    public void Init (StoredBattlerData battler, string skill, int cd = 0, string mod = "", int level = 0)
    {
        ParentIsEnemy = battler.IsEnemy;
        SkillID = skill;
        LastCooldown = cd;
        SkillModID = mod;
        SkillLevelPlus = level;
    }

    /// <summary>
    /// Returns null only when the ControllerMain singleton instance is null.
    /// </summary>
    public StoredBattlerData Parent ()
    {
        if (Singleton<ControllerMain>.Instance == null) {
            return null;
        }
        return ParentIsEnemy ? ControllerMain.CurrentChara.CurrentEnemyBattler : ControllerMain.CurrentChara.CharaBattler;
    }

    public ExMasterData ThisSkill ()
    {
        return Masters.GetByID (SkillID);
    }

    public ExMasterData ThisSkillMod ()
    {
        if (string.IsNullOrEmpty (SkillModID)) {
            return null;
        }
        return Masters.GetByID (SkillModID);
    }

    /// <summary>
    /// A "Completed" modifier returns NeedLevel2 + 1, which clears the tier 2 check whenever
    /// NeedLevel2 is positive. Otherwise the level is SkillLevelPlus plus 1 for a parent with
    /// "Successor": 2 with Successor gives 3.
    /// </summary>
    public int CurrentSkillLevel ()
    {
        if (ThisSkillMod () != null && ThisSkillMod ().ParamKey == "Completed") {
            return ThisSkill ().NeedLevel2 + 1;
        }
        int v = SkillLevelPlus;
        if (Parent () != null) {
            v += Parent ().HasP ("Successor") ? 1 : 0;
        }
        return v;
    }

    /// <summary>
    /// A tier whose required level is zero or less counts as absent and is never enabled; with
    /// NeedLevel1 of 2, level 1 gives false and level 2 gives true.
    /// </summary>
    public bool EnableLevel1 ()
    {
        if (ThisSkill ().NeedLevel1 <= 0) {
            return false;
        }
        if (CurrentSkillLevel () < ThisSkill ().NeedLevel1) {
            return false;
        }
        return true;
    }

    public bool EnableLevel2 ()
    {
        if (ThisSkill ().NeedLevel2 <= 0) {
            return false;
        }
        if (CurrentSkillLevel () < ThisSkill ().NeedLevel2) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Does nothing when the cooldown is already zero or below. Otherwise it subtracts, clamps at
    /// 0, then raises the result to max: 3 with value 5 and max 1 gives -2, then 0, then 1.
    /// </summary>
    public void ReduceCooldown (int value = 1, int max = 0)
    {
        if (LastCooldown <= 0) {
            return;
        }
        LastCooldown -= value;
        if (LastCooldown < 0) {
            LastCooldown = 0;
        }
        if (LastCooldown < max) {
            LastCooldown = max;
        }
    }

    /// <summary>
    /// Tier 2 is tested first, so its cooldown wins when both tiers are enabled. AbsCooldown skills
    /// return the tier value with no modifier change. Otherwise the modifier key adjusts it, for
    /// example base 4 with "Double" gives 8, and "Three" sets 3 whatever the base.
    /// NumberHelper.Range then bounds the result.
    /// </summary>
    public int ThisCoolDown ()
    {
        int v = ThisSkill ().Cooldown;
        if (EnableLevel2 ()) {
            v = ThisSkill ().CooldownLv2;
        } else if (EnableLevel1 ()) {
            v = ThisSkill ().CooldownLv1;
        }
        if (ThisSkill ().AbsCooldown) {
            return v;
        }
        switch (ModKey ()) {
            case "Scout":
                v += 10;
                break;
            case "Handy":
                v += 3;
                break;
            case "Long":
                v += 2;
                break;
            case "Light":
            case "Legendary":
                v--;
                break;
            case "Aimed":
                v++;
                break;
            case "Double":
                v *= 2;
                break;
            case "Triple":
                v += 25;
                break;
            case "Full-power":
                v *= 5;
                break;
            case "Three":
                v = 3;
                break;
        }
        return NumberHelper.Range (0, v, int.MaxValue);
    }

    /// <summary>
    /// Order matters here: additive changes come first, then the overrides, then the floors, and
    /// AbsCooldown runs last.
    /// </summary>
    public void SetCooldown ()
    {
        LastCooldown = ThisCoolDown ();
        // Camp items keep the plain ThisCoolDown value and skip every modifier and floor below.
        if (ThisSkill ().CampItem) {
            return;
        }
        if (Parent ().HasParam ("ShadowWalk")) {
            LastCooldown++;
        }
        // Below NeedLevel2, Ninjutsu adds a turn here; at or above NeedLevel1 it takes one off
        // later for skills that do not use the turn.
        if (Parent ().HasParam ("Ninjutsu")) {
            if (Parent ().PVal ("Ninjutsu") < ExMasterData.GetParamByKey ("Ninjutsu").NeedLevel2) {
                LastCooldown++;
            }
        }
        if (Parent ().HasParam ("Sniper")) {
            if (Parent ().PVal ("Sniper") < ExMasterData.GetParamByKey ("Sniper").NeedLevel2) {
                LastCooldown++;
            }
        }
        if (Parent ().GetSpreadCurseValue ("FSP00030") > 0d) {
            LastCooldown++;
        }
        if (Parent ().GetParamValue ("Slow") > 0d) {
            LastCooldown += (int)Parent ().GetParamValue ("Slow");
        }
        if (Parent ().HasParam ("Speedup")) {
            LastCooldown -= (int)Parent ().GetParamValue ("Speedup");
        }
        if (Parent ().PVal ("Dreadnought") > 0d && Parent ().PVal ("Dreadnought") < ExMasterData.GetParamByKey ("Dreadnought").NeedLevel2) {
            LastCooldown++;
        }
        if (ControllerMain.CurrentChara.ContainCurrentRoomState ("RoomSwamp")) {
            LastCooldown++;
        }
        // Random.Range with int arguments returns 0 to 99, so 25 of 100 values add 5 turns.
        if (ControllerMain.CurrentChara.ContainCurrentRoomState ("RoomChill") && UnityEngine.Random.Range (0, 100) < 25) {
            LastCooldown += 5;
        }
        if (Parent ().Opponent ().HasParam ("Devourer")) {
            LastCooldown++;
        }
        // Jackpot only affects skills whose base Cooldown is 5 or more: -1, -2 from NeedLevel1, -3
        // from NeedLevel2. Finesse below does the same for base cooldowns of 2 or less.
        if (Parent ().PVal ("Jackpot") > 0d && ThisSkill ().Cooldown >= 5) {
            LastCooldown--;
            if (Parent ().PVal ("Jackpot") >= ExMasterData.GetParamByKey ("Jackpot").NeedLevel1) {
                LastCooldown--;
            }
            if (Parent ().PVal ("Jackpot") >= ExMasterData.GetParamByKey ("Jackpot").NeedLevel2) {
                LastCooldown--;
            }
        }
        if (Parent ().PVal ("Finesse") > 0d && ThisSkill ().Cooldown <= 2) {
            LastCooldown--;
            if (Parent ().PVal ("Finesse") >= ExMasterData.GetParamByKey ("Finesse").NeedLevel1) {
                LastCooldown--;
            }
            if (Parent ().PVal ("Finesse") >= ExMasterData.GetParamByKey ("Finesse").NeedLevel2) {
                LastCooldown--;
            }
        }
        if (ThisSkill ().UseTurn && Parent ().HasParam ("Advantage")) {
            LastCooldown--;
        }
        // These two reductions require more than 1 turn left, so by themselves they cannot take a
        // non-turn skill below 1.
        if (!ThisSkill ().UseTurn && LastCooldown > 1 && Parent ().HasParam ("Funnycharm")) {
            LastCooldown--;
        }
        if (!ThisSkill ().UseTurn && LastCooldown > 1) {
            if (Parent ().PVal ("Ninjutsu") >= ExMasterData.GetParamByKey ("Ninjutsu").NeedLevel1) {
                LastCooldown--;
            }
        }
        if (Parent ().HasParam ("Rudra")) {
            LastCooldown--;
        }
        if (Parent ().PVal ("Idaten") >= ExMasterData.GetParamByKey ("Idaten").NeedLevel2) {
            LastCooldown--;
        }
        // Each mastered stat the skill relates to takes off one turn, so a skill related to two
        // mastered stats loses 2.
        foreach (string s in new string[] {
                        "STR",
                        "DEX",
                        "INT",
                        "PIE"
                    }) {
            if (Parent ().GetParamValue (s + "Master") > 0d) {
                if (ThisSkill ().ContainSkillRelate (s)) {
                    LastCooldown--;
                }
            }
        }
        // The overrides run in sequence, so Curseof5 (3) beats Tempest (1), which beats Tailwind
        // (0). Tempest on either battler counts, not only on the parent.
        if (ControllerMain.CurrentChara.ContainCurrentRoomState ("RoomTailwind")) {
            LastCooldown = 0;
        }
        if (ControllerMain.CurrentChara.CharaBattler.HasP ("Tempest")
            || ControllerMain.CurrentChara.CurrentEnemyBattler.HasP ("Tempest")) {
            LastCooldown = 1;
        }
        if (Parent ().GetParamValue ("Curseof5") > 0d) {
            LastCooldown = 3;
        }
        // Negative values become 0. Skills that do not use the turn, and parents whose
        // UseTurnCurrent is false, keep at least 1 turn.
        if (LastCooldown < 0) {
            LastCooldown = 0;
        }
        if (!ThisSkill ().UseTurn && LastCooldown < 1) {
            LastCooldown = 1;
        }
        if (!Parent ().UseTurnCurrent () && LastCooldown < 1) {
            LastCooldown = 1;
        }
        // Replaces everything above with the base Cooldown, not the tier value; it is still raised
        // to 1 when the parent's UseTurnCurrent is false.
        if (ThisSkill ().AbsCooldown) {
            LastCooldown = ThisSkill ().Cooldown;
            if (!Parent ().UseTurnCurrent () && LastCooldown <= 0) {
                LastCooldown = 1;
            }
        }
    }

    public bool CanUse ()
    {
        return LastCooldown <= 0;
    }

    /// <summary>
    /// Builds the base text, then the modifier description, then one line for each tier with a
    /// positive level requirement. Each tier line passes "FB0" to L.CL when enabled and "999" when
    /// not.
    /// </summary>
    public string SkillDetailText (bool cd = false)
    {
        string txt = string.Empty;
        if (cd) {
            txt = ThisSkill ().SkillDetailTextWithCooldown ();
        } else {
            txt = ThisSkill ().SkillDetailText ();
        }
        if (ThisSkillMod () != null) {
            txt += S.F (" <color=#FF0>{0}</color>", ThisSkillMod ().DispDesc);
        }
        string c = "FFF";
        if (ThisSkill ().NeedLevel1 > 0) {
            txt += "\n";
            c = EnableLevel1 () ? "FB0" : "999";
            txt += L.CL ("+" + ThisSkill ().NeedLevel1 + "～: " + this.SkillLevelPlusDesc (ThisSkill ().SkillDetailLv1ByJson ()), c);
        }
        if (ThisSkill ().NeedLevel2 > 0) {
            txt += "\n";
            c = EnableLevel2 () ? "FB0" : "999";
            txt += L.CL ("+" + ThisSkill ().NeedLevel2 + "～: " + this.SkillLevelPlusDesc (ThisSkill ().SkillDetailLv2ByJson ()), c);
        }
        return txt;
    }

    /// <summary>
    /// An empty result means no modifier; ThisCoolDown and UseOnceOnly compare this key.
    /// </summary>
    public string ModKey ()
    {
        if (ThisSkillMod () != null) {
            return ThisSkillMod ().ParamKey;
        }
        return string.Empty;
    }

    /// <summary>
    /// Above level 0, an enabled tier 2 shows a "*" marker instead of the "+level" text.
    /// </summary>
    public string DispName ()
    {
        string lvs = string.Empty;
        if (CurrentSkillLevel () > 0) {
            if (EnableLevel2 ()) {
                lvs += L.CL ("*", "Fb0");
            } else {
                lvs += L.CL ("+" + CurrentSkillLevel (), "0F0");
            }
        }
        if (ThisSkillMod () != null) {
            // The modifier's DispName is passed to S.F together with the skill's DispName.
            return S.F (ThisSkillMod ().DispName, ThisSkill ().DispName) + lvs;
        }
        return ThisSkill ().DispName + lvs;
    }

    public bool UseOnceOnly ()
    {
        if (ThisSkill ().OnceOnly) {
            return true;
        }
        if (ModKey () == "Disposable") {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each row becomes one localized phrase. Gain and Add use the effect's display name and turn
    /// count, AddOption uses its option, and any other type uses only the type key. The phrases are
    /// joined with ", ".
    /// </summary>
    public string SkillLevelPlusDesc (List<Dictionary<string,string>> data)
    {
        StringSet res = new StringSet ();
        data.ForEach (delegate(Dictionary<string, string> row) {
            StoredBattlerData.SkillEffectData ei = new StoredBattlerData.SkillEffectData(row);
            string effectType = ei.GetString("Type");
            string n;
            string effectKey;
            ExMasterData pm;
            switch (effectType) {
                case "Gain":
                case "Add":
                    effectKey = ei.GetString("Effect");
                    n = ei.GetString("Turn");
                    pm = ExMasterData.GetParamByKey(effectKey);
                    res.Gain(L.S("WORD_SKILL_LEVEL_ADD_ACTION_" + effectType, pm.DispName, n));
                    break;
                case "AddOption":
                    res.Gain(L.S("WORD_SKILL_LEVEL_ADD_OPTION_" + ei.GetString("Option")));
                    break;
                default:
                    res.Gain(L.S("WORD_SKILL_LEVEL_ADD_ACTION_" + effectType));
                    break;
            }
        });
        return string.Join (", ", res.ToArray ());
    }

    /// <summary>
    /// Tier 1 is merged before tier 2, so tier 2 increases stack on top of the tier 1 results.
    /// </summary>
    public List<Dictionary<string,string>> GetCurrentSkillEffects ()
    {
        List<Dictionary<string, string>> skillEffects = ThisSkill ().SkillDetailByJson ();
        if (CurrentSkillLevel () > 0) {
            if (EnableLevel1 ()) {
                skillEffects = this.ApplyLevelPlusEffects (skillEffects, ThisSkill ().SkillDetailLv1ByJson ());
            }
            if (EnableLevel2 ()) {
                skillEffects = this.ApplyLevelPlusEffects (skillEffects, ThisSkill ().SkillDetailLv2ByJson ());
            }
        }
        return skillEffects;
    }

    /// <summary>
    /// ToList copies only the list, so the row dictionaries are shared and Power, Turn and Option
    /// edits also show in orig. IncPower 5 on Power "10" gives "15". Types without a case are added
    /// as new rows.
    /// </summary>
    public List<Dictionary<string, string>> ApplyLevelPlusEffects (List<Dictionary<string, string>> orig, List<Dictionary<string, string>> add)
    {
        List<Dictionary<string,string>> res = orig.ToList ();
        add.ForEach (delegate(Dictionary<string, string> row) {
            StoredBattlerData.SkillEffectData ei = new StoredBattlerData.SkillEffectData(row);
            string effectType = ei.GetString("Type");
            double n = ei.GetNumber("Power");
            string option = ei.GetString("Option");
            switch (effectType) {
                case "IncPower":
                    foreach(Dictionary<string, string> row2 in res){
                        if (row2.ContainsKey ("Power")) {
                            row2 ["Power"] = (int.Parse (row2 ["Power"]) + n).ToString ();
                        }
                    }
                    break;
                case "IncTurn":
                    foreach(Dictionary<string, string> row2 in res){
                        if (row2.ContainsKey ("Turn")) {
                            row2 ["Turn"] = (int.Parse (row2 ["Turn"]) + n).ToString ();
                        }
                    }
                    break;
                case "RedTurn":
                    foreach(Dictionary<string, string> row2 in res){
                        if (row2.ContainsKey ("Turn")) {
                            row2 ["Turn"] = (int.Parse (row2 ["Turn"]) - n).ToString ();
                        }
                    }
                    break;
                case "AddOption":
                    foreach(Dictionary<string, string> row2 in res){
                        if (row2.ContainsKey ("Option")) {
                            row2 ["Option"] = row2 ["Option"] + "," + option;
                        }
                    }
                    break;
                default:
                    res.Add (row);
                    break;
            }
        });
        return res;
    }

    /// <summary>
    /// A positive spread-curse value for "FSP00050" blocks the level-up completely. With
    /// "Understanding", one extra level is added when NumberHelper.Dice(0, 100) is below the
    /// PPowByLv value.
    /// </summary>
    public void LevelUp (int up = 1)
    {
        if (Parent ().GetSpreadCurseValue ("FSP00050") > 0d) {
            return;
        }
        SkillLevelPlus += up;
        if (Parent ().HasP ("Understanding")) {
            int cr = Parent ().PPowByLv ("Understanding", 0);
            if (NumberHelper.Dice (0, 100) < cr) {
                SkillLevelPlus++;
            }
        }
    }
}
