/*
 * Holds the base types for list row data and for data saved as JSON. StoredData serializes itself
 * with LitJson and stores the text through SaveHelper under a key; LoadData returns null when
 * nothing is stored under that key. Temporary values live in a private, lazily created dictionary
 * that sits beside the saved fields.
 */
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class RowDataBase{
	public GameObject Parent;
	/// <summary>
	/// Tap callback that receives a flag and the row data that was tapped.
	/// </summary>
	public Action<bool,RowDataBase> OnTapEvent;
}

public class MasterRowData : RowDataBase{
	public ExMasterData ThisMaster;
}

public class StoredDataRow<T> : RowDataBase where T : StoredData{
	public T ThisMaster;
}

// Serializableで保存できるデータ。
public class StoredData
{
	/// <summary>
	/// Being private, this field is not among the public members LitJson maps.
	/// </summary>
	Dictionary<string,object> TempValues;

	public StoredData (){}
	public string StoredJson(){
		return JsonMapper.ToJson (this);
	}
	/// <summary>
	/// The generic parameter named Type hides System.Type inside this method.
	/// </summary>
	public static Type LoadJson<Type> (string json) where Type : StoredData{
		return JsonMapper.ToObject<Type> (json);
	}
	public void SaveData(string key){
		SaveHelper.SaveData (key, this.StoredJson());
	}
	public static Type LoadData<Type>(string key) where Type : StoredData{
		var data = SaveHelper.LoadData (key);
		// A null or empty stored string returns null, without an attempt to parse it.
		if (string.IsNullOrEmpty (data)) {
			return null;
		}
		return LoadJson<Type> (data);
	}
	public static void DeleteData(string key){
		SaveHelper.Delete (key);
	}
	public string GetTempString(string key){
		if (this.TempValues != null && this.TempValues.ContainsKey (key)) {
			return this.TempValues [key].ToString ();
		}
		return string.Empty;
	}
	public double GetTempNumber(string key){
		if (this.TempValues != null && this.TempValues.ContainsKey (key)) {
			// The value is turned into text and parsed with the current culture, so a non-numeric
			// value throws.
			return double.Parse( this.TempValues [key].ToString ());
		}
		return 0;
	}
	public void SetTempValue(string key,object value){
		// The dictionary is created on the first set, and both getters return defaults while it is
		// still null.
		if (this.TempValues == null) {
			this.TempValues = new Dictionary<string, object> ();
		}
		this.TempValues [key] = value;
	}

}
public class UniqueStoredData : StoredData
{
	public string OpenKey;
}
