/*
 * Pairs a master ID with an optional display name; ThisName prefers ByName, then the master's
 * DispName, else an empty string.
 */
using UnityEngine.Events;


public class MasterID
{
    public string ID = string.Empty;
    public string ByName = string.Empty;


    /* Functions */
    public ExMasterData ThisMaster()
	{
        if (string.IsNullOrEmpty(ID)) return null;

        return Masters.GetByID(ID);
	}

    public string ThisName()
	{
        if (!string.IsNullOrEmpty(ByName)) return ByName;

        if (ThisMaster() != null) return ThisMaster().DispName;

        return string.Empty;
	}
}
