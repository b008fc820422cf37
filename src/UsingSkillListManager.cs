/*
 * Lists skills as rows that share one tap callback, and on refresh keeps only rows whose skill the
 * current character still has.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class UsingSkillListManager : GridPanelBase {
	/// <summary>
	/// Every row gets the same OnEnd callback, which receives the tapped row's data.
	/// </summary>
	public void SetListCommon(List<StoredUsingSkillData> Skills,Action<bool,RowDataBase> OnEnd){
		var list = new List<GridUsableSkillRow.UsableSkillRowData>();
		foreach(var row in Skills){
			list.Add(new GridUsableSkillRow.UsableSkillRowData(){
				Skill = row,
				OnTapEvent = OnEnd
			});
}
		this.SetData(list);
	}

	/// <summary>
	/// リスト状態をビジュアルに反映させる
	/// </summary>
	public void UpdateList(){
		foreach(var row in GridRows){
			var g = row.GetComponent<GridUsableSkillRow>();
			// A row whose skill the current battler no longer has is despawned, and the rest are
			// redrawn.
			if(ControllerMain.CurrentChara.CharaBattler.Skills.Contains(g.ThisData.Skill)){
				g.SetVisual();
			}else{
				GOHelper.Despawn(row.gameObject);
			}
		}
	}
}
