/*
 * Holds deploy-time settings as a ScriptableObject asset: content versions, feature switches,
 * stock server table names and time windows kept as date strings. Playable, InMaintenance and
 * UnderSaveWebTest parse their strings with DateTime.Parse on every call and compare them with
 * DeployManager.ServerTime. The lab price helpers look up the active discount row among
 * ExMasterData.Discounts.
 */
using UnityEngine;
using System;
using System.Linq;

public class DeployVariables : ScriptableObject {

	// -- バージョン情報
	public int MasterVersion = 1000000;
	public int LangVersion = 1000000;
	public int AudioVersion = 1000000;
	public int TextureVersion = 1000000;
	public int PrefabVersion = 1000000;
	public string[] BannedList = new string[0]; // ロールバックさせるため任意のバージョンを禁止する
	public string[] AdminList = new string[0]; // バージョンに関わらず通過を許可する
	// -- 汎用各種
	public string ScoreKey = "Score-v1.0.0";
	public string VersusScoreKey = "Score-v1.0.0-Versus";
	public bool Enable = true;
	public bool PurchaseEnable = true;
	public bool VersusEnable = true;
	public string URLVersusDisableAbout = string.Empty;
	[Header("Stock Server")]
	public string StockServerStock = "b2rpg2-stock";
	public string StockServerScore = "b2rpg2-score";
	public string StockServerCounter = "b2rpg2-counter";
	public string StockServerLog = "b2rpg2-log";
	public string ScoreTableCategoryForPayment = "payment";
	public string ScoreTableCategoryForSale = "sale";
	public int DataMoveDelaySec = 7200;

	[Header("Save web check")]
	public string SaveWebTestSpanStart = string.Empty;
	public string SaveWebTestSpanEnd = string.Empty;

	[Header("Available Times")]
	public string PlayableStart = "2000/1/1 00:00:00";
	public string PlayableEnd = "2100/1/1 00:00:00";
	public string MaintenanceStart = "2000/1/1 00:00:00";
	public string MaintenanceEnd = "2000/1/1 00:00:00";
	public string RankingStart = "2000/1/1 00:00:00";
	public string RankingEnd = "2100/1/1 00:00:00";
	public string VersusStart = "2000/1/1 00:00:00";
	public string VersusEnd = "2100/1/1 00:00:00";

	[Header("Enable Length For Pay")]
	public int EnableLengthForPayGPA = 32;
	public int EnableLengthForPayIOS = 32;
	// --
	public bool Playable(){
		DateTime start = DateTime.Parse (PlayableStart);
		DateTime end = DateTime.Parse (PlayableEnd);
		if (DeployManager.ServerTime < start) {
			return false;
		}
		if (DeployManager.ServerTime > end) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same inclusive window test as Playable; with the default values start equals end, so only
	/// that exact instant counts as maintenance.
	/// </summary>
	public bool InMaintenance(){
		DateTime start = DateTime.Parse (MaintenanceStart);
		DateTime end = DateTime.Parse (MaintenanceEnd);
		if (DeployManager.ServerTime < start) {
			return false;
		}
		if (DeployManager.ServerTime > end) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// Maps an asset group key to its version field; any other key, including one that differs only
	/// in case, yields 0.
	/// </summary>
	public int AssetVersion(string key){
		switch(key){
		case("master"):return MasterVersion;
		case("audio"):return AudioVersion;
		case("lang"):return LangVersion;
		case("texture"):return TextureVersion;
		case("prefab"):return PrefabVersion;
		default:return 0;
		}
	}
	/// <summary>
	/// First discount row whose RewardType is "Lab" and which passes both its condition and its
	/// active-time check, or null when none does.
	/// </summary>
	public ExMasterData LabDiscountRow(){
		return ExMasterData.Discounts
			.Where (m => m.RewardType == "Lab" && m.IsInCond () && m.IsActiveNow ())
			.FirstOrDefault ();
	}
	public bool UnderLabDiscount(){
		return LabDiscountRow () != null;
	}
	/// <summary>
	/// An empty start or end means there is no test span, and the method returns false before any
	/// parsing.
	/// </summary>
	public bool UnderSaveWebTest(){
		if (string.IsNullOrEmpty (SaveWebTestSpanStart) || string.IsNullOrEmpty (SaveWebTestSpanEnd)) {
			return false;
		}
		DateTime start = DateTime.Parse (SaveWebTestSpanStart);
		DateTime end = DateTime.Parse (SaveWebTestSpanEnd);
		if (DeployManager.ServerTime < start) {
			return false;
		}
		if (DeployManager.ServerTime > end) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// RewardMasterID of the discount row is read as a percent off, parsed with the invariant
	/// culture; for example, price 1000 with "20" gives 1000 * 80 / 100 = 800, rounded to the
	/// nearest int. Without an active row the price comes back unchanged.
	/// </summary>
	public int CalcedLabPrice(int price){
		ExMasterData row = LabDiscountRow();
		if (row != null) {
			return Mathf.RoundToInt(price * (100 - float.Parse (row.RewardMasterID, System.Globalization.CultureInfo.InvariantCulture)) / 100);
		}
		return price;
	}
}
