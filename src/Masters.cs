/*
 * Loads master data tables from the "master" asset bundle one name at a time and pools every row
 * in a list plus an ID index. It then loads the GameVariables asset and marks the data ready.
 * Static queries filter the pooled rows by MasterType, the bundle key each row came from, and most
 * of them sort by Order, with an optional random order. A load failure stops the chain and reports
 * false to the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Mst.MasterColumns;
using System;

public class Masters : Singleton<Masters>{
	public static GameVariables Values;
	// データコレクション
	public List<ExMasterData> AllMasterList = new List<ExMasterData>(); // 全データ
	public Dictionary<string,ExMasterData> MasterIDList = new Dictionary<string, ExMasterData>();
	public List<string> LoadedMasterList = new List<string> ();
	// データ判定用
	public bool MasterPrepared = false;
	public string[] MasterNames;
	float sumnum;
	// --
	public void Init(UnityEngine.Events.UnityAction<bool> OnEnd){
		AllMasterList.Clear ();
		MasterIDList.Clear ();
		LoadedMasterList.Clear ();
		sumnum = MasterNames.Length;
		LoadMasterByAB (MasterNames.First (), MasterNames.Skip (1).ToArray (), OnEnd);
	}

	// ロード --------------------------------------------------------
	void LoadMasterByAB(string key, string[] list, UnityEngine.Events.UnityAction<bool> OnEnd){
		AssetBundleManager.GetAsset<NeoMasterObject> ("master", key, delegate(bool r, NeoMasterObject ta) {
			if(! r){
				Debug.LogWarning ("LoadMasterByAb failed! @" + key);
				AsyncManager.RunBoolReturn(OnEnd,false);
				return;
			}
			Resources.Load<GameObject>("Prefabs/Masters/Master" + key);
			foreach (ExMasterData mas in ta.GetMasterList()) {
				// マスター判定用の種類をセット
				mas.MasterType = key;
				// マスターにプールしていく
				AllMasterList.Add (mas);
				LoadedMasterList.Add (mas.ID);
				// A repeated ID overwrites the earlier entry here, while AllMasterList and
				// LoadedMasterList keep both rows.
				MasterIDList [mas.ID] = mas;
			}
			if(list.Count() > 0){
				LoadMasterByAB(list.First(),list.Skip(1).ToArray(),OnEnd);
				return;
			}
			AssetBundleManager.GetAsset<GameVariables>("master", "NewestGameVariables", delegate(bool t, GameVariables obj) {
				if(! t || obj == null){
					AsyncManager.RunBoolReturn(OnEnd, false);
					return;
				}
				Values = obj;
				MasterPrepared = true;
				AsyncManager.RunBoolReturn(OnEnd,true);
			});
		});
	}

	private ExMasterData NewMaster(string key){
		return new ExMasterData () {
			MasterType = key
		};
	}

	public static ExMasterData GetByID(string ID){
		if (string.IsNullOrEmpty (ID)) {
			return null;
		}
		if (Singleton<Masters>.Instance.MasterIDList.ContainsKey(ID)) {
			return Singleton<Masters>.Instance.MasterIDList[ID];
		}
		return null;
	}

	/// <summary>
	/// With shuffle set, each row gets one random sort key from 0 to 99 instead of Order; when no
	/// row matches the table, the result is null.
	/// </summary>
	public static ExMasterData GetFirst(string table, bool shuffle = false){
		return Singleton<Masters> .Instance.AllMasterList
			.Where (m => m.MasterType == table)
			.OrderBy (m => shuffle ? UnityEngine.Random.Range(0,100) : m.Order )
			.FirstOrDefault ();
	}

	
	/// <summary>
	/// Returns a new list on each call, so callers may change it without touching the pool.
	/// </summary>
	public static List<ExMasterData> GetAll(string table)
	{
		MasterData[] array = Singleton<Masters> .Instance.AllMasterList
			.Where (m => m.MasterType == table)
			.OrderBy (m => m.Order)
			.ToArray ();
		List<ExMasterData> list = new List<ExMasterData> ();
		foreach (ExMasterData master in array) {
			list.Add (master);
		}
		return list;
	}

	public static ExMasterData GetOneByKey(string table, string key, string cond){
		return GetAll (table).Where (m => m.GetString(key) == cond).FirstOrDefault ();
	}

	/// <summary>
	/// The sort key is a random draw when shuffle is set, otherwise OrderFunc when UseOrder is true
	/// and OrderFunc is given, and otherwise Order.
	/// </summary>
	public static List<ExMasterData> GetByCond(string table, System.Func<ExMasterData,bool> Condition, bool shuffle = false, bool UseOrder = false, System.Func<ExMasterData,int> OrderFunc = null)
	{
		MasterData[] array = Singleton<Masters> .Instance.AllMasterList
			.Where (m => m.MasterType == table && Condition(m)) 
			.OrderBy (m => shuffle ? UnityEngine.Random.Range(0,100) : ( UseOrder && OrderFunc != null ? OrderFunc(m) : m.Order )) 
			.ToArray ();
		List<ExMasterData> list = new List<ExMasterData> ();
		foreach (ExMasterData master in array) {
			list.Add (master);
		}
		return list;
	}
	
	/// <summary>
	/// UseOrder is passed as true with no OrderFunc, so rows still sort by Order.
	/// </summary>
	public static ExMasterData GetOneByCond(string table, System.Func<ExMasterData,bool> Condition, bool shuffle = false){
		return GetByCond (table, Condition, shuffle, true).FirstOrDefault ();
	}
	
	public static List<ExMasterData> GetAllEnables(string table){
		return GetAll (table).Where (m => m.Enable && m.IsActiveNow () && m.IsInCond ()).ToList ();
	}
	
	public static List<ExMasterData> GetAllWithTag(string table, string tag){
		// タグ付きの物だけ
		return GetAll (table).Where (m => m.HasTag (tag)).ToList ();
	}
	public static void LoadPrefab(string key, System.Action<bool,GameObject> OnEnd){
		AssetBundleManager.GetAsset<GameObject> ("master", key, OnEnd);
	}

	/// <summary>
	/// Random.Range with int bounds excludes the upper one, so the index runs from 0 to Count - 1;
	/// an empty list gives null.
	/// </summary>
	public static ExMasterData PickRand(List<ExMasterData> Targets){
		if(Targets.Count <= 0){
			return null;
		}
		return Targets [UnityEngine.Random.Range (0, Targets.Count)];
	}
	public static ExMasterData PickRand(ExMasterData[] Targets){
		return PickRand (Targets.ToList ());
	}

}
