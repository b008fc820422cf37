using System.Collections.Generic;

/// <summary>
/// One piece of equipment (or a list of states shown as one): its slot, icon, states, and the
/// legend master or maker name it carries.
/// </summary>
public class StoredEquipData : StoredData
{
	public int ThisPos;
	public string DispImage = string.Empty;
	public string ByName = string.Empty;
	public bool IsLegend;
	public string ParentID = string.Empty;
	public List<StoredStateData> States = new List<StoredStateData> ();

	public StoredEquipData () {}
}
