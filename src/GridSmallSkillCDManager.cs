/*
 * Panel whose about handler opens a close-only dialog with the TEXT_ALERT_ABOUT_SMALL_CDS text.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using DG.Tweening;

public class GridSmallSkillCDManager : GridPanelBase {

	public void OnClickAbout()
	{
		DialogManager.OpenDialog( L.S("TEXT_ALERT_ABOUT_SMALL_CDS"), L.S("WORD_CLOSE") );
	}
}
