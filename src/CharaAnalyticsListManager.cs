/// <summary>
/// The statistics list: one GridCharaAnalyticsRow a job.
/// </summary>
public class CharaAnalyticsListManager : GridPanelBase
{
	public void SetList() {
		throw new System.NotImplementedException("Dictionaries and statistics");
	}
}
