/// <summary>
/// A dead character's record, posted as the detail of a ranking score.
/// </summary>
public class StoredCorpseData : StoredData
{
	public StoredBattlerData Battler;
	public int CurrentFloor;

	public StoredCorpseData () {}
}
