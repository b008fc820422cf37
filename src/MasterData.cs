/*
 * Wraps one master record stored as a string-to-string map and offers typed reads of it. A missing
 * key or a null Data gives a default value: an empty string, 0, false or DateTime.MinValue.
 * SetData fills Data and reads ID from it. Display name and description come from localization
 * keys built from ID, while the original ones read language-suffixed columns.
 */
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class MasterData
{
	public Dictionary<string,string> Data;
	public string MasterType;
	public string ID;
	public bool CheckData;
    public double UserPossAmount;
    /// <summary>
    /// Parsed numbers are cached per key for the life of the object, and SetData does not reset
    /// this cache.
    /// </summary>
    Dictionary<string, double> CachedNumbers = new Dictionary<string, double>();

	public MasterData(){}
	public string DispName { 
		get { return L.S("MasterName-" + this.ID); }
	}
	public string DispDesc { 
		get { return L.S("MasterDesc-" + this.ID); }
	}
	public string OrigialName { 
		get { return GetString("Name"+DeployManager.Ln); }
	}
	public string OrigialDesc { 
		get { return GetString("Desc"+DeployManager.Ln); }
	}
	public string Tag { 
		get { return GetString("Tag"); }
	}

	public void SetData(Dictionary<string,string> Loaded){
		this.Data = Loaded;
		this.ID = GetString ("ID");
	}

    public string DispImage
    {
        get {
            return GetString("Image");
        }
    }

	public double Order {
		get { return GetNumber("Order");}
	}

	public string GetString(string key){
		if (this.Data == null) {
			return string.Empty;
		}
		if (this.Data.ContainsKey (key)) {
			// A "__" in a stored value becomes a line break.
			return this.Data [key].Replace ("__","\n");
		}
		return string.Empty;
	}
	public double GetNumber(string key){
		if (this.Data == null) {
			return 0;
		}
        if( CachedNumbers.ContainsKey( key ))
        {
            return CachedNumbers[key];
        }
		if (this.Data.ContainsKey (key)) {
            // Parsing uses the invariant culture, so "1.5" reads the same on any device locale;
            // empty or non-numeric text throws FormatException.
            CachedNumbers[key] = double.Parse( this.Data [key], System.Globalization.CultureInfo.InvariantCulture);
			return CachedNumbers[key];
		}
		return 0;
	}
	public int GetInt(string key){
		// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
		return (int)this.GetNumber( key );
	}
	public DateTime GetDate(string key){
		if (this.Data == null) {
			return DateTime.MinValue;
		}
		if (this.Data.ContainsKey (key)) {
			// Parses with the current culture and throws if the text is not a date.
			return DateTime.Parse (this.Data [key]);
		}
		return DateTime.MinValue;
	}
	public bool GetBool(string key){
		// Any non-zero value counts as true, negatives included.
		return this.GetNumber( key ) != 0;
	}
	public bool HasTag(string key){
		if (S.N (this.Tag)) {
			return false;
		}
		// This is a substring test on the Tag column, so a Tag of "abc" matches the key "b".
		return this.Tag.Contains (key);
	}
	public virtual bool CheckValid(){
		return true;
	}
}
