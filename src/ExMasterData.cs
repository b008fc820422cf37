/*
 * Wraps one master-data record and reads its fields as typed values through the inherited
 * GetString, GetNumber, GetInt and GetBool lookups. Several fields hold JSON or comma-separated
 * text, and helper methods decode them into StoredStateData lists, skill-detail dictionaries, ID
 * lists and key/value maps, resolving IDs through Masters. IsActiveNow tests a time window and
 * IsInCond tests a list of player and character conditions; dungeon, room-state, discount and
 * random-pick lookups filter records with these two tests. The display methods build reward, price
 * and skill text from the L.S keys. Shared state is the static Discounts list, read by
 * CurrentPrice and UnderPriceSale, and UserData.ThisData.DevLabPartsStock, which
 * GetNewRandomLabByDev refills and consumes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System.Globalization;

public class ExMasterData : MasterData {
	public ExMasterData(){
	}
	//初期化に必要なもの.
	public override bool CheckValid(){
		// Forces each JSON or comma-separated field used by this record's MasterType to be parsed,
		// so malformed data shows up before use. Only UnityException is caught and turned into
		// false with a log entry; other exception types reach the caller.
		try {
			Debug.Log("CheckValid: " + ID);
			switch(MasterType){
			case"job":
				break;
			case"skill":
				foreach(var j in SkillDetailByJson().Concat(SkillDetailLv1ByJson()).Concat(SkillDetailLv2ByJson())){
					var se = new StoredBattlerData.SkillEffectData(j);
					if(!se.GetString("Effect").N()){
					}
				}
				break;
			case"food":
				break;
			case"enemy":
				foreach(var s in PossSkillData()){
				}
				break;
			case"lab":
				break;
			case"legendarm":
				MiscStateIn().ForEach(r => {
				});
				break;
			case"dungeon":
				RoomStates.Split(',').ToList().ForEach(rsid => {
					if(!rsid.N()){
						// このルームステートはいらなくなったので、エラーは無視する
					}
				});
				BossID.Split(',').ToList().ForEach(rsid => {
					if(!rsid.N()){
						// ボスが増えるのは前提のためエラー判定甘めに。
					}
				});
				break;
			case"mission":
				break;
			case"shopitem":
				break;
			case"enemymod":
				MiscStateIn().ForEach(r => {
				});
				break;
			case"eventscene":
				var datas = JsonMapper.ToObject<List<EventSceneActionData>>(YesData);
				datas.ForEach(a => {
					if(a.Type() == "GainParam"){
					}else if(a.Type() == "Trap"){
					}else if(a.Type() == "AddBattle"){
					}
				});
				break;
			}
			return true;
		}catch(UnityException e){
			Debug.LogError("[CheckValid] @" + ID + "\n" + e.ToString());
			return false;
		}
	}

	//画像.
	public string WeaponIcon {get{return GetString("WeaponIcon");}}
	public string ArmorIcon {get{return GetString("ArmorIcon");}}
	public string MiscIcon {get{return GetString("MiscIcon");}}
	/// <summary>
	/// Slot 1 gives the armor icon and slot 2 the misc icon, and every other value (0, 3 or
	/// negatives) falls back to the weapon icon.
	/// </summary>
	public string EquipIcon(int pos){
		switch(pos){
		case 1: return ArmorIcon;
		case 2: return MiscIcon;
		default:return WeaponIcon;
		}
	}
	/// <summary>
	/// Uses the same slot numbering as EquipIcon, but returns the text L.S gives for a fixed key
	/// rather than a field of this record.
	/// </summary>
	public static string EquipIconForCapture(int pos){
		switch(pos){
		case 1: return L.S("WORD_IMAGE_CAPTURE_ARMOR");
		case 2: return L.S("WORD_IMAGE_CAPTURE_MISC");
		default:return L.S("WORD_IMAGE_CAPTURE_WEAPON");
		}
	}
	//装備.
	public string ParamKey {get{return GetString("ParamKey");}}
	public string WeaponState {get{return GetString("WeaponState");}}
	public string ArmorState {get{return GetString("ArmorState");}}
	public string MiscState {get{return GetString("MiscState");}}
	public string FoodState {get{return GetString("FoodState");}}
	public string SecretState {get{return GetString("SecretState");}}
	public string Trigger {get{return GetString("Trigger");}}
	public string TriggerType {get{return GetString("TriggerType");}}
	public string CondBody {get{return GetString("CondBody");}}
	public string CaptureLegendArm {get{return GetString("CaptureLegendArm");}}
	public string BGM {get{return GetString("BGM");}}
	public string RoomStates {get{return GetString("RoomStates");}}
	public string YesText {get{return GetString("YesText");}}
	public string NoText {get{return GetString("NoText");}}
	public string YesData {get{return GetString("YesData");}}
	public string NoData {get{return GetString("NoData");}}
	/// <summary>
	/// Same as EquipStateIn(2), which reads the MiscState field.
	/// </summary>
	public List<StoredStateData> MiscStateIn(){
		return EquipStateIn(2);
	}
	/// <summary>
	/// Slot 0 reads WeaponState, 1 ArmorState, 2 MiscState and 3 SecretState; any other slot leaves
	/// json as string.Empty.
	/// </summary>
	public List<StoredStateData> EquipStateIn(int pos){
		var set = new List<StoredStateData>();
		var json = string.Empty;
		switch(pos){
		case 0:
			json = WeaponState;
			break;
		case 1:
			json = ArmorState;
			break;
		case 2:
			json = MiscState;
			break;
		case 3:
			json = SecretState;
			break;
		}

		// The field is a JSON array of "key,value" strings. For example, "atk,1.5" gives ParamKey
		// "atk" and value 1.5, and EffectID is the ID of the first "effect" record whose ParamKey
		// is "atk". A string without a comma uses the same text as both key and value.
		var ss = JsonMapper.ToObject<List<string>>(json);
		foreach(var s in ss){
			var arr = s.Split(',');
			var id = arr.FirstOrDefault();
			var master = Masters.GetOneByCond("effect",r => {
				return r.ParamKey == id;
			}, shuffle: false);
			// InvariantCulture keeps "1.5" meaning one and a half even on devices whose culture
			// uses a comma as the decimal mark.
			var val = double.Parse(arr.LastOrDefault(), CultureInfo.InvariantCulture);
			set.Add(new StoredStateData(){
				EffectID = master.ID,
				ParamKey = id,
				value = val
			});
		}
		return set;
	}
	/// <summary>
	/// Decodes MiscState exactly as EquipStateIn(2) does, except that the value is parsed before
	/// the effect lookup.
	/// </summary>
	public List<StoredStateData> EnemyStateIn(){
		var set = new List<StoredStateData>();
		var json = MiscState;
		var ss = JsonMapper.ToObject<List<string>>(json);
		foreach(var s in ss){
			var arr = s.Split(',');
			var id = arr.FirstOrDefault();
			var val = double.Parse(arr.LastOrDefault(), CultureInfo.InvariantCulture);
			var master = Masters.GetOneByCond("effect",r => {
				return r.ParamKey == id;
			}, shuffle: false);
			set.Add(new StoredStateData(){
				EffectID = master.ID,
				ParamKey = id,
				value = val
			});
		}
		return set;
	}
	/// <summary>
	/// FoodState uses the same "key,value" array format as the equipment fields; GetFoodDesc builds
	/// its text from this list.
	/// </summary>
	public List<StoredStateData> FoodStateIn(){
		var set = new List<StoredStateData>();
		var json = FoodState;
		var ss = JsonMapper.ToObject<List<string>>(json);
		foreach(var s in ss){
			var arr = s.Split(',');
			var id = arr.FirstOrDefault();
			var val = double.Parse(arr.LastOrDefault(), CultureInfo.InvariantCulture);
			var master = Masters.GetOneByCond("effect",r => {
				return r.ParamKey == id;
			}, shuffle: false);
			set.Add(new StoredStateData(){
				EffectID = master.ID,
				ParamKey = id,
				value = val
			});
		}
		return set;
	}
	/// <summary>
	/// Gives the same result as EquipStateIn(3); both read SecretState.
	/// </summary>
	public List<StoredStateData> SecretStateIn(){
		var set = new List<StoredStateData>();
		var json = SecretState;
		var ss = JsonMapper.ToObject<List<string>>(json);
		foreach(var s in ss){
			var arr = s.Split(',');
			var id = arr.FirstOrDefault();
			var val = double.Parse(arr.LastOrDefault(), CultureInfo.InvariantCulture);
			var master = Masters.GetOneByCond("effect",r => {
				return r.ParamKey == id;
			}, shuffle: false);
			set.Add(new StoredStateData(){
				EffectID = master.ID,
				ParamKey = id,
				value = val
			});
		}
		return set;
	}

	//基礎.
	public bool IsDefault {get{return GetBool("IsDefault");}}
	public double Price {get{return GetNumber("Price");}}
	public double PriceEn {get{return GetNumber("PriceEn");}}
	public double PriceLayer {get{return GetNumber("PriceLayer");}}
	public double SellPrice {get{return GetNumber("SellPrice");}}
	public double DefaultValue {get{return GetNumber("DefaultValue");}}
	public double Amount {get{return GetNumber("Amount");}}
	public double NeedValue {get{return GetNumber("NeedValue");}}
	public double ScoreRate {get{return GetNumber("ScoreRate");}}
	public double ScoreMax {get{return GetNumber("ScoreMax");}}
	public int JobCategory {get{return GetInt("JobCategory");}}
	public int SubJobCategory {get{return GetInt("SubJobCategory");}}
	public int PosCategory {get{return GetInt("PosCategory");}}
	public int ThisPos {get{return GetInt("ThisPos");}}
	public int Rarity {get{return GetInt("Rarity");}}
	public int Rank {get{return GetInt("Rank");}}
	public int BossFlg {get{return GetInt("BossFlg");}}
	public int BossColor {get{return GetInt("BossColor");}}
	public int DefaultLevel {get{return GetInt("DefaultLevel");}}
	public int HP {get{return GetInt("HP");}}
	public int ParamBase {get{return GetInt("ParamBase");}}
	public int Cooldown {get{return GetInt("Cooldown");}}
	public int CooldownLv1 {get{return GetInt("CooldownLv1");}}
	public int CooldownLv2 {get{return GetInt("CooldownLv2");}}
	public int UseBarrier {get{return GetInt("UseBarrier");}}
	public int DefaultRate {get{return GetInt("DefaultRate");}}

	public int NeedLevel1 {get{return GetInt("NeedLevel1");}}
	public int NeedLevel2 {get{return GetInt("NeedLevel2");}}
	public int LevelPower0 {get{return GetInt("LevelPower0");}}
	public int LevelPower1 {get{return GetInt("LevelPower1");}}
	public int LevelPower2 {get{return GetInt("LevelPower2");}}
	public int PosX {get{return GetInt("PosX");}}
	public int PosY {get{return GetInt("PosY");}}

	public int DefaultLuck {get{return GetInt("DefaultLuck");}}
	public int MaxValue {get{return GetInt("MaxValue");}}

	public bool UseTurn {get{return GetBool("UseTurn");}}
	public bool OnceOnly {get{return GetBool("OnceOnly");}}
	public bool ForLearn {get{return GetBool("ForLearn");}}
	public bool Consumable {get{return GetBool("Consumable");}}
	public bool IsGood {get{return GetBool("IsGood");}}
	public bool LevelRelated {get{return GetBool("LevelRelated");}}
	public bool RarityRelated {get{return GetBool("RarityRelated");}}
	public bool UseForUser {get{return GetBool("UseForUser");}}
	public bool UseInit {get{return GetBool("UseInit");}}
	public bool ForVersus {get{return GetBool("ForVersus");}}
	public bool Always {get{return GetBool("Always");}}
	public bool Enable {get{return GetBool("Enable");}}
	public bool ListVisible {get{return GetBool("ListVisible");}}
	public bool AllowPop {get{return GetBool("AllowPop");}}
	public bool UsePrefab {get{return GetBool("UsePrefab");}}
	public bool CampItem {get{return GetBool("CampItem");}}
	public bool FillLater {get{return GetBool("FillLater");}}
	public bool AbsCooldown {get{return GetBool("AbsCooldown");}}
	public bool UseOther {get{return GetBool("UseOther");}}

	public string TriggerKey {get{return GetString("TriggerKey");}}
	public string RewardType {get{return GetString("RewardType");}}
	public string RewardMasterID {get{return GetString("RewardMasterID");}}
	public string MissionMasterID {get{return GetString("MissionMasterID");}}
	public string TriggerCategory {get{return GetString("TriggerCategory");}}
	public bool Repeatable {get{return GetBool("Repeatable");}}
	public double NeedTriggerValue {get{return GetNumber("NeedTriggerValue");}}
	public double RewardAmount {get{return GetNumber("RewardAmount");}}

	public string PriceType {get{return GetString("PriceType");}}
	public double PriceAmount {get{return GetNumber("PriceAmount");}}
	public string SuffixFormat {get{return GetString("SuffixFormat");}}
	public string DataJson {get{return GetString("DataJson");}}

	public string SkillDetailLv1 {get{return GetString("SkillDetailLv1");}}
	public string SkillDetailLv2 {get{return GetString("SkillDetailLv2");}}

	/// <summary>
	/// DataJson is read as an array of string-to-string objects. ContainSkillActionType,
	/// ContainSkillRelate and SkillParamText read only this base list and never the Lv1 or Lv2
	/// lists.
	/// </summary>
	public List<Dictionary<string, string>> SkillDetailByJson(){
		return JsonMapper.ToObject<List<Dictionary<string, string>>>(DataJson);
	}
	public List<Dictionary<string, string>> SkillDetailLv1ByJson(){
		return JsonMapper.ToObject<List<Dictionary<string, string>>>(SkillDetailLv1);
	}
	public List<Dictionary<string, string>> SkillDetailLv2ByJson(){
		return JsonMapper.ToObject<List<Dictionary<string, string>>>(SkillDetailLv2);
	}
	/// <summary>
	/// True as soon as any base skill-detail entry has a "Type" equal to key; an empty list gives
	/// false.
	/// </summary>
	public bool ContainSkillActionType(string key){
		var ary = SkillDetailByJson();
		foreach(var a in ary){
			var sfet = new StoredBattlerData.SkillEffectData(a);
			if(sfet.GetString("Type") == key){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Works like ContainSkillActionType but compares each entry's "Relate" value.
	/// </summary>
	public bool ContainSkillRelate(string key){
		var ary = SkillDetailByJson();
		foreach(var a in ary){
			var sfet = new StoredBattlerData.SkillEffectData(a);
			if(sfet.GetString("Relate") == key){
				return true;
			}
		}
		return false;
	}

	public bool UseValue {get{return GetBool("UseValue");}}
	public bool UseLevel {get{return GetBool("UseLevel");}}
	public bool UseCond {get{return GetBool("UseCond");}}
	public bool UseInEquip {get{return GetBool("UseInEquip");}}
	public bool IsVisible {get{return GetBool("IsVisible");}}
	public bool OnDict {get{return GetBool("OnDict");}}
	public bool ForAmulet {get{return GetBool("ForAmulet");}}

	public string StartAt {get{return GetString("StartAt");}}
	public string EndAt {get{return GetString("EndAt");}}
	public string SpanFrom {get{return GetString("SpanFrom");}}
	public string SpanTo {get{return GetString("SpanTo");}}
	/// <summary>
	/// DateTime.Parse uses the current culture, unlike the invariant-culture number parsing in this
	/// class; an unparsable StartAt or EndAt throws here.
	/// </summary>
	public DateTime ThisStartAt(){
		return DateTime.Parse(StartAt);
	}
	public DateTime ThisEndAt(){
		return DateTime.Parse(EndAt);
	}
	public string BossID {get{return GetString("BossID");}}
	public ExMasterData ThisBossEnemy(){
		return Masters.GetByID(BossID);
	}
	public string Rewards {get{return GetString("Rewards");}}
	public string DescURL {get{return GetString("DescURL");}}
	public string ParentID {get{return GetString("ParentID");}}
	public ExMasterData ThisParent(){
		return Masters.GetByID(ParentID);
	}
	/// <summary>
	/// Both ends are inclusive, so a Current equal to StartAt or EndAt counts as inside the span.
	/// </summary>
	public bool InSpanOfThis(DateTime Current){
		return Current >= ThisStartAt() && ThisEndAt() >= Current;
	}
	/// <summary>
	/// Rewards is a JSON array of objects, and each object becomes a new standalone record.
	/// </summary>
	public List<ExMasterData> ThisRewards(){
		var list = new List<ExMasterData>();
		var dld = JsonMapper.ToObject<Dictionary<string,string>[]>(Rewards);
		foreach(var d in dld){
			var em = new ExMasterData();
			em.SetData(d);
			// Each child records this record's ID as its ParentID, so ThisParent on the child
			// looks this record up by ID.
			em.Data["ParentID"] = this.ID;
			list.Add(em);
		}
		return list;
	}

	public string EffectText {get{return GetString("EffectText");}}
	public string EffectTextColor {get{return GetString("EffectTextColor");}}

	/// <summary>
	/// The text comes from the key "MasterShortName-" plus ID, not from a field of the record.
	/// </summary>
	public string ObsName {get{return L.S("MasterShortName-" + ID);}}
	public string PossSkills {get{return GetString("PossSkills");}}
	public string BlankSkill {get{return GetString("BlankSkill");}}
	/// <summary>
	/// PossSkills is a comma-separated ID list. Each piece is passed to Masters.GetByID and added
	/// without a null check, unlike SeparatedMasterIDs.
	/// </summary>
	public List<ExMasterData> PossSkillData(){
		var list = new List<ExMasterData>();
		foreach(var id in PossSkills.Split(',')){
			list.Add(Masters.GetByID(id));
		}
		return list;
	}
	/// <summary>
	/// Joins the description, the SkillParamText summary and flag notes for UseTurn, OnceOnly,
	/// UseBarrier and UseInit. The UseTurn note appears only when UseTurn is false.
	/// </summary>
	public string SkillDetailText(){
		return DispDesc + SkillParamText() + "\n" +
			(UseTurn?string.Empty:L.S("WORD_NO_USE_TURN")) +
			(OnceOnly?" " + L.S("WORD_ONCEONLY"):string.Empty) +
			((UseBarrier > 0)?L.S("WORD_SKILL_USE_BARRIER", new string[]{UseBarrier.ToString()}):string.Empty) + 
			(UseInit?L.S("WORD_SKILL_USE_INIT"):string.Empty);
	}
	/// <summary>
	/// Adds a cooldown line to SkillDetailText's content. The unit text is the WORD_ROOMS key when
	/// CampItem is true and WORD_TURN otherwise; for example, Cooldown 3 with CampItem true shows 3
	/// followed by the rooms text.
	/// </summary>
	public string SkillDetailTextWithCooldown(){
		return DispDesc + SkillParamText() + "\n" +
			L.S("WORD_COOLDOWN") + " " + (CampItem?(Cooldown + L.S("WORD_ROOMS")):(Cooldown + L.S("WORD_TURN"))) + "\n" +
			(UseTurn?string.Empty:L.S("WORD_NO_USE_TURN")) +
			(OnceOnly?" " + L.S("WORD_ONCEONLY"):string.Empty) +
			((UseBarrier > 0)?L.S("WORD_SKILL_USE_BARRIER", new string[]{UseBarrier.ToString()}):string.Empty) + 
			(UseInit?L.S("WORD_SKILL_USE_INIT"):string.Empty);
	}
	/// <summary>
	/// Collects three groups from the base skill details and appends each non-empty group after a
	/// space. Power values above 1 are listed in entry order, Relate labels are listed once each,
	/// and Turn values are listed in entry order, with duplicates kept. For example, Powers "1.5",
	/// "1" and "2" give the WORD_POWER text followed by "1.5,2".
	/// </summary>
	public string SkillParamText(){
		var text = string.Empty;

		var bais = new List<string>();
		var rels = new List<string>();
		var turs = new List<string>();

		var js = SkillDetailByJson();
		foreach(var j in js){
			var m = new MasterData();
			m.SetData(j);
			// A Power of exactly 1 or lower is left out of the list.
			if (!m.GetString("Power").N () && m.GetNumber ("Power") > 1) {
				bais.Add (m.GetString ("Power"));
			}
			if (!m.GetString ("Relate").N ()) {
				// The built label is compared with rels, so two entries with the same Relate add
				// only one label. A Relate whose L.S text fails the N() test is skipped.
				var relColor = L.CL (L.S ("WORD_SKILL_RELATE_" + m.GetString ("Relate")), L.S ("WORD_SKILL_RELATE_COLOR_" + m.GetString ("Relate")));
				if (!rels.Contains (relColor) && !L.S ("WORD_SKILL_RELATE_" + m.GetString ("Relate")).N ()) {
					rels.Add (relColor);
				}
			}
			if (!m.GetString ("Turn").N ()) {
				turs.Add (m.GetString ("Turn"));
			}
		}
		if (bais.Count > 0) {
			text += " " + L.S ("WORD_POWER") + " " + string.Join (",", bais.ToArray ());
		}
		if (rels.Count > 0) {
			text += " " + string.Join (",", rels.ToArray ());
		}
		if (turs.Count > 0) {
			text += " " + string.Join (",", turs.ToArray ()) + L.S ("WORD_TURN");
		}
		return text;
	}

	/// <summary>
	/// The shown threshold is one below NeedLevel1 or NeedLevel2; for example, NeedLevel2 = 5 gives
	/// "+4～: ". Any Lv other than 2 uses NeedLevel1. When enabled is false the color argument is
	/// the fixed "999" instead of the level color key.
	/// </summary>
	public string EffectDescLevel(int Lv,bool enabled = false){
		if(!enabled){
			return (Lv == 2)?
				L.CL("+" + (NeedLevel2 - 1) + "～: " + L.S("MasterDescLv-" + ID + "-" + Lv),"999"):
				L.CL("+" + (NeedLevel1 -1) + "～: " + L.S("MasterDescLv-" + ID + "-" + Lv),"999");
		}
		return (Lv == 2)?
			L.CL("+" + (NeedLevel2 - 1) + "～: " + L.S("MasterDescLv-" + ID + "-" + Lv),L.S("WORD_COLOR_FOR_PARAM_LEVEL2")):
			L.CL("+" + (NeedLevel1 -1) + "～: " + L.S("MasterDescLv-" + ID + "-" + Lv),L.S("WORD_COLOR_FOR_PARAM_LEVEL1"));
	}

	//パラメータ.
	public string CondKey {get{return GetString("CondKey");}}
	public double Version {get{return GetNumber("Version");}}
	public double CondValue {get{return GetNumber("CondValue");}}
	public string StoreKey {get{return GetString("StoreKey");}}

	public string SteelSkillID {get{return GetString("SteelSkillID");}}
	public ExMasterData SteelSkill(){
		return Masters.GetByID(SteelSkillID);
	}

	//特殊処理もの.
	public static List<ExMasterData> Discounts = new List<ExMasterData>();
	/// <summary>
	/// Returns the first non-versus "season" record whose span, with both ends inclusive, contains
	/// DeployManager.ServerTime. CurrentVersusEvent differs only in requiring ForVersus.
	/// </summary>
	public static ExMasterData CurrentSeasonEvent(){
		return Masters.GetOneByCond("season",e => {
			return e.InSpanOfThis(DeployManager.ServerTime) && !e.ForVersus;
		}, shuffle: false);
	}
	/// <summary>
	/// Unlike CurrentSeasonEvent, both bounds are strict and versus events are not filtered out.
	/// Among the matches it returns the record with the highest Order, or null when there are none.
	/// </summary>
	public static ExMasterData RecentSeasonEvent(){
		return Masters.GetByCond("season",e => {
			return DeployManager.ServerTime > DateTime.Parse(e.StartAt)
				&& DeployManager.ServerTime < DateTime.Parse(e.EndAt);
		}).OrderBy(m => m.Order).LastOrDefault();
	}
	public static ExMasterData CurrentVersusEvent(){
		return Masters.GetOneByCond("season",e => {
			return e.InSpanOfThis(DeployManager.ServerTime) && e.ForVersus;
		}, shuffle: false);
	}

	/// <summary>
	/// poslist holds the requested slot plus two random slots. Each random slot is in 0..2 because
	/// Unity's integer Random.Range excludes its upper bound, so a record in another slot can also
	/// match.
	/// </summary>
	public static ExMasterData RandomItemEffect(int rarity,List<int> category,int pos){
		var poslist = new List<int>(){
			pos,
			UnityEngine.Random.Range(0,3),
			UnityEngine.Random.Range(0,3)
		};
		var master = Masters.GetByCond("effect",e => {
			return e.UseInEquip && e.Rarity == rarity && category.Contains(e.JobCategory) && poslist.Contains(e.PosCategory) && e.AllowPop;
		}, true).FirstOrDefault();
		// When nothing matches, the category and slot filters are dropped but rarity is still
		// required.
		if(master == null){
			master = Masters.GetByCond("effect",e => {
				return e.UseInEquip && e.Rarity == rarity && e.AllowPop;
			}, true).FirstOrDefault();
		}
		return master;
	}

	/// <summary>
	/// The same as the category overload without the JobCategory filter. Its fallback also drops
	/// rarity, so it can return an effect of any rarity that has UseInEquip and AllowPop.
	/// </summary>
	public static ExMasterData RandomItemEffect(int rarity,int pos){
		var poslist = new List<int>(){
			pos,
			UnityEngine.Random.Range(0,3),
			UnityEngine.Random.Range(0,3)
		};
		var master = Masters.GetByCond("effect",e => {
			return e.UseInEquip && poslist.Contains(e.PosCategory) && e.Rarity == rarity && e.AllowPop;
		}, true).FirstOrDefault();
		if(master == null){
			master = Masters.GetByCond("effect",e => {
				return e.UseInEquip && e.AllowPop;
			}, true).FirstOrDefault();
		}
		return master;
	}

	public static List<ExMasterData> GetDictSkillList () {
		return Masters.GetByCond("skill",m => {
			return m.OnDict;
		});
	}
	public static List<ExMasterData> GetDictEnemyList () {
		return Masters.GetByCond("enemy",m => {
			return m.OnDict;
		});
	}
	public static List<ExMasterData> GetSkillForAmuletList() {
		return Masters.GetByCond("skill",m => {
			return m.ForAmulet;
		});
	}
	public static List<ExMasterData> GetPopableAmuletList(List<string> posslist){
		return Masters.GetByCond("skill",s => {
			return s.ForAmulet && s.ForLearn && !posslist.Contains(s.ID);
		});
	}
	/// <summary>
	/// A rarity of -1, the default, accepts every rarity; for example, rarity 2 keeps only Rarity 2
	/// skills that have the "bcons" tag and are active now.
	/// </summary>
	public static List<ExMasterData> GetAvailableConsumableList(int rarity = -1){
		return Masters.GetByCond("skill",s => {
			return (s.Rarity == rarity || rarity == -1) && s.HasTag("bcons") && s.IsActiveNow();
		});
	}
	public static List<ExMasterData> GetRandomConsumableList(int rarity = -1){
		return Masters.GetByCond("skill",s => {
			return (s.Rarity == rarity || rarity == -1) && s.OnceOnly && s.UseForUser && s.IsActiveNow();
		});
	}
	/// <summary>
	/// Returns the first "effect" record whose ParamKey equals key. The StoredStateData builders
	/// use this lookup to fill EffectID.
	/// </summary>
	public static ExMasterData GetParamByKey(string key){
		return Masters.GetOneByCond("effect",r => {
			return r.ParamKey == key;
		}, shuffle: false);
	}
	/// <summary>
	/// Differs from GetAllDungeons only in also requiring IsInCond, so it gives the dungeons the
	/// current player and character conditions allow.
	/// </summary>
	public static List<ExMasterData> GetAvailableDungeons(){
		return Masters.GetByCond("dungeon",m => {
			return (m.IsInCond() && m.IsActiveNow() && m.ListVisible);
		});
	}
	public static List<ExMasterData> GetAllDungeons(){
		return Masters.GetByCond("dungeon",m => {
			return m.ListVisible && m.IsActiveNow();
		});
	}

	/// <summary>
	/// Entries of zero length are skipped. The others are split on commas; for example, ["a,1", "",
	/// "b"] gives [["a","1"], ["b"]].
	/// </summary>
	public List<string[]> JsonStringArrayList(string key){
		var dst = new List<string[]>();
		var js = JsonStringList(key);
		foreach(var j in js){
			if(j.Length > 0){
				dst.Add(j.Split(','));
			}
		}
		return dst;
	}
	/// <summary>
	/// The field named by key must be a JSON array of strings.
	/// </summary>
	public string[] JsonStringList(string key){
		return JsonMapper.ToObject<string[]>(this.GetString (key));
	}
	/// <summary>
	/// Each entry is "key,int", such as "hp,3" → {"hp": 3}. A repeated key keeps the last value,
	/// and int.Parse throws on a non-integer value.
	/// </summary>
	public Dictionary<string,int> JsonStrIntDictionary(string key){
		var dst = new Dictionary<string,int>();
		var js = JsonStringList(key);
		foreach(var j in js){
			var dat = j.Split(',');
			var sk = dat.FirstOrDefault();
			var iv = int.Parse(dat.LastOrDefault());
			dst[sk] = iv;
		}
		return dst;
	}
	/// <summary>
	/// Unlike the JSON helpers, this splits the raw field on commas and silently drops pieces that
	/// are not integers; for example, "1,x,3" gives [1, 3].
	/// </summary>
	public List<int> JsonIntSplitList(string key){
		var list = new List<int>();
		foreach(var s in this.GetString (key).Split(',')){
			var i = 0;
			if(int.TryParse(s,out i)){
				list.Add(i);
			}
		}
		return list;
	}
	/// <summary>
	/// Splits the field on commas and drops every ID for which Masters.GetByID returns null.
	/// </summary>
	public List<ExMasterData> SeparatedMasterIDs(string key){
		var list = new List<ExMasterData>();
		var idlist = this.GetString (key).Split(',');
		foreach(var id in idlist){
			var master = Masters.GetByID (id);
			if(master != null){
				list.Add (master);
			}
		}
		return list;
	}

	/// <summary>
	/// Always overrides the window. Otherwise, an unparsable SpanFrom or SpanTo counts as inactive.
	/// </summary>
	public bool IsActiveNow(){
		if(Always){
			return true;
		}
		DateTime from;
		if(!DateTime.TryParse(SpanFrom,out from)){
			return false;
		}
		DateTime to;
		if(!DateTime.TryParse(SpanTo,out to)){
			return false;
		}
		// Both ends are inclusive, so a server time exactly at SpanFrom or SpanTo is still active.
		if(DeployManager.ServerTime < from){
			return false;
		}
		if(DeployManager.ServerTime > to){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Every CondBody entry must pass; the first failing entry returns false, and an empty list
	/// returns true.
	/// </summary>
	public bool IsInCond(){
		if(!UseCond){
			return true;
		}
		// Each entry is "action,param" and is split on commas; only the first two pieces are read.
		foreach(var element in JsonStringArrayList("CondBody")){
			if(element.Length <= 0){
				continue;
			}
			var action = element.FirstOrDefault();
			var prm1 = element.Skip(1).FirstOrDefault();
			var prm2 = string.Empty;
			ExMasterData chk = null;
			// An action of the form "Name:key", such as "FreeValG:key", is split into action
			// "Name" and prm2 "key". The FreeVal and CFreeVal cases read that prm2 as the key they
			// compare.
			if(action.Contains(":")){
				var s = action.Split(':');
				action = s.FirstOrDefault();
				prm2 = s.LastOrDefault();
				chk = Masters.GetByID(prm2);
			}
			// Most numeric cases use TryParse, and an unparsable parameter skips the check, so the
			// condition passes. FreeValG, FreeValL, CFreeValG, CFreeValL and Weekday use Parse and
			// throw instead.
			switch(action){
			case "Platform":
				if(Application.platform.ToString() != prm1){
					return false;
				}
				break;
			// This is an upper limit: the condition holds only while the gained amount is below
			// prm1. BargainNum, CharaCapMax and PartsCapMax follow the same pattern.
			case "GainedSoulstone":
				double gainedLimit;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out gainedLimit)){
					if(UserData.ThisData.Soulstone.gain >= gainedLimit){
						return false;
					}
				}
				break;
			case "SumSS":
				double soulstoneNeed;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out soulstoneNeed)){
					if(UserData.ThisData.Soulstone.Current() < soulstoneNeed){
						return false;
					}
				}
				break;
			case "SumGS":
				double goldShardNeed;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out goldShardNeed)){
					if(UserData.ThisData.GoldenShard.Current() < goldShardNeed){
						return false;
					}
				}
				break;
			case "SumFoD":
				double _fod;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out _fod)){
					if(UserData.FoD.Current() < _fod){
						return false;
					}
				}
				break;
			// Passes once ClearedFloorMax is at least prm1; for example, prm1 "10" with a stored
			// 12 passes and with 9 fails.
			case "MaxFloor":
				double _maxfl;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out _maxfl)){
					if(_maxfl > UserData.FreeVal("ClearedFloorMax")){
						return false;
					}
				}
				break;
			case "BestScore":
				double _bestsc;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out _bestsc)){
					if(_bestsc > UserData.FreeVal("BestScore")){
						return false;
					}
				}
				break;
			case "C-Dungeon":
				if(ControllerMain.CurrentChara == null){
					return false;
				}
				if(ControllerMain.CurrentChara.ThisDungeon() == null){
					return false;
				}
				if(ControllerMain.CurrentChara.ThisDungeon().ID != prm1){
					return false;
				}
				break;
			case "SE-Dungeon":
				if(ControllerMain.CurrentChara == null){
					return false;
				}
				if(ControllerMain.CurrentChara.ThisDungeon() == null){
					return false;
				}
				if(ControllerMain.CurrentChara.ThisDungeon().DungeonValue("SeasonPoint") <= 0){
					return false;
				}
				break;
			case "OpenedVersus":
				break;
			case "PossJob":
				if(!Singleton<UserData>.Instance.HasJob(prm1)){
					return false;
				}
				break;
			case "NoPossJob":
				if(Singleton<UserData>.Instance.HasJob(prm1)){
					return false;
				}
				break;
			case "PossFood":
				if(!Singleton<UserData>.Instance.HasFood(prm1)){
					return false;
				}
				break;
			case "PossAmulet":
				if(!Singleton<UserData>.Instance.HasAmulet(prm1)){
					return false;
				}
				break;
			case "PossLegendary":
				if(!Singleton<UserData>.Instance.HasLegendary(prm1)){
					return false;
				}
				break;
			case "PossSkillDict":
				if(!Singleton<UserData>.Instance.HasSkillToDict(prm1)){
					return false;
				}
				break;
			case "Killed":
				if(!Singleton<UserData>.Instance.HasEnemyToDict(prm1)){
					return false;
				}
				break;
			case "BargainNum":
				double bargainLimit;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out bargainLimit)){
					if(UserData.BargainStockNum() >= bargainLimit){
						return false;
					}
				}
				break;
			case "FreeLab":
				double freeLab;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out freeLab)){
					// A prm1 above 0 requires EnableFreeLab() to be true, and 0 or below requires
					// it to be false.
					if(UserData.EnableFreeLab() != freeLab > 0){
						return false;
					}
				}
				break;
			case "UsedJob":
				break;
			case "Mission":
				if(UserData.ThisData.Missions == null){
					return false;
				}
				if(UserData.ThisData.Missions.Finished == null){
					return false;
				}
				if(!UserData.ThisData.Missions.Finished.Contains(prm1)){
					return false;
				}
				break;
			case "ClearDungeon":
				if(!Singleton<UserData>.Instance.IsDungeonCleared(prm1)){
					return false;
				}
				break;
			case "CharaCapMax":
				double charaCapMax;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out charaCapMax)){
					if(UserData.CHARA_NUM_MAX >= charaCapMax){
						return false;
					}
				}
				break;
			case "PartsCapMax":
				double partsCapMax;
				if(double.TryParse(prm1, CultureInfo.InvariantCulture, out partsCapMax)){
					if(UserData.LAB_NUM_MAX >= partsCapMax){
						return false;
					}
				}
				break;
			case "Weekday":
				var wd = DeployManager.ThisDay.DayOfWeek;
				// prm1 is compared with .NET DayOfWeek numbering, where Sunday is 0 and Saturday
				// is 6.
				if ((int)wd != int.Parse(prm1)) {
					return false;
				}
				break;
			// FreeValG requires FreeVal(prm2) to be at least prm1, and FreeValL requires it to be
			// at most prm1. The C-prefixed cases test the same thing on the current character and
			// fail when there is none.
			case "FreeValG":
				if(UserData.FreeVal(prm2) < double.Parse(prm1, CultureInfo.InvariantCulture)){
					return false;
				}
				break;
			case "FreeValL":
				if(UserData.FreeVal(prm2) > double.Parse(prm1, CultureInfo.InvariantCulture)){
					return false;
				}
				break;
			case "StrKeyH":
				if (!UserData.HasStrKey(prm1)) {
					return false;
				}
				break;
			case "StrKeyN":
				if (UserData.HasStrKey(prm1)) {
					return false;
				}
				break;
			case "CFreeValG":
				if(ControllerMain.CurrentChara == null){
					return false;
				}
				if(ControllerMain.CurrentChara.FreeVals.Amount(prm2) < double.Parse(prm1, CultureInfo.InvariantCulture)){
					return false;
				}
				break;
			case "CFreeValL":
				if(ControllerMain.CurrentChara == null){
					return false;
				}
				if(ControllerMain.CurrentChara.FreeVals.Amount(prm2) > double.Parse(prm1, CultureInfo.InvariantCulture)){
					return false;
				}
				break;
			case "CStrKeyH":
				if(ControllerMain.CurrentChara == null){
					return false;
				}
				if (!ControllerMain.CurrentChara.FreeKeys.Contains(prm1)) {
					return false;
				}
				break;
			case "CStrKeyN":
				if(ControllerMain.CurrentChara == null){
					return false;
				}
				if (ControllerMain.CurrentChara.FreeKeys.Contains(prm1)) {
					return false;
				}
				break;
			// OpenedVersus, UsedJob and any unrecognised action place no restriction.
			default:
				// An action longer than seven characters that starts with "FreeFlg" passes only
				// when GetFreeValue for the last ':'-separated piece of action is above prm1.
				if(action.Length > 7 && action.Substring(0,7) == "FreeFlg"){
					var ss = action.Split(':');
					var sk = ss.LastOrDefault();
					var threshold = 0d;
					if(double.TryParse(prm1, CultureInfo.InvariantCulture, out threshold)){
						if(UserData.GetFreeValue(sk) <= threshold){
							return false;
						}
					}
				}
				break;
			}
		}
		return true;
	}
	/// <summary>
	/// RewardType selects the text format. Amounts use "N0", which rounds to a whole number with
	/// current-culture group separators. An unknown type gives string.Empty.
	/// </summary>
	public string NewRewardBody(){
		ExMasterData thism = null;
		switch(RewardType){
		case "Soulstone":
			return L.S("WORD_NUMED_SOULSTONES", new string[]{RewardAmount.ToString("N0")});
		case "GoldShard":
			return RewardAmount.ToString("N0") + " " + L.S("WORD_GOLD_SHARD");
		case "FoD":
			return RewardAmount.ToString("N0") + " " + L.S("WORD_FOD");
		case "DriedLeaf":
			return RewardAmount.ToString("N0") + " " + L.S("WORD_DRIEDLEAF");
		// Builds a temporary StoredStateData from RewardMasterID, taken as an effect ParamKey, and
		// RewardAmount, so the text uses that state's display name.
		case "NextBonus":
			thism = GetParamByKey(RewardMasterID);
			var stored = new StoredStateData(){
				EffectID = thism.ID,
				ParamKey = RewardMasterID,
				value = RewardAmount
			};
			return L.S("WORD_NEXT_BONUS", new string[]{stored.VisualStateName()});
		case "SeasonPoint":
			return RewardAmount.ToString("N0") + " " + L.S("WORD_EVENTPOINT");
		case "CharaCap":
			return L.S("WORD_CHARA_CAP") + " +" + RewardAmount.ToString("N0");
		case "PartsCap":
			return L.S("WORD_PARTS_CAP") + " +" + RewardAmount.ToString("N0");
		case "Amulet":
			thism = Masters.GetByID(RewardMasterID);
			return L.S("WORD_AMULET") + " " + thism.DispName;
		case "Job":
			thism = Masters.GetByID(RewardMasterID);
			return L.S("WORD_JOB") + " " + thism.DispName;
		case "Food":
			thism = Masters.GetByID(RewardMasterID);
			return L.S("WORD_CONTRACT") + " " + thism.DispName;
		case "LabParts":
			thism = Masters.GetByID(RewardMasterID);
			return L.S("WORD_LAB_PARTS") + " " + thism.StateFromThis().VisualStateName();
		case "FreeCost":
			return L.S("WORD_FREE_COST");
		case "FreeChestPoss":
			return RewardAmount.ToString("N0") + " " + L.S("WORD_CONSUMABLE_FREE_CHEST");
		case "FreeCostPoss":
			return RewardAmount.ToString("N0") + " " + L.S("WORD_CONSUMABLE_FREE_COST");
		case "RebirthPoss":
			return RewardAmount.ToString("N0") + " " + L.S("WORD_CONSUMABLE_REBIRTH");
		case "FreeLab":
			return L.S("WORD_FREE_LAB");
		case "BargainNum":
			// The shown count is three times RewardAmount; for example, an amount of 2 shows "+6".
			return L.S("WORD_BARGAIN_NUM") + " +" + (RewardAmount * 3);
		}
		return string.Empty;
	}
	public string NewRewardIconImage(){
		return GetRewardIconImage(RewardType,RewardMasterID);
	}
	public string NewPriceIconImage(){
		return GetRewardIconImage(PriceType,string.Empty);
	}
	/// <summary>
	/// LabParts shares the PartsCap image. Amulet and Food use the referenced record's DispImage,
	/// and Job uses its WeaponIcon. Other types give string.Empty.
	/// </summary>
	public static string GetRewardIconImage(string type,string mid){
		ExMasterData thism = null;
		switch(type){
		case "Soulstone":
			return L.S("WORD_IMAGE_SOULSTONES");
		case "GoldShard":
			return L.S("WORD_IMAGE_GOLD_SHARD");
		case "FoD":
			return L.S("WORD_IMAGE_FOD");
		case "DriedLeaf":
			return L.S("WORD_IMAGE_DRIEDLEAF");
		case "NextBonus":
			return L.S("WORD_IMAGE_NEXT_BONUS");
		case "SeasonPoint":
			return L.S("WORD_IMAGE_MISSION_TYPE_SEASON");
		case "CharaCap":
			return L.S("WORD_IMAGE_CHARA_CAP");
		case "LabParts":
		case "PartsCap":
			return L.S("WORD_IMAGE_PARTS_CAP");
		case "Amulet":
		case "Food":
			thism = Masters.GetByID(mid);
			return thism.DispImage;
		case "Job":
			thism = Masters.GetByID(mid);
			return thism.WeaponIcon;
		case "FreeCost":
			return L.S("WORD_IMAGE_FREE_COST");
		case "FreeChestPoss":
			return L.S("WORD_IMAGE_CONSUMABLE_FREE_CHEST");
		case "FreeCostPoss":
			return L.S("WORD_IMAGE_CONSUMABLE_FREE_COST");
		case "RebirthPoss":
			return L.S("WORD_IMAGE_CONSUMABLE_REBIRTH");
		case "FreeLab":
			return L.S("WORD_IMAGE_FREE_LAB");
		case "BargainNum":
			return L.S("WORD_IMAGE_BARGAIN_NUM");
		}
		return string.Empty;
	}
	/// <summary>
	/// Amounts come from CurrentPrice, so an active discount's price is shown. Amulet, Job and Food
	/// name the RewardMasterID record rather than an amount.
	/// </summary>
	public string NewPriceBody(){
		ExMasterData thism = null;
		var text = string.Empty;
		switch(PriceType){
		case "Soulstone":
			text = L.S("WORD_NUMED_SOULSTONES", new string[]{CurrentPrice().ToString("N0")});
			break;
		case "FoD":
			text = CurrentPrice().ToString("N0") + " " + L.S("WORD_FOD");
			break;
		case "DriedLeaf":
			text = CurrentPrice().ToString("N0") + " " + L.S("WORD_DRIEDLEAF");
			break;
		case "GoldShard":
			text = CurrentPrice().ToString("N0") + " " + L.S("WORD_GOLD_SHARD");
			break;
		case "CharaCap":
			text = L.S("WORD_CHARA_CAP") + " +" + CurrentPrice().ToString("N0");
			break;
		case "PartsCap":
			text = L.S("WORD_PARTS_CAP") + " +" + CurrentPrice().ToString("N0");
			break;
		case "SeasonPoint":
			text = CurrentPrice().ToString("N0") + " " + L.S("WORD_EVENTPOINT");
			break;
		case "Amulet":
			thism = Masters.GetByID(RewardMasterID);
			text = L.S("WORD_AMULET") + " " + thism.DispName;
			break;
		case "Job":
			thism = Masters.GetByID(RewardMasterID);
			text = L.S("WORD_JOB") + " " + thism.DispName;
			break;
		case "Food":
			thism = Masters.GetByID(RewardMasterID);
			text = L.S("WORD_CONTRACT") + " " + thism.DispName;
			break;
		case "LabParts":
			thism = Masters.GetByID(RewardMasterID);
			// This returns early, so a LabParts price never gets the sale wrapper.
			return L.S("WORD_LAB_PARTS") + " " + thism.StateFromThis().VisualStateName();
		default:
			text = string.Empty;
			break;
		}
		// The sale wrapper is applied whenever UnderPriceSale is true, even when text is empty
		// because of the default case.
		if(UnderPriceSale()){
			text = L.S("WORD_SALE_PRICE", new string[]{text});
		}
		return text;
	}
	public ExMasterData CaptureLegendArmItem(){
		if(string.IsNullOrEmpty(this.CaptureLegendArm)){
			return null;
		}
		return Masters.GetByID(this.CaptureLegendArm);
	}
	/// <summary>
	/// Price is used when it is non-zero, otherwise PriceAmount. A matching discount overrides
	/// both; for example, Price 0, PriceAmount 500 and a discount whose RewardMasterID is "300"
	/// give 300.
	/// </summary>
	public double CurrentPrice(){
		var price = Price != 0?Price:PriceAmount;
		// A discount matches when its RewardType equals this record's ID and it passes IsInCond
		// and IsActiveNow. UnderPriceSale uses the same test, so the two methods agree.
		ExMasterData d = Discounts.Where(m => m.RewardType == this.ID && m.IsInCond() && m.IsActiveNow()).FirstOrDefault();
		if(d == null){
			return price; 
		}else{
			// The discounted price is stored as text in RewardMasterID and parsed with
			// InvariantCulture.
			return double.Parse(d.RewardMasterID, CultureInfo.InvariantCulture);
		}
	}
	public bool UnderPriceSale(){
		return Discounts.Where(m => m.RewardType == this.ID && m.IsInCond() && m.IsActiveNow()).Count() > 0;
	}
	/// <summary>
	/// DataJson is read as an array of "key,number" strings. Entries without exactly two parts are
	/// ignored and the first match wins; for example, ["SeasonPoint,5"] gives 5 for "SeasonPoint".
	/// A missing key gives 0.
	/// </summary>
	public double DungeonValue(string key){
		var ss = JsonMapper.ToObject<string[]>(DataJson);
		foreach (var s in ss){
			var spl = s.Split(',');
			if (spl.Length == 2) {
				if (spl.FirstOrDefault () == key) {
					return double.Parse(spl.LastOrDefault(), CultureInfo.InvariantCulture);
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// Keeps room states whose Rank is at most rank and which are enabled, active and in condition.
	/// With the default rank of 0, only states of Rank 0 or lower pass.
	/// </summary>
	public List<ExMasterData> RandomRoomState(int rank = 0){
		var result = new List<ExMasterData>();
		RoomStates.Split(',').ToList().ForEach(r => {
			var state = Masters.GetByID(r);
			if(rank >= state.Rank && state.Enable && state.IsActiveNow() && state.IsInCond()){
				result.Add(state);
			}
		});
		return result;
	}
	/// <summary>
	/// Uses rank 0 and keeps only the states flagged FillLater.
	/// </summary>
	public List<ExMasterData> RandomFillRoomState(){
		return RandomRoomState().Where(r => r.FillLater).ToList();
	}
	public static ExMasterData GetNewRandomLabByRank (int rank) {
		return Masters.GetOneByCond("lab",l => {
			return (l.AllowPop && l.Rarity == rank);
		});
	}
	/// <summary>
	/// The seed string joins the current system day with seed × 333, so the same seed on the same
	/// day always picks the same lab. The candidate list must not be empty for the index to be
	/// valid.
	/// </summary>
	public static ExMasterData GetNewRandomLabByRank (int rank,int seed) {
		var list = Masters.GetByCond("lab",l => {
			return (l.AllowPop && l.Rarity == rank);
		});
		var rnd = new System.Random(NumberHelper.SeedByString(ServerTimeManager.CurrentSystemDay().ToString() + "-" + (seed * 333)));
		return list[rnd.Next(0,list.Count)];
	}
	/// <summary>
	/// The rarity comes from LuckedRangingValue with bounds 1 and 4 and a third argument of 15 +
	/// diff × 5, for example 25 when diff is 2. The rare variant uses bounds 2 and 5.
	/// </summary>
	public static ExMasterData GetNewRandomLabByPick (int diff) {
		var thislv = ControllerMain.CurrentChara.LuckedRangingValue(1,4,15 + diff * 5);
		return Masters.GetOneByCond("lab",l => {
			return (l.AllowPop && l.Rarity == thislv);
		});
	}
	public static ExMasterData GetNewRandomLabByPickRare (int diff) {
		var thislv = ControllerMain.CurrentChara.LuckedRangingValue(2,5,15 + diff * 5);
		return Masters.GetOneByCond("lab",l => {
			return (l.AllowPop && l.Rarity == thislv);
		});
	}
	/// <summary>
	/// Builds a state from this record's ParamKey and DefaultValue, with EffectID taken from the
	/// "effect" record that has the same ParamKey.
	/// </summary>
	public StoredStateData StateFromThis(){
		return new StoredStateData(){
			ParamKey = ParamKey,
			EffectID = GetParamByKey(ParamKey).ID,
			value = DefaultValue
		};
	}
	/// <summary>
	/// BossID is a comma-separated list read by position: index 0 for floor 9, 1 for floor 10, 2
	/// for floor 25 and 3 for floor 100. For example, "a,b" gives a for floor 9 and b for floors
	/// 10, 25 and 100.
	/// </summary>
	public ExMasterData Boss9F() {
		var ids = this.BossID.Split(',').ToList();
		return Masters.GetByID(ids.FirstOrDefault());
	}
	/// <summary>
	/// With a single ID, the first one is used.
	/// </summary>
	public ExMasterData Boss10F() {
		var ids = this.BossID.Split(',').ToList();
		if(ids.Count > 1){
			return Masters.GetByID(ids.Skip(1).FirstOrDefault());
		}else{
			return Masters.GetByID(ids.FirstOrDefault());
		}
	}
	/// <summary>
	/// With fewer than three IDs, the last one is used; Boss100F does the same when there are fewer
	/// than four.
	/// </summary>
	public ExMasterData Boss25F() {
		var ids = this.BossID.Split(',').ToList();
		if(ids.Count > 2){
			return Masters.GetByID(ids.Skip(2).FirstOrDefault());
		}else{
			return Masters.GetByID(ids.LastOrDefault());
		}
	}
	public ExMasterData Boss100F() {
		var ids = this.BossID.Split(',').ToList();
		if(ids.Count > 3){
			return Masters.GetByID(ids.Skip(3).FirstOrDefault());
		}else{
			return Masters.GetByID(ids.LastOrDefault());
		}
	}
	/// <summary>
	/// Keeps four queues under the keys "1" to "4". Each call first tops every queue up to 10
	/// entries and then hands out the oldest entry of the queue for level.
	/// </summary>
	public static StoredStateData GetNewRandomLabByDev(int level){
		for(var k=0;k<4;k++){
			var key = (k + 1).ToString();
			if(!UserData.ThisData.DevLabPartsStock.ContainsKey(key)){
				UserData.ThisData.DevLabPartsStock[key] = new List<StoredStateData>();
			}
			// A queue at level k+1 gets labs whose rarity starts at k+1, rises while Dice(0,100)
			// returns below 10 and then falls the same way, before being clamped.
			while(UserData.ThisData.DevLabPartsStock[key].Count < 10){
				var thislv = k+1;
				while(NumberHelper.Dice(0,100) < 10){
					thislv++;
				}
				while(NumberHelper.Dice(0,100) < 10){
					thislv--;
				}
				//1から4
				thislv = NumberHelper.Range(1,thislv,4);
				var selected = Masters.GetOneByCond("lab",l => {
					return (l.AllowPop && l.Rarity == thislv);
				});
				UserData.ThisData.DevLabPartsStock[key].Add(new StoredStateData(){
					ParamKey = selected.ParamKey,
					EffectID = GetParamByKey(selected.ParamKey).ID,
					value = selected.DefaultValue
				});
			}
		}
		// Only keys "1" to "4" are filled above, so level must be between 1 and 4. Removing index
		// 0 makes the queue first-in, first-out.
		var cur = UserData.ThisData.DevLabPartsStock[level.ToString()].FirstOrDefault();
		UserData.ThisData.DevLabPartsStock[level.ToString()].RemoveAt(0);
		return cur;
	}
	/// <summary>
	/// roll is an integer in 0..99999. A gift is eligible only when its Rank is above roll, so a
	/// Rank of 30000 qualifies on 30% of calls.
	/// </summary>
	public static ExMasterData GetRandomAdsGift(){
		var roll = UnityEngine.Random.Range(0,100000);
		return Masters.GetOneByCond("adsgift",g => {
			return g.IsInCond() && g.IsActiveNow() && g.Rank > roll;
		});
	}
	/// <summary>
	/// With two or more food states, lists each effect's name with a "+" in front, joined by ", ".
	/// Otherwise it returns the single effect's description.
	/// </summary>
	public string GetFoodDesc(){
		if(FoodStateIn().Count > 1){
			StringSet states = new StringSet();
			FoodStateIn().ForEach(f => {
				states.Add("+" + f.ThisEffect().DispName);
			});
			return string.Join(", ",states.ToArray());
		}
		// An empty FoodState list makes First() throw here.
		return FoodStateIn().First().ThisEffect().DispDesc;
	}
	/// <summary>
	/// Returns a "job" record that has UseOther set.
	/// </summary>
	public static ExMasterData GetRandomJob(){
		return Masters.GetOneByCond("job",t => {
			return t.UseOther;
		});
	}
}
