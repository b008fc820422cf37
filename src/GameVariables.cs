/*
 * Holds the game's tuning values as public fields of a Unity ScriptableObject and has no methods,
 * so callers read the fields directly. The values an instance carries come from its serialized
 * asset; the initializers here seed newly created instances, and a field added later keeps its
 * initializer value in assets saved before it existed. Header and Tooltip attributes only group
 * and label fields in the Inspector. Rate fields do not share one scale: some comments describe 1
 * to 100, while values such as 2500 or 7500 exceed 100, so check how a value is read before tuning
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Being a ScriptableObject, instances come from an asset or ScriptableObject.CreateInstance rather
/// than from new.
/// </summary>
public class GameVariables : ScriptableObject
{
	/// <summary>
	/// Declared above the first Header, so the Inspector shows it outside any group; with no
	/// initializer it reads 0 until the asset sets a value.
	/// </summary>
	public int DungeonEventAppearRate_LabPartsRare;

	/// <summary>
	/// A Header draws a label above the next field only; every field after it shows under that
	/// label until the next Header.
	/// </summary>
	[Header("タウン しのかけら関連")]
	// 建築コスト
	public int[] RemodelCostForNum;
	public int[] LabPartsDevelopCostForNum;


	[Header("対象マスタ抽出")]
	public string BuyableConsumableMasterIDs = string.Empty;       // 課金で売るアイテム


	[Header("セーブ関連")]
	public int SaveSpanForWeb = 15;                              // WEBプレイの場合のセーブ間隔(秒)
	public int SaveSpanForMobile = 1;                         // mobileの場合のセーブ間隔(秒)
	/// <summary>
	/// The fallback waits are far longer than the regular web span of 15: 300 seconds is five
	/// minutes, and the Wifi variant's 60 is one minute.
	/// </summary>
	public int SaveSpanForWebStock = 300;                     // WEBプレイの場合にセーブできなかったとき(秒)
	public int SaveSpanForWebStockWifi = 60;                     // WEBプレイの場合にセーブできなかったとき(秒)

	/// <summary>
	/// The notification delays are products of 3600 that the compiler folds to constants, for
	/// example 3600 * 16 = 57600 and 3600 * 24 * 28 = 2419200; the Town steps strictly increase
	/// from Step1 to Step5.
	/// </summary>
	[Header("通知関連")]
	public int NotifyForTownStep1 = 3600 * 16;                    // やることがないから外にいこうよー
	public int NotifyForTownStep2 = 3600 * 72;                    // 街の外の驚異を放置しちゃうと
	public int NotifyForTownStep3 = 3600 * 24 * 7;                    // 何よりずっと君を待ってるよ
	public int NotifyForTownStep4 = 3600 * 24 * 14;                    // 街のみんなはまだ君と
	public int NotifyForTownStep5 = 3600 * 24 * 28;                    // しのび寄る恐怖殺しに

	/// <summary>
	/// Battle steps also increase, starting at 3600 for Step1; Step2 and Step3 hold the same values
	/// as Town Step1 and Step2, and Step4 to Step6 match Town Step3 to Step5.
	/// </summary>
	public int NotifyForBattleStep1 = 3600 * 1;                       // 体力全快したし行こうぜ
	public int NotifyForBattleStep2 = 3600 * 16;                    // 出番ないの不甲斐ないなー
	public int NotifyForBattleStep3 = 3600 * 72;                    // 出番ないの寂しいなー
	public int NotifyForBattleStep4 = 3600 * 24 * 7;                    // ダンジョンのなかには少年だけが
	public int NotifyForBattleStep5 = 3600 * 24 * 14;                    // あぁ！優しくて愛らしい顔が見たい！
	public int NotifyForBattleStep6 = 3600 * 24 * 28;                   // 実はずっと呪いの部屋に隠れてた


	[Header("運")]
	public int DefaultLuck = 30;          // デフォルトの運
	/// <summary>
	/// Default luck drops with difficulty: 30 for normal, 25 for Hard and 20 for Hell.
	/// </summary>
	public int HardDefaultLuck = 25;
	public int HellDefaultLuck = 20;
	public int LooterParamNumMinLimit = 4;

	/// <summary>
	/// The four base corpse shares, 50 for items, 30 for skills, 15 for other jobs and 5 for camp
	/// items, sum to 100; the WithFewSkill and WithNoCampItem fields are separate values outside
	/// that sum.
	/// </summary>
	[Header("ダンジョンなきがら内訳比率")]
	public int DungeonDropItemFromCorpse = 50;            // なきがらから発生する内容比率 : 道具箱にアイテム
	public int DungeonDropSkillFromCorpse = 30;            // なきがらから発生する内容比率 : 戦技
	public int DungeonDropSkillFromCorpseWithFewSkill = 60; // なきがらから発生する内容比率 : 戦技 ver所持戦技少なめ
	public int DungeonDropOtherJobFromCorpse = 15;        // なきがらから発生する内容比率 : 他職業をロック
	public int DungeonDropCampItemFromCorpse = 5;         // なきがらから発生する内容比率 : Cランクキャラ

	public int DungeonDropCampItemFromCorpseWithNoCampItem = 15;         // なきがらから発生する内容比率 : Cランクキャラ

	public int DungeonRoamerRate = 5;                   // Roamerとして発生する通常確率
	public int DungeonRoamerIncreasedRate = 15;                  // Roamerとして発生する確率(戦闘不能多め)

	[Header("ダンジョン ルームステイト関連")]
	public int RoomStateConstAppearRate = 75;    // ルームステイトが発生する確率
	public int RoomStateRandomAppearRate = 10;    // ランダムなルームステイトが発生する確率
	public int RoomStateHardRandomAppearRate = 75;    // 「過酷なルームステイト」が発生する確率
	/// <summary>
	/// Unlike its neighbours this holds a floor number, 11, rather than a chance.
	/// </summary>
	public int RoomStateInDeepFloorFrom = 11;    // 「奥深くのルール」に適用となるフロア数
	public int RoomStateRandomAppearRateInDeep = 25;    // 「奥深くのルール」発生する確率
	public int RoomStateDoorAppearRate = 10;    // 「扉の仕組みルール」が発生する確率
	public int RoomStateTorchAppearRate = 10;    // 「灯り取りの仕組み」が発生する確率
	public int RoomStateStoneEffectValue = 5;     // 「戦利ボーナス」効果が発生する倍率
	public int RoomStateMultipleRate = 15;    // ルームステイトが複数個発生する可能性

	public int SpecificFloorAppearSpreadCurse = 15;    // マスルールが特殊な呪いを発生させる確率(1 ~ 100)

	[Header("ダンジョン ルール関連")]
	public int ScoreMaxForNormal = 9999999;
	public int ScoreMaxForHard = 999999999;
	/// <summary>
	/// Score caps grow with difficulty, 9999999 then 999999999, and the Hell cap is a double
	/// because 9999999999 exceeds int.MaxValue, 2147483647, so it cannot be stored in an int.
	/// </summary>
	public double ScoreMaxForHell = 9999999999;
	public int DefaultEnemyAppearRate = 7500;    // [y]聞き耳・においを持っていない場合に敵に遭遇する確率を x % /(下げる と書かれているようだ)
	public int ForceToBossRoomNum = 50;      // 50部屋回ったあとにボス部屋が確定で発生するように
	public int ForceToBossRoomFillBossRate = 75;     // そのとき、ボス部屋を埋める確率
	public int ForceToBossRoomFillDoorRate = 75;       // ボス部屋が埋まらないとして、次の扉がボスだった場合に、その扉を閉じる確率

	public int DungeonChestboxTreasureRate = 80;       // Chestboxから宝箱が出る可能性

	public int NeedRunAwayCountSum = 15;            // にげあしとはやあしを組み合わせて必要になる数(歩数)
	/// <summary>
	/// The battle escape need, 3, is a fifth of the combined total of 15.
	/// </summary>
	public int NeedRunAwayCountSumEscFoot = 3;            // せんとうにげあし

	public int ClosedRoomAppearRate = 15;       // とじた部屋が発生する確率
	public int DungeonEnemySpecialRate = 1;     // ダンジョン中に遭遇するエネミーが異常種として発生する通常の確率
	public int DungeonEnemySpecialRateWithFragrance = 3;     // ダンジョン中に遭遇するエネミーが異常種として発生する通常の確率「いいかおり」ver

	public int RiskyEnemyAppearRate = 5;        // きけんなてきが発生する通常確率
	public int RiskyEnemyAppearRateDif2 = 10;       // きけんなてきが発生する通常確率 難+
	public int RiskyEnemyAppearRateDif3 = 15;       // きけんなてきが発生する通常確率 ナイトメア+
	public int RiskyEnemyAppearRateDeep = 8; // きけんなてきが発生する通常確率 深度5きざみで加算

	public int AllRoomSameStateRate = 2;          // すべて同じ部屋にいくが発生する確率 ~10

	public int SkillModRandomPopRate = 8;  // 法則 ランダム魔法が発生する確率

	public int NaturalCorpseFloorNum = 8;           // 亡骸が自然発生するまでのフロア数
	/// <summary>
	/// The smell variant moves natural corpses out to floor 12 instead of 8, and the listener
	/// variant below moves natural events to 35 instead of 25.
	/// </summary>
	public int NaturalCorpseFloorNumSmell = 12;           // 亡骸が自然発生するまでのフロア数 においver

	public int NaturalEventFloorNum = 25;           // 劣性探知が自然発生するまでのフロア数
	public int NaturalEventFloorNumListener = 35;           // 劣性探知が自然発生するまでのフロア数 耳の良さver

	public int RestRoomRateAddByCamp = 4;       // キャンプ施設が、キャンプとして発生する可能性
	/// <summary>
	/// Nightmare and Hell add the same 15 floors to the cooldown but allow different rest counts, 1
	/// for Nightmare and 3 for Hell.
	/// </summary>
	public int CooldownAddOnNightmare = 15;        // ナイトメアの時、休息から解放されるフロアが増える量
	public int CooldownAddOnNightmareNum = 1;        // ナイトメアの時、休息から解放されたフロアで休憩できる数
	public int CooldownAddOnHell = 15;        // 地獄の時、休息から解放されるフロアが増える量
	public int CooldownAddOnHellNum = 3;        // 地獄の時、休息から解放されたフロアで休憩できる数
	public int DropFoodRate = 250;          // エネミーリス:食材調達時の、食材ドロップ確率
	public int DropAmuletRate = 250;        // エネミーリス:食材調達時の、のろいのおふだドロップ確率
	public int DropStone10Rate = 2000;       // エネミーリス:食材調達時の、¥20ドロップ確率
	public int DropStone1000MultipleRate = 125;        // エネミーリス:食材調達時の、¥500x2ドロップ確率
	public int CharaAdventureLogNumMax = 20;       // キャラクターの冒険ログの件数
	public int ReviveGSCost = 100;                          // 再生 課金コスト
	public int AbsolutepowerEnableRate = 15;        // 絶対権力が発生する基本確率
	public int OriginalCaptureRate = 1;        // とりこ状態のヒロインが発生する確率
	public int GrowthEnableRate = 20;        // ぐんぐん成長バフが付く基本確率
	public int ItletsyouflyGainRate = 75;        // 敵がうばって…が発生する基本確率

	[Header("ダンジョン中 ませき関連")]
	public int DropSoulstonesMin = 1;               // ませき獲得量範囲
	public int DropSoulstonesMax = 25;              // ませき獲得量範囲 - 最大値
	/// <summary>
	/// The roamer soul stone range, 10 to 50, sits above the regular 1 to 25, and each range is
	/// stored as a separate Min and Max field.
	/// </summary>
	public int RoamerDropSoulstonesMin = 10;              // ローマーが持つませき獲得量範囲
	public int RoamerDropSoulstonesMax = 50;              // ローマーが持つませき獲得量範囲 - 最大値

	/// <summary>
	/// Every Discount value undercuts its base: purchase 25 down to 15, forge 5 down to 3 and
	/// reroll 5 down to 3; RerollCostEnpowered, 100, is a separate figure, not a discount.
	/// </summary>
	[Header("ダンジョン中 ませきコスト関連")]
	public int PurchaseCostInDungeon = 25;      // ダンジョン内購入セール
	public int PurchaseCostInDungeonDiscount = 15;      // ダンジョン内購入 → ラスカル上司アビリティ
	public int ForgeCost = 5;           // 強化コスト
	public int ForgeCostDiscount = 3;       // 強化コスト - ラスカル上司アビリティ
	public int RerollCost = 5;           // リロールコスト
	public int RerollCostEnpowered = 100;           // リロールコスト - パワーアップしたとき
	public int RerollCostDiscount = 3;       // リロールコスト - ラスカル上司アビリティ

	/// <summary>
	/// Each event field below is independent, ranging from 100 for LabParts to 2500 for the _Re
	/// fields, and DungeonEventAppearRate_LabPartsRare is declared apart at the top of the class.
	/// </summary>
	[Header("ダンジョン中 各イベント出現率")]
	public int DungeonEventAppearRate_Heal = 1100;          // かいふくのうたごえが発生する確率
	public int DungeonEventAppearRate_Light = 1100;          // 灯りを点してもいい?が発生する確率
	public int DungeonEventAppearRate_Shortcut = 1100;          // そっちはダメだが発生する確率
	public int DungeonEventAppearRate_Vit = 1200;          // 体が軽い!が発生する確率
	public int DungeonEventAppearRate_Hide = 600;          // 誰かが手招きしてるが発生する確率
	public int DungeonEventAppearRate_Glyph = 600;          // 読めない文字が発生する確率
	public int DungeonEventAppearRate_Map = 1200;          // 知り合いから手紙が発生する確率
	public int DungeonEventAppearRate_Voice = 1200;          // 小さな声が発生する確率
	public int DungeonEventAppearRate_Luck = 1200;          // 安らぎを感じる場所が発生する確率
	public int DungeonEventAppearRate_Forge = 1100;          // いい武器さえあればが発生する確率
	public int DungeonEventAppearRate_Shield = 1100;          // 盾を持るパラが発生する確率
	public int DungeonEventAppearRate_Armor = 1100;          // 用心棒のパラが発生する確率
	public int DungeonEventAppearRate_Powerup = 1100;          // 落ちてるパラが発生する確率
	public int DungeonEventAppearRate_LearnSkill = 800;          // 書き換えられた法則が発生する確率
	public int DungeonEventAppearRate_JobSaint = 400;          // 光のお告げが発生する確率
	/// <summary>
	/// Each job event pairs a base of 400 with a _Re value of 2500, the same for Saint, Dragoon and
	/// Darkelf.
	/// </summary>
	public int DungeonEventAppearRate_JobSaint_Re = 2500;          // 光のお告げが再出現する確率
	public int DungeonEventAppearRate_JobDragoon = 400;          // 竜のお告げが発生する確率
	public int DungeonEventAppearRate_JobDragoon_Re = 2500;          // 竜のお告げが再出現する確率
	public int DungeonEventAppearRate_Speedup = 800;          // いま行くよが発生する確率
	public int DungeonEventAppearRate_Teleport = 600;          // ちょっと散歩がが発生する確率
	public int DungeonEventAppearRate_Glint = 800;          // 効果範囲がが発生する確率
	public int DungeonEventAppearRate_Rumamge = 800;          // 縮地の心得がが発生する確率
	public int DungeonEventAppearRate_Coffin = 400;          // 王様の棺桶が発生する確率
	public int DungeonEventAppearRate_Lithograph = 1600;          // バトル考察が発生する確率
	public int DungeonEventAppearRate_Rest = 1100;          // 光の祈りが発生する確率
	public int DungeonEventAppearRate_Explode = 900;          // しのかけらの予感が発生する確率
	public int DungeonEventAppearRate_Trap = 900;          // わるそうな闇が発生する確率
	public int DungeonEventAppearRate_Acid = 900;          // 毒霧が発生する確率
	public int DungeonEventAppearRate_Paralyze = 900;          // 指先から侵食が発生する確率
	public int DungeonEventAppearRate_Maze = 900;          // そっちはダメが発生する確率
	public int DungeonEventAppearRate_Grate = 900;          // 呪いのウワサが発生する確率
	public int DungeonEventAppearRate_Alarm = 900;          // 龍の気配が発生する確率
	public int DungeonEventAppearRate_Seal = 900;          // 封印が発生する確率
	public int DungeonEventAppearRate_NoArmor = 900;          // すりへった鎧が発生する確率
	public int DungeonEventAppearRate_Slow = 900;          // 不愉快な音が発生する確率
	public int DungeonEventAppearRate_Bleed = 900;          // 死神の足音が発生する確率
	public int DungeonEventAppearRate_Refine = 1100;          // 修理の足音が発生する確率
	public int DungeonEventAppearRate_SkillMod = 1100;          // 法則再構成の風が発生する確率
	public int DungeonEventAppearRate_LabParts = 100;       // しのかけらが発生する確率
	public int DungeonEventAppearRate_JobDarkelf = 400;          // 闇の囁きが発生する確率
	public int DungeonEventAppearRate_JobDarkelf_Re = 2500;          // 闇の囁きが再出現する確率
	public int DungeonEventAppearRate_Chest = 2000;          // しのかけら取りを発見が発生する確率


	[Header("戦闘系 各種性能固定値系")]
	public int GreedCanWorkRate = 2500;           // けちんぼが発動する確率 攻撃で、トドメを刺せるときに動く
	public int SmellWorkValue = 1500;           // においによるデバフ率
	/// <summary>
	/// Smell and stealth use the same magnitude, 1500, with opposite signs.
	/// </summary>
	public int StealthWorkValue = -1500;           // かくれみおによるバフ率
	public int SpreadCurseSuddenDeathRate = 5;         // 呪い「気絶」が状態異常を付与する確率
	public int SpreadCurseOppoAutoHealRate = 5;         // 呪い「オートリジェネ」が回復効果を得る確率 自分
	public int SpreadCurseDeathSlowRate = 5;         // 呪い「デスストーカー」が１ターン余分に行動する確率
	public int SpreadCurseKillMeltRate = 8;         // 呪い「ゼロフォグ」が召喚スキルの効果を無効にする確率
	public int SpreadCurseOnFloorSlowRate = 25;        // 呪い「ちょっと愉快」が発動する確率
	public int SpreadAddNormalBattleWorkValue = 2500;        // いいかおりによるバフ率


	[Header("よげんしゃ関連")]
	public int ProphetBossAppearFloorStartMin = 25;       // よげんしゃが出現する初期フロア範囲
	/// <summary>
	/// Min and Max are both 25, and the room range below is 1 to 1, so as shipped each of these
	/// ranges allows only one value.
	/// </summary>
	public int ProphetBossAppearFloorStartMax = 25;
	public int ProphetBossAppearRoomMin = 1;       // よげんしゃが出現する部屋数範囲
	public int ProphetBossAppearRoomMax = 1;       // よげんしゃが出現する部屋数範囲

	[Header("ダンジョン でんせつのぶぐ保証関連")]
	public int LegendaryProofFloorMin = 1;       // でんせつのぶぐ保証が出現する初期フロア範囲
	public int LegendaryProofFloorMax = 5;
	public int LegendaryProofRoomMin = 1;       // でんせつのぶぐ保証が出現する部屋数範囲
	public int LegendaryProofRoomMax = 5;       // でんせつのぶぐ保証が出現する部屋数範囲

	/// <summary>
	/// Each Tooltip attribute below attaches only to the field declared right after it, so the Min
	/// fields carry Inspector tooltips and the paired Max fields do not.
	/// </summary>
	[Header("シーズンボス関連")]
	[Tooltip("シーズンボスが出現する初期フロア範囲")]
	public int SeasonBossAppearFloorStartMin = 6;
	public int SeasonBossAppearFloorStartMax = 10;
	[Tooltip("シーズンボスが再出現するフロアの加算値")]
	public int SeasonBossAppearFloorAddMin = 4;
	/// <summary>
	/// With fragrance the re-appearance step shrinks from 4–6 to 1–3 and the room range from 5–15
	/// to 5–10.
	/// </summary>
	public int SeasonBossAppearFloorAddMax = 6;
	[Tooltip("シーズンボスが再出現するフロアの加算値 + いいかおり状態")]
	public int SeasonBossAppearFloorAddMinOnFragrance = 1;
	public int SeasonBossAppearFloorAddMaxOnFragrance = 3;
	[Tooltip("シーズンボスが出現する部屋数範囲")]
	public int SeasonBossAppearRoomMin = 5;
	public int SeasonBossAppearRoomMax = 15;
	[Tooltip("シーズンボスが出現する部屋数範囲 + いいかおり状態")]
	public int SeasonBossAppearRoomMinOnFragrance = 5;
	public int SeasonBossAppearRoomMaxOnFragrance = 10;


	/// <summary>
	/// Nightmare score ranges are exactly double the regular ones: bosses 50–75 become 100–150 and
	/// chests 5–10 become 10–20.
	/// </summary>
	public int SeasonGainScoreByBossMin = 50;       // シーズンボスを倒したときに加算するスコア  範囲値(min)
	public int SeasonGainScoreByBossMax = 75;       // シーズンボスを倒したときに加算するスコア  範囲値(max)
	public int SeasonGainScoreByNightmareBossMin = 100;      // ナイトメアシーズンボスを倒したときに加算するスコア  範囲値(min)
	public int SeasonGainScoreByNightmareBossMax = 150;      // ナイトメアシーズンボスを倒したときに加算するスコア  範囲値(max)
	public int SeasonGainScoreByChestMin = 5;       // シーズンチェストを開けたときに加算するスコア  範囲値(min)
	public int SeasonGainScoreByChestMax = 10;      // シーズンチェストを開けたときに加算するスコア  範囲値(max)
	public int SeasonGainScoreByNightmareChestMin = 10;      // ナイトメアシーズンチェストを開けたときに加算するスコア  範囲値(min)
	public int SeasonGainScoreByNightmareChestMax = 20;      // ナイトメアシーズンチェストを開けたときに加算するスコア  範囲値(max)
	public int SeasonGainScoreByBoss = 1;           // 死亡ボスを倒したときに加算するスコア
	public int SeasonGainScoreBy10FBoss = 10;       // 10Fボスを倒したときに加算するスコア
	public int SeasonGainScoreBy25FBoss = 30;       // 25Fボスを倒したときに加算するスコア

	public int RemodelResetCost = 100;       // 建築リセットのコスト

	/// <summary>
	/// UserLabPartsPossMax, 50, equals PlayerLabPartsCapDefault further down.
	/// </summary>
	public int UserLabPartsPossMax = 50;


	/// <summary>
	/// FoD gains come in four tiers by suffix: none, Nightmare, Hell and Diff4. Hell and Diff4 hold
	/// identical values, 3, 10, 30, 30, 15 and 15, and Nightmare matches them except for Versus, 10
	/// instead of 15.
	/// </summary>
	[Header("ダンジョン しのかけら関連")]
	public int GainFoDByNormalBoss = 1;
	public int GainFoDByConquest = 4;
	public int GainFoDByDisaster = 10;
	public int GainFoDBySeason = 10;
	public int GainFoDByProphet = 5;             // よげんしゃ
	public int GainFoDByVersus = 5;             // vs実績
	public int GainFoDByNormalBossNightmare = 3;
	public int GainFoDByConquestNightmare = 10;
	public int GainFoDByDisasterNightmare = 30;
	public int GainFoDBySeasonNightmare = 30;
	public int GainFoDByProphetNightmare = 15;             // よげんしゃ
	public int GainFoDByVersusNightmare = 10;             // vs実績
	public int GainFoDByNormalBossHell = 3;
	public int GainFoDByConquestHell = 10;
	public int GainFoDByDisasterHell = 30;
	public int GainFoDBySeasonHell = 30;
	public int GainFoDByProphetHell = 15;             // よげんしゃ
	public int GainFoDByVersusHell = 15;             // vs実績
	public int GainFoDByNormalBossDiff4 = 3;
	public int GainFoDByConquestDiff4 = 10;
	public int GainFoDByDisasterDiff4 = 30;
	public int GainFoDBySeasonDiff4 = 30;
	public int GainFoDByProphetDiff4 = 15;             // よげんしゃ
	public int GainFoDByVersusDiff4 = 15;             // vs実績
	public int GainFoDByDropFoD = 10;   // FoDドロップ時に加算するFoD


	[Header("タウン ませきコスト関連")]
	public int PurchaseAmuletCost = 500;        // おふだ購入のための課金ませき
	public int PurchaseContractCost = 500;          // ラスカルの上司力契約のための課金ませき

	/// <summary>
	/// Each free reroll count pairs with a total on the same tier: 1 of 5 for the base, then 2 of
	/// 7, 2 of 10 and 3 of 12 for Guest1 to Guest3.
	/// </summary>
	[Header("リロール関連")]
	public int RerollFreeNum = 1;          // リロールは無料で1回制限(制約)
	public int RerollFreeNumGuest1 = 2;          // ゲスト1回目からリロールは無料で1回制限(制約)
	public int RerollFreeNumGuest2 = 2;          // ゲスト1回目からリロールは無料で1回制限(制約)
	public int RerollFreeNumGuest3 = 3;          // ゲスト1回目からリロールは無料で1回制限(制約)
	public int RerollSumNum = 5;           // 合計でリロール可能な回数
	public int RerollSumNumGuest1 = 7;          // 合計でリロール可能な回数 ゲスト1回目から
	public int RerollSumNumGuest2 = 10;          // 合計でリロール可能な回数 ゲスト1回目から
	public int RerollSumNumGuest3 = 12;          // 合計でリロール可能な回数 ゲスト1回目から


	[Header("戦闘内部情報系")]
	public int BattleLogMaxNum = 20;                  // 戦闘ログの件数
	public int ReactiveShieldOccurRate = 35;          // 魔法ブレイカーが発動する確率
	public int FirststrikeCooldDownRate = 25;         // 先に当てるバフが発動する確率
	public int EnemyFirststrikeDefaultRate = 5;       // 敵が先制攻撃を仕掛ける確率 ガード中は0
	/// <summary>
	/// A literal ID string, not a reference, so renaming this skill in master data does not update
	/// it.
	/// </summary>
	public string BlankSkillID = "SK000100";          // 何も起きない法則の戦技ID
	public int SkillModRunAwayRate = 15;              // 法則「にげ足」が戦闘から逃げられる確率
	public int IgnoreConfuseRate = 5;                 // 混乱を無効化する確率 耐性等は踏まえない → たにんのめ
	public int FairywingsLoseBarrierRate = 25;        // 法則「この羽おちないわよ?」でバリアによる無敵時間が発生する確率


	/// <summary>
	/// The three keys are plain strings, so a misspelling is not caught at compile time.
	/// </summary>
	[Header("高品質アイテム関連")]
	public string ParamKeyForHighQuality1 = "HighQuality";      // 名前を越える可能性を高める高品質パラメータのキー  1つ目
	public string ParamKeyForHighQuality2 = "Masterpiece";      // 名前を越える可能性を高める高品質パラメータのキー  2つめ
	public string ParamKeyForHighQuality3 = "DemonForged";      // 名前を越える可能性を高める高品質パラメータのキー  3つめ


	[Header("広告関連")]
	public int UnityAdsReloadSec = 900;       // 広告をリロードするまでの秒数
	public int UnityAdsRewardStones = 10;       // 広告を見たときの報酬
	/// <summary>
	/// BonusChestCost equals UnityAdsRewardStones, both 10, and the reload wait of 900 seconds is
	/// 15 minutes.
	/// </summary>
	public int BonusChestCost = 10;       // 広告を見ることで購入できるチェストのコスト


	/// <summary>
	/// Each capacity has a default and an upper limit: characters 3 to 10 and lab parts 50 to 1000.
	/// </summary>
	[Header("プレイヤー所持情報関連")]
	public int PlayerCharaCapDefault = 3;        // プレイヤー所持期限付きアイテムの初期数
	public int PlayerCharaCapMax = 10;        // プレイヤー所持期限付きアイテムの上限数
	public int PlayerLabPartsCapDefault = 50;        // プレイヤーしのかけら堆積の初期数
	public int PlayerLabPartsCapMax = 1000;        // プレイヤーしのかけら堆積の上限数

	/// <summary>
	/// From the default minimum of 10 to the cap of 40 is a gap of 30, which is ten steps of
	/// PlayerBargainCapPerPurchase, 3.
	/// </summary>
	public int PlayerBargainDefaultMin = 10;
	public int PlayerBargainCap = 40;
	public int PlayerBargainCapPerPurchase = 3;
}
