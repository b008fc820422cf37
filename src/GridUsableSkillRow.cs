/*
 * Grid row that shows one stored skill: its name, icon, cooldown and option letters, plus a use
 * button that is enabled only while the skill can be used; clicking the name opens a dialog with
 * the skill's detail text.
 */
using UnityEngine;
using BraveUI;
using UnityEngine.UI;
using com.mitevia.gluepro;
using DG.Tweening;

public class GridUsableSkillRow : GridRowBase<GridUsableSkillRow.UsableSkillRowData> {
	public Text LblName;
	public Button BtnUseThis;
	public Image ImgIcon;
	public Text LblCooldown;
	public Text LblOption;
	public override void SetVisual ()
	{
		// 指定可能等をリセット
		base.SetVisual ();

		// 各種情報をテキスト反映
		if (LblName != null) LblName.text = ThisData.DispName ();
		// The cooldown text stays blank while the skill is usable and otherwise shows the skill's
		// LastCooldown.
		if (LblCooldown != null) LblCooldown.text = ThisData.CanUse () ? string.Empty : ThisData.Skill.LastCooldown.ToString ();
		if (BtnUseThis != null) BtnUseThis.interactable = ThisData.CanUse (); // 使えなくする

		if (ImgIcon != null) TextureManager.SetSpriteImage (ImgIcon, "IconAtlas", ThisData.Skill.ThisSkill ().DispImage, Color.white);

		// Rebuilt from empty on each call so letters do not pile up: cyan T when the skill does
		// not use a turn or its mod key is "Handy", red C for once-only, green B when UseBarrier
		// is positive, and orange F for UseInit.
		if (LblOption != null) {
			LblOption.text = string.Empty;
			if (! ThisData.Skill.ThisSkill ().UseTurn || ThisData.Skill.ModKey () == "Handy") LblOption.text += "<color=#0FF>T</color>";
			if (ThisData.Skill.UseOnceOnly ()) LblOption.text += "<color=#F00>C</color>";
			if (ThisData.Skill.ThisSkill ().UseBarrier > 0) LblOption.text += "<color=#0F0>B</color>";
			if (ThisData.Skill.ThisSkill ().UseInit) LblOption.text += "<color=#FB0>F</color>";
		}
	}
	public void OnClickName(){
		if (ThisData != null && ThisData.Skill != null && ThisData.Skill.ThisSkill () != null) {
			DialogManager.OpenDialog (ThisData.Skill.SkillDetailText (true), L.S ("WORD_CLOSE"));
		}
	}
	public class UsableSkillRowData : RowDataBase{
		public StoredUsingSkillData Skill;
		public string DispName(){
			return Skill.DispName ();
		}
		public bool CanUse(){
			return Skill.CanUse ();
		}
	}
}
