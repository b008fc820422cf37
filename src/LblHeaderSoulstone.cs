/*
 * Header labels that each show one player value picked by LblType, such as currency, high score,
 * season points, or the current run's floor, score or dungeon. Enabled labels register in the
 * static GOList so that SetValues can refresh all of them after data changes, and they leave the
 * list when disabled. Labels tied to the run are empty when there is no current character, and
 * otherwise take the dungeon's text color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LblHeaderSoulstone : MonoBehaviour {

	/// <summary>
	/// Shared by every instance; only labels enabled at the time are in it.
	/// </summary>
	public static List<LblHeaderSoulstone> GOList = new List<LblHeaderSoulstone>();

	public Text LblBody;
	public LblType ThisLblType;
	public enum LblType
	{
		SOULSTONE,
		FLAGOFDEATH,
		HIGHSCORE,
		SEASON,
		SCORE,
		FLOOR,
		DUNGEON,
		GOLDSHARD,
		DRIEDLEAF,
		REBIRTH,
		FREECHEST,
		FREEPASS,
		SEASON_TOTAL,
	};

	void OnEnable()
	{
		// Adds the label only if it is missing, so each instance appears at most once.
		while( !GOList.Contains(this) )
		{
			GOList.Add(this);
		}
		
		SetValue();
	}

	public void SetValue()
	{
		ExMasterData season;
		switch( this.ThisLblType )
		{
		case LblType.FLOOR:
			this.LblBody.text = string.Empty;
			if( ControllerMain.CurrentChara != null )
			{
				this.LblBody.text = ControllerMain.CurrentChara.CurrentFloor + "F";
			}
			SetColor();
			break;
		case LblType.DUNGEON:
			this.LblBody.text = string.Empty;

			if( ControllerMain.CurrentChara != null )
			{
				this.LblBody.text = ControllerMain.CurrentChara.ThisDungeon().DispName;
			}
			SetColor();
			break;
		case LblType.SCORE:
			this.LblBody.text = string.Empty;
			if( ControllerMain.CurrentChara != null )
			{
				this.LblBody.text = ControllerMain.CurrentChara.CurrentScore.ToString();
			}
			SetColor();
			break;
		case LblType.FLAGOFDEATH:
			this.LblBody.text = UserData.FoD.Current().ToString();
			break;
		case LblType.HIGHSCORE:
			this.LblBody.text = UserData.FreeVal("BestScore").ToString();
			break;
		case LblType.SEASON:
			season = ExMasterData.RecentSeasonEvent();
			if( season != null )
			{
				this.LblBody.text = UserData.CurrentSeasonPoint(season).ToString();
			}
			else
			{
				this.LblBody.text = string.Empty;
			}
			break;
		case LblType.SEASON_TOTAL:
			season = ExMasterData.RecentSeasonEvent();
			if( season != null )
			{
				// A season with no stored entry shows "0"; no recent season shows empty text.
				if( UserData.ThisData.SeasonPoint.ContainsKey(season.ID) )
				{
					this.LblBody.text = UserData.ThisData.SeasonPoint[season.ID].gain.ToString();
				}
				else
				{
					this.LblBody.text = "0";
				}
			}
			else
			{
				this.LblBody.text = string.Empty;
			}
			break;
		case LblType.GOLDSHARD:
			this.LblBody.text = UserData.ThisData.GoldenShard.CurrentForPlusMinus();
			break;
		case LblType.DRIEDLEAF:
			this.LblBody.text = UserData.ThisData.DriedLeaf.CurrentForPlusMinus();
			break;
		case LblType.REBIRTH:
			this.LblBody.text = UserData.ThisData.FreeVals.Amount("RebirthPoss").ToString();
			break;
		case LblType.FREECHEST:
			this.LblBody.text = UserData.ThisData.FreeVals.Amount("FreeChestPoss").ToString();
			break;
		case LblType.FREEPASS:
			this.LblBody.text = UserData.ThisData.FreeVals.Amount("FreeCostPoss").ToString();
			break;
		// The only type handled here is SOULSTONE, since every other value has its own case.
		default:
			this.LblBody.text = UserData.VisualSoulstone;
			break;
		}
	}

	/// <summary>
	/// 文章にダンジョンカラーをかける
	/// </summary>
	private void SetColor()
	{
		// Wraps the text set just before it in the current dungeon's EffectTextColor; with no
		// current character the text is left as it is.
		if( ControllerMain.CurrentChara != null )
		{
			this.LblBody.text = L.CL( this.LblBody.text, ControllerMain.CurrentChara.ThisDungeon().EffectTextColor );
		}
	}

	void OnDisable()
	{
		OnDestory();
	}

	/// <summary>
	/// Called from OnDisable; removes every entry for this instance.
	/// </summary>
	void OnDestory()
	{
		while( GOList.Contains(this) )
		{
			GOList.Remove(this);
		}
	}

	public void DoWholeSetValues()
	{
		// Resources.FindObjectsOfTypeAll also finds inactive objects, so this reaches labels that
		// SetValues skips.
		var list = Resources.FindObjectsOfTypeAll<LblHeaderSoulstone>();
		
		foreach(var frame in list)
		{
			frame.SetValue();
		}
	}
	
	public static void SetValues()
	{
		GOList.ForEach (go =>
		{
			go.SetValue();
		});
	}
}
