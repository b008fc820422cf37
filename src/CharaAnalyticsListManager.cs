/// <summary>
/// The statistics list: one GridCharaAnalyticsRow a job.
/// </summary>
public class CharaAnalyticsListManager : GridPanelBase
{
	public void SetList() {
		var list = new System.Collections.Generic.List<GridCharaAnalyticsRow.RowDataJob>();
		foreach (var job in Masters.GetAll("job")) {
			list.Add(new GridCharaAnalyticsRow.RowDataJob() { jobid = job.ID });
		}
		SetData(list);
	}
}
