/*
 * Grid row that fills its title, button text and icon visibility from LabPartsRowData and can show
 * the row's description in a dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using DG.Tweening;

public class GridLabPartsRow : GridRowBase<GridLabPartsRow.LabPartsRowData> {

	public Text LblTitle;
	public Text LblBtn;
	public GameObject GOIcon;

	public class LabPartsRowData : RowDataBase
	{
		public StoredStateData ThisParts;
		public int BuyLevel;

		public string TitleName;
		public string BtnBody;
		public string IconPath;
		public string DescBody;
		/// <summary>
		/// The icon shows unless the data sets this to false.
		/// </summary>
		public bool ShowIcon=true;
	}

	public override void SetVisual ()
	{
		base.SetVisual ();

		LblTitle.text = ThisData.TitleName;
		LblBtn.text = ThisData.BtnBody;
		GOIcon.SetActive(ThisData.ShowIcon);
	}
	public override void OnClickEvent ()
	{
		base.OnClickEvent ();
	}
	public void OnOpenReadDesc()
	{
		// No dialog opens when S.N returns true for the description.
		if (!S.N(ThisData.DescBody))
		{
			DialogManager.OpenDialog( ThisData.DescBody, L.S("WORD_CLOSE"));
		}
	}
}
