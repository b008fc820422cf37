/*
 * Grid row for choosing a job. It shows the job's name and image and turns the select label red
 * when the user lacks the job. In that case it also puts the price text before the name, and it
 * adds a green "+count" when remodel states exist.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using DG.Tweening;

public class GridSelectJobRow : GridRowBase<MasterRowData> {

	public Text LblName;
	public Text LblSelect;
	public RawImage ImgJob;

	public override void SetVisual ()
	{
		base.SetVisual ();

		LblName.text = ThisData.ThisMaster.DispName;
		TextureManager.SetImage( ImgJob, ThisData.ThisMaster.DispImage, Color.white);
		LblSelect.text = L.S("WORD_SELECT");
		LblSelect.color = Singleton<UserData>.Instance.HasJob( ThisData.ThisMaster.ID ) ? Color.white : Color.red;
		if (!Singleton<UserData>.Instance.HasJob( ThisData.ThisMaster.ID ))
			LblName.text = L.Z(L.CL( L.S("TEXT_EVENT_ADD_PAYING", ThisData.ThisMaster.CurrentPrice().ToString() ), "F00"), 12)+" "+LblName.text;
		if (Singleton<UserData>.Instance.GetRemodelList( ThisData.ThisMaster ).States.Count>0)		// 上書きされていれば
			LblName.text += L.CL("+"+Singleton<UserData>.Instance.GetRemodelList( ThisData.ThisMaster ).States.Count, "0F0");
	}
	public void OnClickHelp()
	{
		DialogManager.OpenDialog( ThisData.ThisMaster.DispDesc, L.S("WORD_CLOSE"));
	}
}
