/*
 * Fills one grid row with a job's stored analytics: the image and name from master data, its
 * score, cleared floor, play count and versus score, and a clear rate over the listed dungeons.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridCharaAnalyticsRow : GridRowBase<GridCharaAnalyticsRow.RowDataJob>
{
	public RawImage ImgJob;
	public Text LblName;
	public Text LblScore;
	public Text LblFloor;
	public Text LblPlayed;
	public Text LblRate;
	public Text LblVersus;

	public override void SetVisual()
	{
		base.SetVisual();

		TextureManager.SetImage( this.ImgJob, this.ThisJob().DispImage );
		this.LblName.text = this.ThisJob().DispName;
		this.LblScore.text = UserData.GetAnalyticsJobValue(this.ThisData.jobid, UserData.ANALYTICS_KEY.SCORE).ToString();
		this.LblFloor.text = UserData.GetAnalyticsJobValue(this.ThisData.jobid, UserData.ANALYTICS_KEY.CLEARFLOOR).ToString();
		this.LblPlayed.text = UserData.GetAnalyticsJobValue(this.ThisData.jobid, UserData.ANALYTICS_KEY.PLAYNUM).ToString();
		int CaredNum = 0;
		// Only dungeons that are list-visible, always available and enabled count toward the rate.
		var ds = Masters.GetByCond("dungeon", (ExMasterData d) => { return d.ListVisible && d.Always && d.Enable; });
		ds.ForEach( d =>
		{
			if( UserData.GetAnalyticsJobCleared(this.ThisData.jobid, d.ID) )
			{
				CaredNum++;
			}
			if( UserData.GetAnalyticsJobCleared(this.ThisData.jobid, d.ID + "-Last") )
			{
				CaredNum++;
			}
		});
		// Each dungeon gives two possible clears, a normal one and one under the ID with "-Last"
		// appended. For example, 5 dungeons with 3 clears give 3 / 10 = 0.30, shown as "30.00%".
		// With no matching dungeons the float division is 0/0, which yields NaN.
		float rate = (float)CaredNum / (ds.Count*2);
		this.LblRate.text = rate.ToString("0.00%");
		this.LblVersus.text = UserData.GetAnalyticsJobValue(this.ThisData.jobid, UserData.ANALYTICS_KEY.SCORE_VERSUS).ToString();
	}

	public ExMasterData ThisJob()
	{
		return Masters.GetByID(this.ThisData.jobid);
	}

	public class RowDataJob : RowDataBase
	{
		public string jobid;
	}
}
