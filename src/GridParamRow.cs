/*
 * One text row in a parameter list; tapping it opens a dialog with the name highlighted above the
 * description.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridParamRow : GridRowBase<GridParamRow.RowParamData>
{
	public Text LblBody;

	public override void SetVisual()
	{
		base.SetVisual();

		this.LblBody.text = this.ThisData.Body;
	}

	public override void OnClickEvent()
	{
		base.OnClickEvent();

		// Rows built with an empty Name or Desc, such as the by-name line, only display and open
		// nothing.
		if( !string.IsNullOrEmpty( this.ThisData.Name ) && !string.IsNullOrEmpty( this.ThisData.Desc ) )
		{
			DialogManager.OpenDialog(S.F("<color=#FB0>{0}</color>\n{1}", ThisData.Name, ThisData.Desc), L.S("WORD_CLOSE"), null );
		}
	}

	public class RowParamData : RowDataBase
	{
		public string Body = null;
		public string Name = null;
		public string Desc = null;
	}
}
