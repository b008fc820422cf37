/*
 * Grid row for a master entry that shows the name and icon only when the entry is in condition and
 * active now, and masks both otherwise. It positions itself at 80 units per X step and 90 per Y
 * step from -130, so PosX 2, PosY 1 gives (160,-40).
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using DG.Tweening;

public class GridDungeonRow : GridRowBase<MasterRowData> {

	public Text LblName;
	public Image ImgIcon;

	public override void SetVisual ()
	{
		base.SetVisual ();

		if (ThisData.ThisMaster.IsInCond() && ThisData.ThisMaster.IsActiveNow() )
		{
			LblName.text = ThisData.ThisMaster.DispName;
			TextureManager.SetSpriteImage( ImgIcon , "IconAtlas", ThisData.ThisMaster.MiscIcon, Color.white );
		}else{
			LblName.text = "????";
			ImgIcon.color = Color.clear;
		}
		(transform as RectTransform).anchoredPosition = new Vector2(ThisData.ThisMaster.PosX*80, -130+ThisData.ThisMaster.PosY*90);
	}
	public void OnOpenReadDesc()
	{
		// This uses the same check as SetVisual, so masked entries never open their description.
		if (ThisData.ThisMaster.IsInCond() && ThisData.ThisMaster.IsActiveNow() )
		{
			DialogManager.OpenDialog( S.F("<color=#{2}><size=24>{0}</size></color>\n{1}",ThisData.ThisMaster.DispName,L.S("MasterDetail-"+ThisData.ThisMaster.ID),ThisData.ThisMaster.EffectTextColor), L.S("WORD_CLOSE"));
		}
	}
}
