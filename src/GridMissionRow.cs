/*
 * Draws one row of the town mission list and handles taps on it. RowType picks the mode: 1 buys a
 * reward for a price, 2 buys lab parts, and any other value shows a trigger mission with its
 * progress. A purchase first checks affordability and limits and asks for confirmation. After a
 * short loading delay it pays, grants the item, adds to mission counters, saves, refreshes the
 * header labels and rebuilds the parent TownMissionManager list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GridMissionRow : GridRowBase<GridMissionRow.RowMissionData>
{
	[Header("Visual")]
	public Image ImgIcon;
	public Text LblBody;
	public Text LblReward;
	public Text LblProgress;
	public Text LblType;

	/// <summary>
	/// Holds the reward and price icons, which are shown only for purchase rows (types 1 and 2).
	/// </summary>
	public GameObject GORewards;
	public Image ImgIconReward;
	public Image ImgIconPrice;

	public override void SetVisual()
	{
		base.SetVisual();

		// Any RowType other than 1 or 2, including 0, uses the trigger layout.
		switch( ThisData.RowType )
		{
		case 1:
			// pay to reward
			GORewards.SetActive(true);
			TextureManager.SetSpriteImage( this.ImgIconReward, "IconAtlas", ThisData.mission.NewRewardIconImage() );
			TextureManager.SetSpriteImage( this.ImgIconPrice, "IconAtlas", ThisData.mission.NewPriceIconImage() );
			this.LblBody.text = ThisData.mission.NewRewardBody();
			this.LblBody.color = Color.white;
			this.LblReward.text = ThisData.mission.NewPriceBody();
			// The price turns red when the player cannot afford the item right now; this is
			// checked again each time the row is redrawn.
			this.LblReward.color = UserData.CanPayableShopitem(ThisData.mission) ? Color.white : Color.red;
			this.LblProgress.text = string.Empty;
			this.LblType.text = ThisData.MissionTypeName();
			TextureManager.SetSpriteImage( this.ImgIcon, "IconAtlas", ThisData.MissionIcon() );
			break;
		case 2:
			// futari
			GORewards.SetActive(true);
			// Type 2 rows use fixed lab-parts and flag icons rather than icons from the mission;
			// the body shows the name of the state built from the mission.
			TextureManager.SetSpriteImage( this.ImgIconReward, "IconAtlas", ExMasterData.GetRewardIconImage( "LabParts", string.Empty ) );
			TextureManager.SetSpriteImage( this.ImgIconPrice, "IconAtlas", ExMasterData.GetRewardIconImage( "FoD", string.Empty ) );
			var state = ThisData.mission.StateFromThis();
			this.LblBody.text = state.VisualStateName();
			this.LblBody.color = Color.white;
			this.LblReward.text = ThisData.mission.NewPriceBody();
			this.LblReward.color = UserData.CanPayableShopitem(ThisData.mission) ? Color.white : Color.red;
			this.LblProgress.text = string.Empty;
			this.LblType.text = string.Empty;
			// The mission icon is hidden by a clear color rather than by turning off the Image.
			this.ImgIcon.color = Color.clear;
			break;
		default:
			// trigger to reward
			this.GORewards.SetActive(false);
			this.LblBody.text = ThisData.mission.DispDesc;
			this.LblBody.color = Color.red;
			this.LblReward.text = ThisData.mission.NewRewardBody();
			this.LblReward.color = new Color(1,0.8f,0);
			// 発生したら終了, パーセント表示
			if( ThisData.mission.NeedTriggerValue == 1 && ThisData.ThisRate() == 0 )
			{
				// A one-shot trigger that has not happened yet shows no progress.
				this.LblProgress.text = string.Empty;
			}
			else if( ThisData.mission.NeedTriggerValue > 100 )
			{
				// Targets above 100 show progress as a percentage from ThisRate, with two
				// decimals.
				this.LblProgress.text = S.F("{0}%", ThisData.ThisRate().ToString("0.00"));
			}
			else
			{
				// Smaller targets show the raw count over the target, for example "3/5";
				// TargetData.Values must hold an entry for the mission ID.
				this.LblProgress.text = S.F("{0}/{1}", ThisData.TargetData.Values[ThisData.mission.ID].ToString(), ThisData.mission.NeedTriggerValue.ToString());
			}
			this.LblType.text = ThisData.MissionTypeName();
			TextureManager.SetSpriteImage( this.ImgIcon, "IconAtlas", ThisData.MissionIcon() );

			// 期限付き
			if( !ThisData.mission.Always )
			{
				// Time-limited missions add the number of days left.
				this.LblBody.text += ThisData.MissionEndDay();
			}
			else
			{
				if( ThisData.mission.ParentID != "Main" )
				{
					// Permanent missions outside Main, such as Daily, add the fixed reset-time
					// text.
					this.LblBody.text += ThisData.MissionLastOneDay();
				}
				else if( ThisData.mission.Repeatable )
				{
					this.LblBody.text += L.Z(L.CL(L.S("WORD_REPEATABLE"), "F0F"),14);
				}
			}
			break;
		}
	}

	/// <summary>
	/// クリック処理
	/// </summary>
	public override void OnClickEvent()
	{
		base.OnClickEvent();

		// A row without data does nothing beyond the base click handling.
		if( this.ThisData == null )
		{
			return;
		}

		switch( this.ThisData.RowType )
		{
		case 2:
			// futari
			if( UserData.CanPayableShopitem(this.ThisData.mission) == false )
			{
				// Checks run in order, affordability and then lab-parts capacity; the first one
				// that fails shows its alert and stops.
				DialogManager.OpenDialog(L.S("TEXT_ALERT_NOT_ENOUGH_PAY_SHOPITEM", this.ThisData.mission.NewPriceBody()), L.S("WORD_CLOSE"), null );
				return;
			}

			if( Singleton<UserData>.Instance.HasFullLabParts() )
			{
				DialogManager.OpenDialog(L.S("TEXT_ALERT_LAB_PARTS_MAX"), L.S("WORD_CLOSE"), null );
				return;
			}

			// The confirm dialog shows the price and the state name; only a yes answer goes on.
			ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_BUY_SHOPITEM", this.ThisData.mission.NewPriceBody(), this.ThisData.mission.StateFromThis().VisualStateName()), L.S("WORD_PURCHASE"), L.S("WORD_CANCEL"), (bool t) =>
			{
				// はい
				if( t )
				{
					LoadingManager.OpenLoading();
					// With the loading overlay up, the work runs after 0.3 seconds: pay, grant the
					// lab parts, count one BuyBargain mission step, save, then refresh the UI.
					AsyncManager.AddDelayedAction(0.3F, () =>
					{
						LoadingManager.CloseLoading();

						// お金徴収
						UserData.PayForShopitem(this.ThisData.mission);
						// 付与
						Singleton<UserData>.Instance.AddNewLabParts(this.ThisData.mission);
						// ミッション更新
						Singleton<UserData>.Instance.AddMissionsValue("BuyBargain", 1);

						// Saving comes before the header and list refresh, so the stored data
						// already holds both the payment and the grant.
						UserData.SaveDataImmediately();

						LblHeaderSoulstone.SetValues();

						ControllerTown.OnOpenReceiveItem(this.ThisData.mission.StateFromThis().VisualStateName(), 
							ExMasterData.GetRewardIconImage( "LabParts", string.Empty ), false);
						// Rebuilding the parent list checks affordability and state again for
						// every row.
						this.Parent.GetComponent<TownMissionManager>().ResetListValues();
					});
				}
			});
			break;
		case 1:
			// reward
			if( UserData.CanPayableShopitem(this.ThisData.mission) == false )
			{
				// Checks run in order: affordability, whether the gift contents are already owned,
				// and whether the mission condition still holds. The first one that fails shows
				// its alert and stops.
				DialogManager.OpenDialog(L.S("TEXT_ALERT_NOT_ENOUGH_PAY_SHOPITEM", this.ThisData.mission.NewPriceBody()), L.S("WORD_CLOSE"), null );
				return;
			}

			if( UserData.AlreadyHaveMissionGiftContents(this.ThisData.mission) == true )
			{
				DialogManager.OpenDialog(L.S("TEXT_ALERT_ALREADY_HAS_SHOPITEM", this.ThisData.mission.NewRewardBody()), L.S("WORD_CLOSE"), null );
				return;
			}

			if( this.ThisData.mission.IsInCond() == false )
			{
				DialogManager.OpenDialog(L.S("TEXT_ALERT_BUY_ANY_MORE"), L.S("WORD_CLOSE"), null );
				return;
			}

			ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_BUY_SHOPITEM", this.ThisData.mission.NewPriceBody(), this.ThisData.mission.NewRewardBody()), L.S("WORD_PURCHASE"), L.S("WORD_CANCEL"), (bool t) =>
			{
				// はい
				if( t )
				{
					LoadingManager.OpenLoading();
					// Unlike type 2, this branch adds the BuyItemShop mission count before taking
					// the payment.
					AsyncManager.AddDelayedAction(0.3F, () =>
					{
						LoadingManager.CloseLoading();

						// ミッション更新
						Singleton<UserData>.Instance.AddMissionsValue("BuyItemShop", 1);
						// お金徴収
						UserData.PayForShopitem(this.ThisData.mission);
						// 付与
						UserData.TakeMissionGiftContents(this.ThisData.mission);

						UserData.SaveDataImmediately();

						// ミッション更新
						TownMissionManager.SetEventPoint();

						LblHeaderSoulstone.SetValues();

						// When the received-item dialog's callback runs, the row is removed if it
						// can't be bought again, that is, if it is not repeatable or its condition
						// no longer holds.
						ControllerTown.OnOpenReceiveItem(this.ThisData.mission, false, () =>
						{
							if( this.ThisData.mission.Repeatable == false )
							{
								GOHelper.Despawn( this.gameObject );
							}
							else if( this.ThisData.mission.IsInCond() == false )
							{
								GOHelper.Despawn( this.gameObject );
							}
						});
						this.Parent.GetComponent<TownMissionManager>().ResetListValues();
					});
				}
			});
			break;
		default:
			// Trigger rows only open an info dialog with the colored description above the reward.
			var body = S.F("{0}\n{1}", 
			               L.S("CONTAINER_COLOR", ThisData.mission.DispDesc, "FB0"),
			               ThisData.mission.NewRewardBody() );
			DialogManager.OpenDialog(body, L.S("WORD_CLOSE"), null );
			break;
		}
	}

	public class RowMissionData : RowDataBase
	{
		// 0: trigger, 1: price, 2: futari
		public int RowType;
		// 表示するミッションのマスターデータ
		public ExMasterData mission;
		// ミッションの進捗データ
		public StoredTriggeredMasterData TargetData;
		
		/// <summary>
		/// Progress percentage: the stored value for the mission ID, divided by the target, times
		/// 100.
		/// </summary>
		public double ThisRate()
		{
			return this.TargetData.Values[this.mission.ID] / this.mission.NeedTriggerValue * 100d;
		}

		/// <summary>
		/// アイコン名取得
		/// </summary>
		public string MissionIcon()
		{
			// ParentID "Main" and "Daily" get their own icons; any other value uses the season
			// icon.
			switch( this.mission.ParentID )
			{
			case "Main":
				return L.S("WORD_IMAGE_MISSION_TYPE_MAIN");
			case "Daily":
				return L.S("WORD_IMAGE_MISSION_TYPE_DAILY");
			default:
				return L.S("WORD_IMAGE_MISSION_TYPE_SEASON");
			}
		}

		/// <summary>
		/// 分類名取得
		/// </summary>
		public string MissionTypeName()
		{
			// Same mapping as MissionIcon, used for the type label.
			switch( this.mission.ParentID )
			{
			case "Main":
				return L.S("WORD_NAME_MISSION_TYPE_MAIN");
			case "Daily":
				return L.S("WORD_NAME_MISSION_TYPE_DAILY");
			default:
				return L.S("WORD_NAME_MISSION_TYPE_SEASON");
			}
		}
	
		/// <summary>
		/// ミッション終了までを取得
		/// </summary>
		public string MissionEndDay()
		{
			// SpanTo must parse as a date; otherwise DateTime.Parse throws a FormatException.
			var date = System.DateTime.Parse(this.mission.SpanTo);
			var diffSecond = (date - ServerTimeManager.Now()).TotalSeconds;
			// Seconds become days and are then rounded up. For example, 129600 seconds is 1.5
			// days, shown as 2 if NumberHelper.Round keeps 1.5. An end date in the past gives zero
			// or less.
			var lastDay = diffSecond / 60 / 60 / 24;
			lastDay = Mathf.Ceil(NumberHelper.Round(lastDay));

			return L.S("CONTAINER_COLOR", 
			           L.S("CONTAINER_SIZE", 
				            L.S("WORD_LAST_DAY", lastDay.ToString()),
			                "14" ),
			           "0F0" );
		}

		/// <summary>
		/// ミッション終了までを取得
		/// </summary>
		public string MissionLastOneDay()
		{
			// The reset time is fixed text, not worked out from the clock.
			return L.S("CONTAINER_COLOR", 
			           L.S("CONTAINER_SIZE", 
				            "～5:00AM",
					        "14" ),
			           "0F0" );
		}
	}
}
