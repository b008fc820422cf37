/*
 * Builds parameter rows for the grid panel, either from an equipment item's states or from a curse
 * collection, and passes them to SetData, which shows them in the panel.
 */
using System.Collections.Generic;
using UnityEngine;

using RowParam = GridParamRow.RowParamData;

public class GridParamRowManager : GridPanelBase
{
	public void SetListForItem( StoredEquipData item )
	{
		var lists = new List<RowParam>();

		foreach( var state in item.States )
		{
			var desc = state.ThisEffect().DispDesc;
			// For leveled effects, two level descriptions are added; each flag is true once the
			// state's value reaches that level's threshold.
			if( state.ThisEffect().UseLevel )
			{
				desc += "\n" + state.ThisEffect().EffectDescLevel(1, state.value >= state.ThisEffect().NeedLevel1);
				desc += "\n" + state.ThisEffect().EffectDescLevel(2, state.value >= state.ThisEffect().NeedLevel2);
			}

			lists.Add( new RowParam()
			{
				Body = state.VisualStateName(),
				Name = state.ThisEffect().DispName,
				Desc = desc,
			});
		}

		// A legend item with a ParentID gets an extra row for that parent entry. Otherwise, an
		// item with a ByName gets a highlighted row whose empty Name and Desc keep it from opening
		// a dialog.
		if( item.IsLegend && !S.N( item.ParentID ) )
		{
			var eff = Masters.GetByID( item.ParentID );
			lists.Add( new RowParam()
			{
				Body = S.F("<color=#FB0>{0}</color>", eff.DispName),
				Name = eff.DispName,
				Desc = eff.DispDesc,
			});
		}
		else if( !string.IsNullOrEmpty( item.ByName ) )
		{
			lists.Add( new RowParam()
				{
					Body = S.F("<color=#FB0>{0}</color>", item.ByName),
					Name = string.Empty,
					Desc = string.Empty,
				});
		}

		SetData(lists);
	}

	public void SetListForCurse( PossItems Curses )
	{
		var lists = new List<RowParam>();
		foreach( var c in Curses.Keys )
		{
			var num = Curses.Amount(c);
			// Curses with a count of zero or less get no row.
			if( num <= 0 )
			{
				continue;
			}

			// The curse master entry is the one whose ParamKey equals the collection key.
			var curse = Masters.GetOneByCond("spreadcurse", (ExMasterData m) => { return m.ParamKey == c; });
			var desc = curse.DispDesc;

			// Counts above 1 add the count to the label, for example "Name x3".
			if( num > 1 )
			{
				lists.Add( new RowParam()
				          {
					Body = curse.DispName + " x" + num,
					Name = curse.DispName,
					Desc = desc,
				});
			}
			else
			{
				lists.Add( new RowParam()
				          {
					Body = curse.DispName,
					Name = curse.DispName,
					Desc = desc,
				});
			}
		}

		SetData(lists);
	}
}
