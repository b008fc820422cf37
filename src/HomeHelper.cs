/*
 * Groups the game's UI helpers: confirm and message dialogs, a dictionary list with its detail
 * views, a screen fade, a loading overlay, Escape-key routing, a versus-result screen, news
 * tracking and an RSS headline loader, plus static wrappers around GameServerHelper for scores,
 * purchases and gifts. Most classes are Singleton subclasses whose static methods reach scene
 * objects through Instance, so the matching component must exist in the scene before those calls.
 * LoadingManager is shared: the dictionary list closes it once its grid is filled, and the news
 * loader opens and closes it around the download. Dialogs keep their completion callback in a
 * static field until the matching close call runs it.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DG.Tweening;

public class ConfirmManager : Singleton<ConfirmManager> {
	public GameObject GOPanel;
	public UnityEngine.UI.Text LblBody, LblOK, LblCancel;
	/// <summary>
	/// Callback of the dialog now open. A second OpenDialog before CloseDialog replaces it, so only
	/// the last caller hears the result; being static, it is shared by all ConfirmManager objects.
	/// </summary>
	private static System.Action<bool> OnEndDialog;

	public static void OpenDialog(string body, string ok, string cancel, System.Action<bool> OnEnd ) {
		Instance.GOPanel.SetActive ( true );
		Instance.LblBody.text = body;
		Instance.LblOK.text = ok;
		Instance.LblCancel.text = cancel;

		OnEndDialog = OnEnd;
	}

	/// <summary>
	/// Hides the panel first, then reports result to the stored callback. The callback stays set
	/// after it runs, so a repeated CloseDialog reports again.
	/// </summary>
	public void CloseDialog( bool result ) {
		Instance.GOPanel.SetActive ( false );

		if ( OnEndDialog != null ) {
			OnEndDialog ( result );
		}
	}
}
public class DialogManager :Singleton<DialogManager> {
	public GameObject GOPanel;
	public UnityEngine.UI.Text LblBody, LblOK;

	private static System.Action OnEndDialog;

	void Update() {
	}

	/// <summary>
	/// OnEnd may be left null, in which case closing only hides the panel.
	/// </summary>
	public static void OpenDialog(string body, string ok, System.Action OnEnd = null ) {
		Instance.GOPanel.SetActive ( true );
		Instance.LblBody.text = body;
		Instance.LblOK.text = ok;

		OnEndDialog = OnEnd;
	}

	/// <summary>
	/// Same as CloseDialog(true): hides the panel and runs the stored callback.
	/// </summary>
	public void CloseDialog() {
		CloseDialog(true);
	}

	/// <summary>
	/// Passing false hides the panel without running OnEndDialog; the callback is kept for a later
	/// close.
	/// </summary>
	public void CloseDialog( bool DoOnEnd ) {
		Instance.GOPanel.SetActive ( false );

		if ( DoOnEnd && OnEndDialog != null ) {
			OnEndDialog ();
		}
	}
}
public class DictListManager : GridPanelBase {
	public UnityEngine.UI.Text LblPercent;
	/// <summary>
	/// Number of unlocked entries in the list being built; each Open method resets it and
	/// AfterSetData reads it to show the percentage.
	/// </summary>
	private int OpenedNum;
	public GameObject GOBlank;

	/// <summary>
	/// Builds one row per dictionary skill, marks it opened when the user has recorded that skill,
	/// and hands the list to the grid after a 0.1 second delay; the label reads ?% until
	/// AfterSetData replaces it.
	/// </summary>
	public void OpenSkillDict() {
		OpenedNum = 0;
		LblPercent.text = "?%";
		List<GridAnyDictRow.DictRowData> data = new List<GridAnyDictRow.DictRowData>();

		foreach ( ExMasterData item in ExMasterData.GetDictSkillList() ) {
			data.Add ( new GridAnyDictRow.DictRowData () { 
				IconPath = item.DispImage, 
				TitleName = item.DispName, 
				DescBody = item.SkillDetailTextWithCooldown(),
				Opened = UserData.Instance.HasSkillToDict ( item.ID )
			} );
			OpenedNum += ( UserData.Instance.HasSkillToDict ( item.ID ) ) ? 1 : 0;
		}
		// OpenedNum must be complete before the delayed SetData, because AfterSetData divides it
		// by the row count.
		AsyncManager.AddDelayedAction ( 0.1f, ()=>{
			SetData<GridAnyDictRow.DictRowData> ( data );
		} );
	}

	public void OpenFoodDict() {
		OpenedNum = 0;
		LblPercent.text = "?%";
		List<GridAnyDictRow.DictRowData> data = new List<GridAnyDictRow.DictRowData>();
        foreach (ExMasterData item in Masters.GetAll("food"))
        {
			data.Add ( new GridAnyDictRow.DictRowData () { 
				IconPath = item.DispImage, 
				TitleName = item.DispName, 
				DescBody = string.Format( "{0}\n" + L.S ( "WORD_COST" ) + " {1}\n{2}", item.DispName, L.S("WORD_NUMED_SOULSTONES", new string[]{ item.Price.ToString() }) , item.GetFoodDesc()),
                
				Opened = UserData.Instance.HasFood ( item.ID )
			} );
			OpenedNum += ( UserData.Instance.HasFood ( item.ID ) ) ? 1 : 0;
		}
		AsyncManager.AddDelayedAction ( 0.1f, ()=>{
			SetData<GridAnyDictRow.DictRowData> ( data );
		} );

	}
	public void OpenEnemyDict() {
		OpenedNum = 0;
		LblPercent.text = "?%";
		List<GridAnyDictRow.DictRowData> data = new List<GridAnyDictRow.DictRowData>();

        foreach (ExMasterData item in ExMasterData.GetDictEnemyList())
        {
            // Gathers each skill's ObsName once, so a name shared by several skills is listed a
            // single time.
            List<string> ss = new List<string>();
            foreach (ExMasterData skill in item.PossSkillData())
            {
                if (ss.Contains(skill.ObsName) == false)
                {
                    ss.Add(skill.ObsName);
                }      
                
            }
            // string.Compare orders the names alphabetically; for skills named Fire, Bite, Fire
            // the description becomes "Bite\nFire".
            ss.Sort((a,b) => { return string.Compare(a, b); });
			// Enemy rows fill TexturePath rather than IconPath and carry ThisMaster, which
			// DictVisualManager.OpenDialog needs to load the RawImage and the description.
			data.Add ( new GridAnyDictRow.DictRowData () { 
				TexturePath = item.DispImage, 
				TitleName = item.DispName, 
				DescBody = string.Join ( "\n", ss.ToArray () ),
				Opened = UserData.Instance.HasEnemyToDict ( item.ID ),
				ViewImage = true,
				ThisMaster = item
			} );
			OpenedNum += ( UserData.Instance.HasEnemyToDict ( item.ID ) ) ? 1 : 0;
		}
		AsyncManager.AddDelayedAction ( 0.1f, ()=>{
			SetData<GridAnyDictRow.DictRowData> ( data );
		} );
	}


	public void OpenAchivements() {
	}

	public void OpenLegendary() {
		OpenedNum = 0;
		LblPercent.text = "?%";
		List<GridAnyDictRow.DictRowData> data = new List<GridAnyDictRow.DictRowData>();

		foreach ( ExMasterData item in Masters.GetAll ( "legendarm" ) ) {
			List<string> exeffs = new List<string>();
			foreach ( StoredStateData exEff in item.MiscStateIn() ) {
				exeffs.Add ( exEff.ThisEffect().DispName );
			}
			// Legendary rows have no description text; instead, tapping a row opens its detail
			// view.
			data.Add ( new GridAnyDictRow.DictRowData () { 
				IconPath = item.DispImage, 
				TitleName = item.DispName, 
				ThisMaster = item,
				Opened = UserData.Instance.HasLegendary ( item.ID ),
				OnTapEvent = ( bool t, RowDataBase row ) => {
					// Taps on locked rows do nothing; unlocked rows open the equipment detail view
					// for their master.
					if ( ( row as GridAnyDictRow.DictRowData ).Opened ) {
						DictVisualManager.OpenLegendaryDetail ( ( row as GridAnyDictRow.DictRowData ).ThisMaster );
					}
				}
			} );
			OpenedNum += ( UserData.Instance.HasLegendary ( item.ID ) ) ? 1 : 0;
		}

		AsyncManager.AddDelayedAction ( 0.1f, ()=>{
			SetData<GridAnyDictRow.DictRowData> ( data );
		} );
	}

	/// <summary>
	/// Sets loading to full and closes it after 0.1 s; CloseLoading adds its own 0.1 s delay, so
	/// the overlay hides about 0.2 s later. The ratio is taken before the six blank rows are
	/// appended. The "0.00%" format multiplies by 100: 12 opened of 40 rows gives 0.3, shown as
	/// 30.00%.
	/// </summary>
	public override void AfterSetData () {
		base.AfterSetData ();
		LoadingManager.SetPercent ( 1f );
		AsyncManager.AddDelayedAction ( 0.1f, ()=>{
			LoadingManager.CloseLoading ();
		});
		LblPercent.text = ( ( float ) OpenedNum / GridRows.Count ).ToString ( "0.00%" );

		for ( int i = 0; i < 6; i++ ) {
			AddNewBlankRow<GridAnyDictRow.DictRowData> ( GOBlank );
		}
	}
}
public class DictVisualManager : Singleton<DictVisualManager> {
	[Header("Enemy")]
	public UnityEngine.UI.RawImage ImgTarget;
	public UnityEngine.UI.Text LblName, LblBody, LblDesc;
	public GameObject GOPanel;

	[Header("Legendary Arms")]
	public GameObject GOPanelLA;
	public EquipDetailManager EquipState;
	/// <summary>
	/// Shows the enemy detail panel for a row built by OpenEnemyDict; row.ThisMaster must be set,
	/// because its DispDesc fills LblDesc.
	/// </summary>
	public static void OpenDialog( GridAnyDictRow.DictRowData row ) {
		Instance.GOPanel.SetActive(true);
        TextureManager.SetImage(Instance.ImgTarget, row.TexturePath);
		Instance.LblName.text = row.TitleName;
		Instance.LblBody.text = row.DescBody;
		
		Instance.LblDesc.text = row.ThisMaster.DispDesc;

	}

	/// <summary>
	/// Wraps the legendary master in a StoredEquipData so the shared EquipDetailManager can list
	/// its states; an empty DispImage makes the icon transparent there.
	/// </summary>
	public static void OpenLegendaryDetail( ExMasterData Item ) {

		Instance.EquipState.SetData (
			new StoredEquipData() {
				DispImage = Item.DispImage,
				States = Item.MiscStateIn(),
				IsLegend = true,
				ParentID = Item.ID
			}
		);
		Instance.EquipState.gameObject.SetActive( true );
	}

	/// <summary>
	/// Setting ImgTarget's color to clear makes the last texture invisible after the panel closes.
	/// </summary>
	public void CloseDialog() {
		GOPanel.SetActive(false);
		ImgTarget.color = Color.clear;
	}
}
public class EndpointManager : Singleton<EndpointManager> {
	public const string ENCRYPT_KEY = "YOUR_ENCRYPT_KEY";

	/// <summary>
	/// When offline or without platform login, skips the server and still reports true, so callers
	/// go on as if the score were sent. Otherwise it sends the score with a comma-separated tag
	/// (user ID, job ID, name, "F" plus floor, "D" plus dungeon type; floor 12 gives an F12 field)
	/// and the corpse JSON, and relays the server result through AsyncManager.
	/// </summary>
	public static void UpdateRanking( string OpenKey, string Category, double Score, StoredCorpseData Detail, UnityAction<bool> OnEnd ) {
		if ( !DeployManager.HasInternet ) {
			AsyncManager.RunBoolReturn ( OnEnd, true );
			return;
		}
		if ( !UserData.IsEnablePlatformLogin() ) {
			AsyncManager.RunBoolReturn ( OnEnd, true );
			return;
		}

		GameServerHelper.UpdateScore ( Category, OpenKey, UserData.UserID, Score, S.F ( "score,{0},{1},{2},F{3},D{4}", UserData.UserID, Detail.Battler.JobID, Detail.Battler.ByName, Detail.CurrentFloor.ToString(), Detail.Battler.ThisDungeonTypes.ToString() ), Detail.StoredJson (), ( bool t ) => {
			AsyncManager.RunBoolReturn ( OnEnd, t );
		} );
	}

	/// <summary>
	/// Same guards and tag as UpdateRanking, but sent through GameServerHelper.PostScore instead of
	/// UpdateScore.
	/// </summary>
	public static void PostRanking( string OpenKey, string Category, double Score, StoredCorpseData Detail, UnityAction<bool> OnEnd ) {
		if ( !DeployManager.HasInternet ) {
			AsyncManager.RunBoolReturn ( OnEnd, true );
			return;
		}
		if ( !UserData.IsEnablePlatformLogin() ) {
			AsyncManager.RunBoolReturn ( OnEnd, true );
			return;
		}

		GameServerHelper.PostScore ( Category, OpenKey, UserData.UserID, Score, S.F ( "score,{0},{1},{2},F{3},D{4}", UserData.UserID, Detail.Battler.JobID, Detail.Battler.ByName, Detail.CurrentFloor.ToString(), Detail.Battler.ThisDungeonTypes.ToString() ), Detail.StoredJson (), ( bool t ) => {
			AsyncManager.RunBoolReturn ( OnEnd, t );
		} );
	}

	/// <summary>
	/// Plain-score variant: Detail is passed as given, and the tag holds only the user ID and
	/// Category, as in score,&lt;user&gt;,&lt;category&gt;.
	/// </summary>
	public static void PostScore( string OpenKey, string Category, double Score, string Detail, UnityAction<bool> OnEnd ) {
		if ( !DeployManager.HasInternet ) {
			AsyncManager.RunBoolReturn ( OnEnd, true );
			return;
		}
		if ( !UserData.IsEnablePlatformLogin() ) {
			AsyncManager.RunBoolReturn ( OnEnd, true );
			return;
		}

		GameServerHelper.PostScore ( Category, OpenKey, UserData.UserID, Score, S.F ( "score,{0},{1}", UserData.UserID, Category ), Detail, ( bool t ) => {
			AsyncManager.RunBoolReturn ( OnEnd, t );
		} );
	}

	//================================ Ranking

	public static void GetRankingList( string Category,UnityAction <bool, List<StoredScoreData> > OnEnd ) {
		//取得できなくても見せる
		if ( !DeployManager.HasInternet ) {
			// Unlike the posting methods, offline here reports failure with a null list, so
			// callers must accept a null list.
			OnEnd ( false, null );
			return;
		}
		// The two int values in the server callback are dropped; only the success flag and the
		// list reach OnEnd.
		GameServerHelper.GetScoreHigh ( Category, 50, 50, ( bool t, int m, int n, List < StoredScoreData > res ) => {
			OnEnd ( t, res );
		} );
	}

	public static void GetRankingRand( string Category,UnityAction <bool, List<StoredScoreData> > OnEnd ) {
		//取得できなくても見せる
		if ( !DeployManager.HasInternet ) {
			OnEnd ( false, null );
			return;
		}
		// Same as GetRankingList, but the list comes from GameServerHelper.GetScoreRand.
		GameServerHelper.GetScoreRand ( Category, 50, 50, ( bool t, int m, int n, List < StoredScoreData > res ) => {
			OnEnd ( t, res );
		} );
	}

	public static void GetRankingRandRange( string Category, int valmin, int valmax, int max, int num, UnityAction <bool, int, int, List<StoredScoreData> > OnEnd ) {
		//取得できなくても見せる
		if ( !DeployManager.HasInternet ) {
			OnEnd ( false, 0, 0, null );
			return;
		}
		// Passes the value range and counts straight through and, unlike the other ranking
		// getters, relays the two ints returned by the server.
		GameServerHelper.GetScoreRange ( Category, valmin, valmax, max, num, ( bool t, int m, int n, List < StoredScoreData > res ) => {
			OnEnd ( t, m, n, res );
		} );
	}

	//================================ Purchase

	public static void PostPurchaseStep( string ItemID, string ReceiptID, string Status, double Price, double Amount, UnityAction<bool,string> OnEnd ) {
	}

	public static void PostPurchaseStep( string OpenKey, string ItemID, string ReceiptID, string ServerReceiptID, string Status, double Price, double Amount, string receiptDetail, UnityAction<bool> OnEnd ) {
		// Sends ServerReceiptID, receiptDetail and Amount to GameServerHelper.PostPurchase and
		// relays its result through AsyncManager.
		GameServerHelper.PostPurchase ( ServerReceiptID, receiptDetail, Amount, ( bool t ) => {
			AsyncManager.RunBoolReturn ( OnEnd, t );
		} );
	}

	public static void GetPurchaseTotal( UnityAction<bool,double> OnEnd ) {
		// Has no internet guard, unlike the ranking and gift calls, and calls OnEnd directly from
		// the server callback rather than through AsyncManager.
		GameServerHelper.GetPurchase ( UserData.UserID, ( bool t, double val ) => {
			OnEnd ( t, val );
		} );
	}

	//================================ GiftsManager

	public static void GetGift( UnityAction<bool,List<StoredScoreData>> OnEnd ) {
		if ( !DeployManager.HasInternet ) {
			OnEnd ( false, null );
			return;
		}
		// Gifts are read as the user's own score entries in the "Gift" category.
		GameServerHelper.GetScoreSelf ( "Gift", 50, 50, ( bool t, int m, int n, List < StoredScoreData > data) => {
			OnEnd ( t, data );
		} );
	}
}
public class EquipDetailManager : MonoBehaviour {
	public GridParamRowManager Rows;
	public UnityEngine.UI.Image ImgIcon;

	/// <summary>
	/// When an icon image is present, an empty DispImage makes the icon transparent instead of
	/// leaving the previous sprite visible; a missing ImgIcon or Rows is skipped.
	/// </summary>
	public void SetData( StoredEquipData equip ) {
		if ( ImgIcon != null &&  !string.IsNullOrEmpty(equip.DispImage) ) {
			TextureManager.SetSpriteImage ( ImgIcon, "IconAtlas", equip.DispImage );
		}else if(ImgIcon != null &&  string.IsNullOrEmpty(equip.DispImage)){
		    ImgIcon.color = Color.clear;
		}
		if ( Rows != null ) {
			Rows.SetListForItem ( equip );
		}
	}

	public void SetCurseData( PossItems Curses ) {
		if ( Rows != null ) {
			Rows.SetListForCurse ( Curses );
		}
	}
}
public class EscKeyManager : Singleton<EscKeyManager> {
	/// <summary>
	/// The newest registration sits first, because AddChildren inserts at index 0.
	/// </summary>
	List<EscKeyChild> KeyChildren = new List<EscKeyChild>();

	void Update(){
		// On Escape, only the first active child in the list acts, so the most recently added
		// active one wins. activeSelf checks only the object's own flag, so a child under an
		// inactive parent still counts.
		if ( Input.GetKeyDown ( KeyCode.Escape ) ) {
			foreach( EscKeyChild item in KeyChildren ) {
				if ( item.gameObject.activeSelf ) {
					item.DoAction();
					break;
				}
			}
		}
	}

	public void AddChildren( EscKeyChild obj ) {
		// A duplicate add is ignored, so re-adding keeps the object's old position instead of
		// moving it to the front.
		if ( !KeyChildren.Contains ( obj ) ) {
			KeyChildren.Insert ( 0, obj );
		}
	}
	public void RemoveChildren( EscKeyChild obj ) {
		if ( KeyChildren.Contains ( obj ) ) {
			KeyChildren.Remove ( obj );
		}
	}
}
public class FadeManager : Singleton<FadeManager> {
	#region FadeManagement
	public UnityEngine.UI.Image ImgFade;
	/// <summary>
	/// Color used by SetAlpha; CloseFade sets it to its fade color and OpenFade leaves it
	/// unchanged.
	/// </summary>
	public Color TargetColor;
	/// <summary>
	/// Fades to black over 0.3 s, runs OnBlacked while the screen is covered, waits 0.1 s, then
	/// fades back out over 0.3 s before OnEnd; either callback may be null.
	/// </summary>
	public static void BlackFadeInOut( UnityAction OnBlacked = null, UnityAction OnEnd = null ) {
		OpenFade ( 0.3f, Color.black, () => {
			if ( OnBlacked != null ) {
				OnBlacked();
			}
			AsyncManager.AddDelayedAction ( 0.1f, () => {
				CloseFade ( 0.3f, Color.black, () => {
					AsyncManager.RunReturn ( OnEnd );
				});
			});
		} );
	}

	public static void OpenFade( float time, Color clrfade, UnityAction OnEnd ) {

		//クリアそのままから始めないとオブジェクトが終了後でず
		Instance.ImgFade.color = new Color ( 0, 0, 0, 0 );
		Instance.ImgFade.gameObject.SetActive ( true );

		// Tweens linearly from transparent to clrfade, then SetAlpha(1) recolors the image with
		// TargetColor, so the color left on screen has TargetColor's RGB rather than clrfade's.
		Instance.ImgFade.DOColor ( clrfade, time ).SetEase ( Ease.Linear ).OnComplete ( () => {
			Instance.SetAlpha( 1 );
			AsyncManager.RunReturn ( OnEnd );
		} );
	}

	public static void CloseFade( float time, Color clrfade, UnityAction OnEnd ) {
		Instance.TargetColor = clrfade;
		// clrfade is a struct copy, so forcing its alpha to 1 here leaves TargetColor with the
		// caller's alpha until SetAlpha runs.
		clrfade.a = 1;

		Instance.ImgFade.color = clrfade;
		Instance.ImgFade.gameObject.SetActive ( true );

		// Tweens from full opacity to transparent, then hides the image so the fade object no
		// longer covers the screen.
		Instance.ImgFade.DOColor ( new Color ( 0, 0, 0, 0 ), time ).SetEase ( Ease.Linear ).OnComplete ( () => {
			Instance.SetAlpha( 0 );
			Instance.ImgFade.gameObject.SetActive ( false );
			AsyncManager.RunReturn ( OnEnd );
		} );
	}

	private void SetAlpha( float a ) {
		TargetColor.a = a;
		Instance.ImgFade.color = TargetColor;
	}
	#endregion
}
public class LoadingManager : Singleton<LoadingManager> {
    public GameObject GOPanel;
    public UnityEngine.UI.Slider SliderPercent;
    public UnityEngine.UI.Text LblPercent;

    public static void OpenLoading()
    {
        SetPercent(0f);
        Singleton<LoadingManager>.Instance.GOPanel.SetActive(true);
    }
    /// <summary>
    /// Shows 100% at once, then after 0.1 s runs OnEnd before hiding the panel, so OnEnd still runs
    /// while the overlay is up.
    /// </summary>
    public static void CloseLoading(UnityAction OnEnd = null)
    {
        SetPercent(1f);

        AsyncManager.AddDelayedAction(0.1f, () =>
        {
            AsyncManager.RunReturn(OnEnd);
            Singleton<LoadingManager>.Instance.GOPanel.SetActive(false);
        });
    }

    /// <summary>
    /// value is a fraction; the label format multiplies it by 100, so 0.456 shows 45.60%.
    /// </summary>
    public static void SetPercent(float value)
    {
        Singleton<LoadingManager>.Instance.SliderPercent.value = value;
        Singleton<LoadingManager>.Instance.LblPercent.text = value.ToString("0.00%");
    }
}
public class MainVersusManager : MonoBehaviour {
	public string BodyComment = string.Empty;

	[Header("Visual")]
	public UnityEngine.UI.RawImage ImgSword;
	public UnityEngine.UI.Text LblParam, LblResult;
	public string BodyShareText;

	[Header("Comments")]
	public UnityEngine.UI.Button BtnSetComment;
	public GameObject GOComment;
	public UnityEngine.UI.InputField IPFComment;


	#region behaviorsAndstatic

	/// <summary>
	/// A win needs the player alive and the enemy dead. A double knockout counts as finished but
	/// not won, so the result shows red.
	/// </summary>
	public static bool VersusBattleWin() {
		return !ControllerMain.CurrentChara.CharaBattler.IsDead() && ControllerMain.CurrentChara.CurrentEnemyBattler.IsDead();
	}
	public static bool VersusBattleIsFinish() {
		return ControllerMain.CurrentChara.CharaBattler.IsDead() || ControllerMain.CurrentChara.CurrentEnemyBattler.IsDead();
	}
	public static Color VersusBattleResultColor() {
		return VersusBattleWin() ? Color.white : Color.red;
	}

	private void OnEnable() {
		OpenVersusPanel();
	}
	public void OpenVersusPanel() {
	}

	public void OnClickOpenLog() {
		Singleton<ControllerMain>.Instance.OpenBattleLog();
	}

	/// <summary>
	/// The input field is seeded from BodyComment, and its text is copied back only in
	/// OnClickSetComment.
	/// </summary>
	public void OnClickOpenComment() {
		IPFComment.text = BodyComment;
		GOComment.SetActive(true);
	}
	public void OnClickSetComment() {
		GOComment.SetActive( false );

		BodyComment = IPFComment.text;
	}

	public void OnClickShareResult() {
		WebHelper.ShareIntentScreenshot( BodyShareText );
	}

	public void OnClickReturnToTown() {
		DoReturnToTown ();
	}
	/// <summary>
	/// Fades to black over 1 s, sets ControllerTown.AutoOpenVersusHome, loads the "town" scene,
	/// then starts a 1 s fade back out; the flag is set before LoadScene is called.
	/// </summary>
	private void DoReturnToTown() {
		DebugHelper.L(string.Empty, "DoReturnToTown()");
		FadeManager.OpenFade ( 1f, Color.black, () => {
			ControllerTown.AutoOpenVersusHome = true;
			UnityEngine.SceneManagement.SceneManager.LoadScene ( "town" );
			FadeManager.CloseFade ( 1f, Color.black, () => {
			} );
		} );
	}
	#endregion
}
public class NewsDataManager : Singleton<NewsDataManager> {
    public static List<ExMasterData> StockedNewsList = new List<ExMasterData> ();

	public static void Init( System.Action<bool> OnEnd ) {
		StockedNewsList = new List<ExMasterData> ();
	}

	/// <summary>
	/// True when any stocked item has this ID.
	/// </summary>
	private static bool CheckStockedNewsExist( string nid ) {
		return StockedNewsList.Where ( news => news.ID == nid ).Count () > 0;
	}

	public static ExMasterData GetRecenetNews() {
		return null;
	}

	//======================== newsinmain
	public static void ReadTargetNews( RSSNews news ) {
		UserData.ViewNews(news.PostDate);
	}
	/// <summary>
	/// Builds one key per news item; an ID of 42 gives NewsRead-42.
	/// </summary>
	public static string NewsReadFreeValueKey( ExMasterData news ) {
		return "NewsRead-" + news.ID;
	}
}
public class NewsHeadlineManager : Singleton<NewsHeadlineManager> {
	public List<RSSNews> StockedNews = new List<RSSNews> ();

	/// <summary>
	/// Upper bound on how many feed items one load examines.
	/// </summary>
	public const int NEWS_COUNT_MAX = 9;

	/// <summary>
	/// Returns the earliest-dated stocked item newer than the date stored under "RecentNews", or
	/// null when none is newer.
	/// </summary>
	public RSSNews GetRecentNews() {
		RSSNews res = StockedNews.Where ( n => n.PostDate > UserData.PossDate ( "RecentNews" ) ).OrderBy ( n => n.PostDate ).FirstOrDefault ();
		if ( res != null ) {
			return res;
		}
		return null;
	}

	public void LoadNews(UnityAction<bool> OnEnd) {
        StartCoroutine(_LoadNews(OnEnd));
	}
    /// <summary>
    /// Coroutine: shows loading, downloads the feed from the localized URL and appends parsed items
    /// to StockedNews, yielding a frame after each. StockedNews is not cleared, so repeated loads
    /// add to it. Every exit path closes loading and reports through OnEnd.
    /// </summary>
    IEnumerator _LoadNews(UnityAction<bool> OnEnd)
    {
        LoadingManager.OpenLoading();
        using (WWW w = new WWW(L.S("URL_NEWS_HEADLINE_RSS")))
        {
            // 非同期通信開始
            // 非同期通信の終了待ち
            yield return w;
            if (string.IsNullOrEmpty(w.error))
            {
                List<RowDataBase> data = new List<RowDataBase>();
                // XML解析
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities that
                // the downloaded XML refers to.
                xmlDoc.XmlResolver = null;
                try {
                    xmlDoc.LoadXml(w.text);
                } catch (XmlException) {
                    // A feed that is not XML ends as a failed download.
                    LoadingManager.CloseLoading();
                    AsyncManager.RunBoolReturn(OnEnd, false);
                    yield break;
                }
					for (int i = 0; i < NEWS_COUNT_MAX; i++ ) {
						// Stops early when the feed has fewer than nine items. A skipped item
						// still uses up its index, so only the first nine items are examined.
						if ( i >= xmlDoc.SelectNodes("rss/channel/item").Count ) {
							break;
						}

					XmlNode node = xmlDoc.SelectNodes("rss/channel/item").Item(i);
					// An item without a title, link or date is skipped.
					if (node.SelectSingleNode("title") == null || node.SelectSingleNode("link") == null || node.SelectSingleNode("pubDate") == null)
						continue;
					StockedNews.Add(new RSSNews()
					{
						Title = node.SelectSingleNode("title").InnerText,
						TargetURL = node.SelectSingleNode("link").InnerText,
						pubDate = node.SelectSingleNode("pubDate").InnerText
					});
					// Waits a frame after each added item, spreading the work across frames.
					yield return null;
				}
		
				LoadingManager.CloseLoading();
				AsyncManager.RunBoolReturn(OnEnd, true);
			}
			else
			{
		
				LoadingManager.CloseLoading();
				//NGのとき何もしない。
				AsyncManager.RunBoolReturn(OnEnd, false);
			}
		}
    }

}
