/// <summary>
/// The food, amulet and consumable last chosen for a job at character creation.
/// </summary>
public class StoredPresetData : StoredData
{
	public string JobID = string.Empty;
	public string FoodID = string.Empty;
	public string AmuletID = string.Empty;
	public string ConsumableID = string.Empty;

	public StoredPresetData () {}

	public ExMasterData ThisFood () { return Masters.GetByID (FoodID); }
	public ExMasterData ThisAmulet () { return Masters.GetByID (AmuletID); }
	public ExMasterData ThisConsumable () { return Masters.GetByID (ConsumableID); }
}
