/*
 * Asset that holds one master table column by column and rebuilds its records on request. The
 * value for column c of record r sits at c * RecordNum + r; with RecordNum 3, column 1 of record 2
 * is at index 5. KeyList needs ColumnNum entries and ValueList needs RecordNum * ColumnNum
 * entries, or the indexing runs out of range.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu()]
public class NeoMasterObject : ScriptableObject
{
	// TableData。
	[Header("Raw Data")]
	public string TableName;
	public List<string> KeyList;
	public List<string> SampleList;
	public List<string> ValueList;

	// 概要。
	[Header("Information")]
	public string LastUpdated;
	public int RecordNum;
	public int ColumnNum;
	public int SetSampleListIdx;
	[Header("For Structure")]
	[Multiline(12)]
	public string json;

	public List<ExMasterData> GetMasterList() {
		var Result = new List<ExMasterData>();
		for (int Record = 0;Record < RecordNum;Record++) {
			// Each record is tagged with TableName as its MasterType.
			var NewMaster = new ExMasterData (){ MasterType = TableName };
			var LoadedData = new  Dictionary <string,string>();
			for(int Column = 0;Column < ColumnNum;Column++){
				LoadedData[KeyList[Column]] = ValueList[Column * RecordNum + Record];
			}
			NewMaster.SetData( LoadedData );
			Result.Add (NewMaster);
		}
		return Result;
	}
}
