/*
 * Drives the town scene: Start shows the loading screen and checks the deployment state when
 * online, then PrepareTown opens the first panel and starts a chain of entry dialogs in which each
 * step calls the next one from its dialog callback (news, season-event news, gifts one at a time,
 * mission rewards one at a time, a purchase prompt, then AfterAllTownInit). The TakeGift field is
 * carried through that chain so that a single server save can follow it. The remaining public
 * methods are UI handlers. They fade and switch Rotater panels, buy items with soulstones, or save
 * to the server before leaving the scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

/// <summary>
/// Static members reach the live instance through Singleton&lt;ControllerTown&gt;.Instance. Both
/// OnOpenReceiveItem overloads check that instance for null, so they do nothing when no town is
/// loaded.
/// </summary>
public class ControllerTown : Singleton<ControllerTown> {

	[Header("Visuals")]
	public PanelRotater Rotater;
	/// <summary>
	/// PrepareTown calls SetImage once on each entry; a null list is skipped.
	/// </summary>
	public List<LoadIconByAssetBundle> IconsSet;
	public SelectCharaListManager CharaList;
	public CharaCreationManager Creation;
	public Text LblBestScore;
	public Button BtnUnityAds;
	public Button BtnSeasonEvent;
	public Button BtnVersus;
	public Text LblBtnSeasonEvent;
	public Button BtnExit;

	[Header("For Menus")]
	public Text LblCostBuyAmulet;
	public Text LblCostBuyFood;
	public GameObject GOGrandMenu;
	/// <summary>
	/// Parent of the season-event button that PrepareTown loads from an asset bundle. The button is
	/// placed as the first child, ahead of the existing menu entries.
	/// </summary>
	public Transform TFGrandMenu;

	[Header("Purchass Amulet")]
	public PurchaseInGameItemManager BuyInGameManager;
	/// <summary>
	/// These labels and ImgAmulet are shared by the amulet and food purchase results, both shown on
	/// panel 3.
	/// </summary>
	public Text LblTitleBuyAmulet;
	public Text LblNameBuyAmulet;
	public Image ImgAmulet;
	public Text LblCooldownBuyAmulet;
	public Text LblBodyBuyAmulet;

	[Header("Dict")]
	public Text LblTitleDict;
	public DictListManager ListDicts;

	[Header("Ranking")]
	public SelectCharaListManager RankList;
	public Dropdown DDRankingJobs;

	[Header("Season Event")]
	public GameObject PlaceForSeasonPrefab;
	public Text LblSeasonPoint;

	[Header("Missions")]
	public TownMissionManager MissionManager;

	[Header("News")]
	public GameObject GONewsList;

	[Header("Statistics")]
	public CharaAnalyticsListManager Statics;

	[Header("Receive")]
	public ReceiveDialogManager ReceiveDlg;

	/// <summary>
	/// Set by OpenGifts and OpenMissionRewards during the entry chain and cleared by
	/// AfterAllTownInit, which then runs one SaveServerAll. When both the gift list and the dealing
	/// mission list are empty, it stays false and no upload happens.
	/// </summary>
	private bool TakeGift = false;

	/// <summary>
	/// 始まり
	/// </summary>
	void Start () {
		// Loading stays open until PrepareTown finishes. If LoadPlayable reports a new version or
		// maintenance, the town is never prepared; CloseForNotPlayable is called with the error
		// text instead.
		LoadingManager.OpenLoading();

		if (DeployManager.HasInternet) {
			// LoadPlayable takes four callbacks: the first prepares the town, the second shows the
			// new-version error, and the last two both show the maintenance error. Offline play
			// skips this check and prepares the town directly.
			Singleton<DeployManager>.Instance.LoadPlayable (() => PrepareTown(), () => {
                DeployManager.CloseForNotPlayable(L.S("TEXT_ERROR_NEW_VERSION"));
            }, () => {
                DeployManager.CloseForNotPlayable(L.S("TEXT_ERROR_UNDER_MAINTENANCE"));
            }, () => {
                DeployManager.CloseForNotPlayable(L.S("TEXT_ERROR_UNDER_MAINTENANCE"));
            });
		}
		else PrepareTown();
	}

    void PrepareTown() {
        // The static flag survives scene loads. It is read once here and then reset, so the next
        // town load opens the character list instead of panel 12, the panel OpenVersusHome also
        // opens.
        if(AutoOpenVersusHome) Rotater.OpenPanel(12);
        else OpenSelectChara();

        AutoOpenVersusHome = false;

        AudioManager.PlayBGM ("town");
		// The leading newline is part of the label text.
		LblBestScore.text = "\n" + UserData.FreeVal ("BestScore").ToString ();

        // Returns once the first dialog is open, or after running the whole chain when no step
        // needs a dialog. Later steps run from dialog callbacks, so the lines below execute before
        // they do.
        OpenAchivePopup();

        // Forces a garbage collection and unloads assets that nothing references any more.
        System.GC.Collect();
        UnityEngine.Resources.UnloadUnusedAssets();

        // When CurrentSeasonEvent returns null, no season button is added.
        ExMasterData evt = ExMasterData.CurrentSeasonEvent();

        if (evt != null) {
            DebugHelper.L(evt.DispName + " " +evt.StartAt + "～" + evt.EndAt, "CurrentSeasonEvent = ");

            // The prefab name is built from the event ID; an event whose ID is 7 loads
            // BtnSeason-7. The button is only added when the load succeeds and the prefab is
            // non-null.
            AssetBundleManager.GetAsset<GameObject>("prefab", "BtnSeason-" + evt.ID, (t, prefab) => {
                if (t && prefab != null) {
                    GameObject button = GOHelper.AddUnpooledUI(prefab, TFGrandMenu);
                    button.transform.SetAsFirstSibling();
                }
            });
        }

		if (IconsSet != null) {
			IconsSet.ForEach (i => i.SetImage ());
		}

        // The auto backup is taken after the town is prepared and before loading closes.
        Singleton<UserData>.Instance.PutAutoBackup();

		LoadingManager.CloseLoading();
		// The exit button is activated as the last step of preparation.
		BtnExit.gameObject.SetActive(true);
	}

	/// <summary>
	/// Public entry into the startup chain; it begins at the news step.
	/// </summary>
	public void OpenAchivePopup() {
		OpenNews();
	}

    /// <summary>
    /// 最新ニュースを開きます
    /// </summary>
    void OpenNews() {
        // The same ChallengedCount test recurs in OpenGifts. A player whose count is zero or less
        // therefore sees only the season news and mission rewards in the chain, and
        // RecommendPurchase also skips them because it needs a count above 5.
        if (UserData.FreeVal("ChallengedCount") <= 0) {
            OpenSeasonEventNews();
            return;
        }

        RSSNews recent = Singleton<NewsHeadlineManager>.Instance.GetRecentNews();
        if (recent == null) {
            OpenSeasonEventNews();
            return;
        }

        // The news is passed to ReadTargetNews before its dialog opens. The dialog callback
        // re-enters OpenNews, so news dialogs repeat until GetRecentNews returns null, and then
        // the chain moves on to season news.
        NewsDataManager.ReadTargetNews(recent);

        OpenOneNews(recent, false);
    }

    /// <summary>
    /// With IsOneOnly true, the dialog stands alone and does not continue the startup chain. With
    /// false, as OpenNews passes, closing the dialog with either button calls OpenNews again.
    /// </summary>
    public void OpenOneNews(RSSNews news, bool IsOneOnly = false) {
        ConfirmManager.OpenDialog(news.Title, L.S("WORD_OPEN_URL"), L.S("WORD_CANCEL"), (t) => {
            if (t) WebHelper.OpenURL(news.TargetURL);
            if (IsOneOnly != true) OpenNews();
        });
    }

    /// <summary>
    /// 現在のニュースを開きます
    /// </summary>
    void OpenSeasonEventNews() {
        ExMasterData evt = ExMasterData.CurrentSeasonEvent();
        // The SeasonNews-<ID> key lets each event's news dialog appear once. It is written before
        // the dialog opens, so it is recorded whatever happens inside the dialog. Both branches
        // continue to OpenGifts.
        if (evt != null && !UserData.HasStrKey("SeasonNews-" + evt.ID)) {
            UserData.SetStrKey("SeasonNews-" + evt.ID);
            PrefabDialogManager.OpenDialog("NewsPrefab-" + evt.ID, () => OpenGifts());
        }
        else OpenGifts();
    }

    /// <summary>
    /// プレゼントを開きます
    /// </summary>
    void OpenGifts() {
        // TakeGift is set when a gift or mission reward is granted. AfterAllTownInit reads it
        // to decide whether one server upload is needed for the whole entry sequence.
        if (UserData.FreeVal("ChallengedCount") <= 0) {
            OpenMissionRewards();
            return;
        }

        // A null gift list and an empty gift list both skip straight to mission rewards.
        if (Singleton<UserData>.Instance.Gifts == null) {
            OpenMissionRewards();
            return;
        }

        if (Singleton<UserData>.Instance.Gifts.Count <= 0) {
            OpenMissionRewards();
            return;
        }

        TakeGift = true;

        // Gifts are taken one per call, from the front of the list. After each receive dialog
        // closes, OpenGifts runs again, so three pending gifts mean three dialogs before mission
        // rewards.
        var gift = Singleton<UserData>.Instance.Gifts.FirstOrDefault();

        // The Gift-<openkey> key records this gift as opened. The gift is removed from the
        // in-memory list before its contents are applied and saved, so each recursive call sees
        // one gift fewer.
        UserData.SetStrKey("Gift-" + gift.openkey);
        Singleton<UserData>.Instance.Gifts.Remove(gift);

        UserData.TakeGiftContents(gift);
        UserData.SaveData();

        //表示内容を更新
        LblHeaderSoulstone.SetValues();

        // The OnEnd callback is what keeps the chain going; no animation is used here.
        OnOpenReceiveItem(gift.GiftName(), gift.GiftIcon(), false, () => OpenGifts());
    }

    void OpenMissionRewards() {

        // Only the first entry of Dealing is handled per call: after granting it and opening its
        // dialogs, the method returns, and the dialog callback re-enters OpenMissionRewards, which
        // reads Dealing again. An ID with no master entry is skipped and the next one is tried.
        // Once the loop finishes without granting anything, the chain moves on to
        // RecommendPurchase.
        foreach(string d in UserData.ThisData.Missions.Dealing) {
            TakeGift = true;
            ExMasterData mission = Masters.GetByID(d);
            if (mission == null) continue;

            UserData.TakeMissionGiftContents(mission);
            UserData.ThisData.Missions.AfterDeal(mission);
            // Saved immediately, before any dialog is shown.
            UserData.SaveDataImmediately();

            //表示内容を更新
            LblHeaderSoulstone.SetValues();

            // Each reward produces two dialogs: a text alert describing the mission and its
            // reward, then the receive dialog, whose close continues the loop.
            DialogManager.OpenDialog(L.S("TEXT_ALERT_RECEIVE_MISSION_REWARD", mission.DispDesc, mission.NewRewardBody()), L.S("WORD_CLOSE"), () => {
                OnOpenReceiveItem(mission, false, () => {
                    OpenMissionRewards();
                });
            });
            return;
        }

        RecommendPurchase();
    }

    void RecommendPurchase() {
        // Shown at most once (the PurchaseRecommend key), on mobile only, and only when
        // ChallengedCount is a multiple of 4 above 5. Counts of 8, 12 and 16 qualify; 4 fails the
        // above-5 test and 10 fails the multiple-of-4 test. The chain continues to
        // ReceiveSeasonRewardsByAuto right away, without waiting for these dialogs.
        if (!UserData.HasStrKey("PurchaseRecommend") && (UserData.FreeVal("ChallengedCount") % 4) == 0 && UserData.FreeVal("ChallengedCount") > 5 && DeployManager.IsMobile) {
            UserData.SetStrKey("PurchaseRecommend");
            // Choosing the first button (WORD_I_DONT_KNOW) yields true and leads to a second
            // dialog; its OK opens the soulstone purchase panel.
            ConfirmManager.OpenDialog(L.S("TEXT_ALERT_BUY_REMOVE_ADS"), L.S("WORD_I_DONT_KNOW"), L.S("WORD_I_KNOW"), (t) => {
                if (t) {
                    ConfirmManager.OpenDialog(L.S("TEXT_ALERT_BUY_REMOVE_ADS2"), "OK", L.S("WORD_CANCEL"), (t2) => {
                        if (t2) {
                            OnClickOpenPurchaseStone();
                        }
                    });
                }
            });
        }
        ReceiveSeasonRewardsByAuto();
    }

    /// <summary>
    /// Forwards straight to AfterAllTownInit.
    /// </summary>
    public void ReceiveSeasonRewardsByAuto() {
        AfterAllTownInit();
    }

    /// <summary>
    /// あれやこれやが終わった
    /// </summary>
    void AfterAllTownInit() {
        // One server upload covers everything granted during the chain. The flag is cleared first,
        // so a repeated call does not save twice.
        if (TakeGift) {
            TakeGift = false;
            LoadingManager.OpenLoading();
            UserData.SaveServerAll(t => {
                LoadingManager.CloseLoading();
            });
        }
    }

	/// <summary>
	/// キャラリストを開きます
	/// </summary>
	public void OpenSelectChara() {

		// The menu-return handlers all go through here, which refreshes both the character list
		// and the ad button.
		Rotater.OpenPanel(0);

		CharaList.SetListForSelect ();

        SetVisibleUnityAds();
	}

    /// <summary>
    /// 広告ボタンの表示切替
    /// </summary>
    public void SetVisibleUnityAds() {
        BtnUnityAds.gameObject.SetActive(IsVisibleUnityAds());
    }

    /// <summary>
    /// 表示するかどうか
    /// </summary>
    bool IsVisibleUnityAds() {
        // The ad button shows only when an ad is ready and server time has passed the OpenAds
        // date. Each finished ad or bonus chest pushes that date UnityAdsReloadSec seconds ahead:
        // with 3600, a chest opened at time T hides the button until T plus one hour.
        if (Advertisement.IsReady() && DeployManager.ServerTime > UserData.PossDate("OpenAds")) {
            return true;
        }
        else return false;
    }

    /// <summary>
    /// 広告ボタン
    /// </summary>
    public void OnClickUnityAds() {

        // 広告が利用できるか確認する
        if (Advertisement.IsReady()) {
            // The reward is granted only from resultCallback on ShowResult.Finished. A skipped or
            // failed ad gives nothing and leaves the cooldown untouched.
            ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_ADS_BONUS_CHEST")+ "\n" + L.S("TEXT_ALERT_BONUS_CHEST"), L.S("WORD_OK"), L.S("WORD_CANCEL"), (t) => {
                if (t) {
                    var options = new ShowOptions();
                    options.resultCallback = (ShowResult res) => {
                        if (res == ShowResult.Finished) {
                            // 終了したらボーナス1個プレゼント
                            var gift = ExMasterData.GetRandomAdsGift();
                            UserData.TakeMissionGiftContents(gift);

                            ControllerTown.OnOpenReceiveItem(gift, true);

                            UserData.ResetTempPayingSoulstone();
                            //表示内容を更新
                            LblHeaderSoulstone.SetValues();

                            // The cooldown is measured from server time and saved immediately.
                            UserData.SetPossDate("OpenAds", DeployManager.ServerTime.AddSeconds(Masters.Values.UnityAdsReloadSec));
                            UserData.SaveDataImmediately();

                            SetVisibleUnityAds();
                        }
                   };
                    Advertisement.Show(null, options);
                }
            });
        }
        else {
            DialogManager.OpenDialog(L.S("TEXT_ALERT_FAILED_TO_UNITY_ADS"), L.S("WORD_CLOSE"), null);
        }

    }

    /// <summary>
    /// ガチャを開く
    /// </summary>
    public void OnClickBonusChest() {
        // Free chest uses are spent first. The confirm text shows the count before and after, for
        // example 3→2 followed by a red (-1). LoseFreeChestPoss runs only on confirm, after the
        // chest has been opened.
        if(UserData.EnoughFreeChestPoss() == true) {
            ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_OPEN_BONUS_CHEST") + "\n" + L.S("TEXT_ALERT_BONUS_CHEST") + "\n" +S.F("{0}: {1}→{2}{3}", L.S("WORD_CONSUMABLE_FREE_CHEST"), UserData.NumFreeChestPoss().ToString(), (UserData.NumFreeChestPoss() - 1).ToString(), L.CL("(-1)","F00")), L.S("WORD_OK"), L.S("WORD_CANCEL"), (t) => {
                if (t) {
                    DoOpenBonusChest();
                    UserData.LoseFreeChestPoss();
                }

                LblHeaderSoulstone.SetValues();
            });
        }
        else {
            // Without free uses, the shard cost is first staged with SetTemp(-cost) and the header
            // is refreshed before the confirm dialog. ApplyTemp inside DoOpenBonusChest runs only
            // on confirm, while ResetTemp runs after both confirm and cancel.
            if (!UserData.ThisData.GoldenShard.Enough(Masters.Values.BonusChestCost)) {
                DialogManager.OpenDialog(L.S("TEXT_NOT_ENOUGH_SHARDS") + "\n" + L.S("TEXT_ALERT_BONUS_CHEST"), L.S("WORD_CLOSE"), null);
                return;
            }

            UserData.ThisData.GoldenShard.SetTemp(-Masters.Values.BonusChestCost);
            LblHeaderSoulstone.SetValues();

            ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_OPEN_BONUS_CHEST") + "\n" + L.S("TEXT_ALERT_BONUS_CHEST"), L.S("WORD_PURCHASE"), L.S("WORD_CANCEL"), (t) => {
                if (t) {
                    DoOpenBonusChest();
                }

                UserData.ThisData.GoldenShard.ResetTemp();

                LblHeaderSoulstone.SetValues();
            });
        }
    }

    /// <summary>
    /// Shared by the free and shard paths. It grants a random entry from the same pool as the ad
    /// reward and also restarts the ad cooldown, so the final SetVisibleUnityAds hides the ad
    /// button while the cooldown runs.
    /// </summary>
    void DoOpenBonusChest() {

        UserData.ThisData.GoldenShard.ApplyTemp();
        LblHeaderSoulstone.SetValues();

        AudioManager.PlaySE("gold");

        var gift = ExMasterData.GetRandomAdsGift();
        UserData.TakeMissionGiftContents(gift);

        ControllerTown.OnOpenReceiveItem(gift, true);

        UserData.ResetTempPayingSoulstone();
        //表示内容を更新
        LblHeaderSoulstone.SetValues();

        // Posts the chest result to the game server, tagged with the gift ID.
        GameServerHelper.PostLog("BonusChest", gift.ID);

        UserData.SetPossDate("OpenAds", DeployManager.ServerTime.AddSeconds(Masters.Values.UnityAdsReloadSec));
        UserData.SaveDataImmediately();

        SetVisibleUnityAds();
    }

    /// <summary>
    /// ラボ画面を開きます
    /// </summary>
    public void OnClickLab () {
		
		// Panel indices are Rotater positions. The switch happens inside the fade callback, while
		// the screen is black.
		FadeManager.BlackFadeInOut (() => {
			Rotater.OpenPanel (9);	
		});
	}

	/// <summary>
	/// シーズンイベント画面を開きます
	/// </summary>
	public void OnClickSeasonEvent () {
        // Checked before fading, so no fade runs when there is no current event.
        ExMasterData eve = ExMasterData.CurrentSeasonEvent();
        if (eve == null) {
            DialogManager.OpenDialog(L.S("TEXT_ALERT_NO_SEASON"), L.S("WORD_CLOSE"), null);
            return;
        }

		FadeManager.BlackFadeInOut (() => {
			Rotater.OpenPanel (8);
            // Points are shown with a suffix, for example 120 pts. The old prefab is removed only
            // after a successful load, so a failed load keeps the previous content.
            LblSeasonPoint.text = UserData.CurrentSeasonPoint(eve).ToString() + " pts";
            AssetBundleManager.GetAsset<GameObject>("prefab", "SeasonMain-" + eve.ID, (t, prefab) => {
                if (t && prefab != null) {
                    GOHelper.RemoveAllChildren(PlaceForSeasonPrefab);
                    GOHelper.AddUnpooledUI(prefab, PlaceForSeasonPrefab.transform);
                }
            });
        });
	}

    public void OnClickOpenSeasonEventDetail() {
        ExMasterData SeasonEvent = ExMasterData.CurrentSeasonEvent();
        WebHelper.OpenURL(SeasonEvent.DescURL);
    }

    /// <summary>
    /// メインメニューを開きます
    /// </summary>
    public void OnClickOpenMenu () {
        // Passes OpenSelectChara as the fade callback; OpenMenu does the same.
        FadeManager.BlackFadeInOut (OpenSelectChara);
	}

	/// <summary>
	/// オプションを開きます
	/// </summary>
	public void OpenOption() {
		OptionDialogManager.OpenDialog ();
	}

	/// <summary>
	/// 実績リストを開きます
	/// </summary>
	public void OpenAchive() {
		FadeManager.BlackFadeInOut(()=>{
			Rotater.OpenPanel (5);	
			// Panel 5 is shared by every dictionary view. Only the title and the list contents
			// differ, and whichever handler opens the panel sets both.
			LblTitleDict.text = L.S ("WORD_DICT_ACHIVE");
			ListDicts.OpenAchivements ();
		});
	}

    /// <summary>
    /// 公式WIKIを開きます
    /// </summary>
    public void OpenOfficialWiki() {
        WebHelper.OpenURL(L.S("URL_WIKI"));
    }

    /// <summary>
    /// 公式チャットを開きます
    /// </summary>
    public void OpenOfficialChat() {
        WebHelper.OpenURL(L.S("URL_BBS"));
    }

    /// <summary>
    /// レジェンド辞書を開きます
    /// </summary>
    public void OpenDictLegend() {
		FadeManager.BlackFadeInOut(()=>{
			Rotater.OpenPanel (5);	
			LblTitleDict.text = L.S ("WORD_DICT_LEGENDARY");
			ListDicts.OpenLegendary ();
		});
	}

	/// <summary>
	/// 本編トップに戻る
	/// </summary>
	public void CloseAnyMenu() {
        // ここ挟まないと購入破棄がおかしくなる
        UserData.ResetTempPayingSoulstone();
        //表示内容を更新
        LblHeaderSoulstone.SetValues();

        // Unlike OpenMenu, this resets the temporary soulstone payment before fading.
        FadeManager.BlackFadeInOut (()=>{ OpenSelectChara(); });
	}

	/// <summary>
	/// メインメニューを開きます
	/// </summary>
	public void OpenMenu() {
        FadeManager.BlackFadeInOut (OpenSelectChara);
	}

	/// <summary>
	/// アミュレットを購入して表示
	/// </summary>
	public void OnConfirmPurchaseAmulet() {

		// Checks run in order: enough soulstones for AMULET_PRICE, an amulet left to earn, a
		// non-empty pool, and a non-null pick. Each failure shows a dialog and returns before any
		// payment is applied.
		if (!UserData.EnoughSoulstone (UserData.AMULET_PRICE)) {
			DialogManager.OpenDialog (L.S ("TEXT_NOT_ENOUGH_STONES"), L.S ("WORD_CLOSE"), null);
			return;
		}

        if(Singleton<UserData>.Instance.NoAmuletForEarn()) {
            DialogManager.OpenDialog(L.S("TEXT_NO_EARN_AMULET"), L.S("WORD_CLOSE"), null);
            return;
        }

        //アミュレットを選んでみる
        var amupools = ExMasterData.GetPopableAmuletList(Singleton<UserData>.Instance.GainedAmulet());
        if (amupools.Count <= 0) {
            DialogManager.OpenDialog(L.S("TEXT_NO_EARN_AMULET"), L.S("WORD_CLOSE"), null);
            return;
        }

        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Count-1; with 4 candidates, each has a 1-in-4 chance.
        ExMasterData amulet = amupools[UnityEngine.Random.Range(0, amupools.Count)];
        if(amulet == null) {
            DialogManager.OpenDialog(L.S("TEXT_NO_EARN_AMULET"), L.S("WORD_CLOSE"), null);
            return;
        }

		AudioManager.PlaySE("gold");

        // The cost is committed only after a valid amulet has been chosen.
        UserData.ApplyTempPayingSoulstone();

        //表示内容を更新
        LblHeaderSoulstone.SetValues();

        bool Doubled = false;

        //重複アミュだったら換金して表示する
        if (Singleton<UserData>.Instance.HasAmulet(amulet.ID)) {
            // A duplicate amulet is converted to its SellPrice in soulstones instead of being
            // added; one with SellPrice 50 returns 50 stones after the purchase price has been
            // paid.
            UserData.GainSoulstone(amulet.SellPrice);
            Doubled = true;
        }
        //ドロップしていないアミュなら得て表示する
        else Singleton<UserData>.Instance.AddNewAmulet(amulet.ID);

        // The result is saved before the fade starts.
        UserData.SaveDataImmediately();

        FadeManager.BlackFadeInOut (() => {
			// Panel 3 shows the result; when Doubled is set, the refund line is appended to the
			// title.
			Rotater.OpenPanel (3);	
			LblTitleBuyAmulet.text = L.S("TEXT_GAINED_AMULET_BODY", amulet.DispName);
            TextureManager.SetSpriteImage(ImgAmulet, "IconAtlas", amulet.DispImage, Color.white);
            if(Doubled) {
                LblTitleBuyAmulet.text += L.S("TEXT_GAINED_SAME", amulet.SellPrice.ToString());
                //表示内容を更新
                LblHeaderSoulstone.SetValues();
            }
			//アミュレットの詳細を決める
			LblNameBuyAmulet.text = amulet.DispName;
			LblCooldownBuyAmulet.text = L.S ("WORD_NUMED_TURNS", amulet.Cooldown.ToString());
			LblBodyBuyAmulet.text = amulet.DispDesc;
		});
	}

    /// <summary>
    /// フードを購入して表示
    /// </summary>
    public void OnConfirmPurchaseFood() {
        if (!UserData.EnoughSoulstone(UserData.FOOD_PRICE)) {
            DialogManager.OpenDialog(L.S("TEXT_NOT_ENOUGH_STONES"), L.S("WORD_CLOSE"), null);
            return;
        }

        if (Singleton<UserData>.Instance.NoFoodForEarn()) {
            DialogManager.OpenDialog(L.S("TEXT_NO_EARN_FOOD"), L.S("WORD_CLOSE"), null);
            return;
        }

        //フードを選んでみる
        ExMasterData food = Masters.GetOneByCond("food", f => f.Rarity > 0 && f.AllowPop && !UserData.HasStrKey("Food-" + f.ID), true);
        if (food == null) {
            DialogManager.OpenDialog(L.S("TEXT_NO_EARN_FOOD"), L.S("WORD_CLOSE"), null);
            return;
        }

        AudioManager.PlaySE("gold");

        UserData.ApplyTempPayingSoulstone();

        //表示内容を更新
        LblHeaderSoulstone.SetValues();

        bool Doubled = false;

        //重複フードだったら換金して表示する
        if (Singleton<UserData>.Instance.HasFood(food.ID)) {
            UserData.GainSoulstone(food.SellPrice);
            Doubled = true;
        }
        //持っていないフードなら得て表示する
        else Singleton<UserData>.Instance.AddNewFood(food.ID);

        UserData.SaveDataImmediately();

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(3);
            LblTitleBuyAmulet.text = L.S("TEXT_GAINED_FOOD_BODY", food.DispName);
            // The icon name for food comes from a localized text entry rather than from the food's
            // own data.
            TextureManager.SetSpriteImage(ImgAmulet, "IconAtlas", L.S("WORD_IMAGE_ICON_ALL_CONTRACT"), Color.white);
            if (Doubled) {
                LblTitleBuyAmulet.text += L.S("TEXT_GAINED_SAME", food.SellPrice.ToString());
                //表示内容を更新
                LblHeaderSoulstone.SetValues();
            }
            //フードの詳細を決める
            LblNameBuyAmulet.text = food.DispName;
            LblCooldownBuyAmulet.text = L.S("WORD_NUMED_TURNS", food.Cooldown.ToString());
            LblBodyBuyAmulet.text = food.DispDesc;
        });
    }

    public void OnClickOpenPurchaseAmulet () {

		FadeManager.BlackFadeInOut(()=>{
			Rotater.OpenPanel (1);	
			BuyInGameManager.SetForAmulet ();
		});
	}

    public void OnClickOpenPurchaseFood() {

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(1);
            BuyInGameManager.SetForFood();
        });
    }

    public void OnClickBackToPurchaseInGameItem() {
        // Reopens panel 1 in whichever mode CurrentType holds; any type other than AMULET falls
        // through to the food shop.
        switch(BuyInGameManager.CurrentType) {
            case PurchaseInGameItemManager.PurchaseItemType.AMULET: {
                OnClickOpenPurchaseAmulet();
                break;
            }
            case PurchaseInGameItemManager.PurchaseItemType.FOOD:
            default: {
                OnClickOpenPurchaseFood();
                break;
            }
        }
    }

	public void OnClickOpenPurchaseStone () {

        // Offline players get an alert instead of panel 2.
        if (!DeployManager.HasInternet) {
            LoadingManager.CloseLoading();
            DialogManager.OpenDialog(L.S("TEXT_ALERT_OFFLINE_PURCHASE"), L.S("WORD_CLOSE"), null);
            return;
        }

        FadeManager.BlackFadeInOut (()=>{
			Rotater.OpenPanel (2);	
		});
	}

	public void OnClickOpenCharaCreation() {
        // Refuses when the lab parts are full. Otherwise loading is opened here and not closed in
        // this method.
        if (Singleton<UserData>.Instance.HasFullLabParts()) {
            DialogManager.OpenDialog(L.S("TEXT_ALERT_MAKE_CHARA_LAB_PARTS_MAX"), L.S("WORD_CLOSE"), null);
            return;
        }

        LoadingManager.OpenLoading();

        FadeManager.BlackFadeInOut (()=>{
			Rotater.OpenPanel (4);	
			Creation.SetInit();
		});
	}

	public void OnClickOpenRanking() {

        // The ranking needs both a connection and CanOpenRanking; the second alert embeds
        // RankingOpenTime in its text.
        if (!DeployManager.HasInternet) {
            LoadingManager.CloseLoading();
            DialogManager.OpenDialog(L.S("TEXT_ALERT_OFFLINE_RANKING"), L.S("WORD_CLOSE"), null);
            return;
        }

        if (!DeployManager.CanOpenRanking()) {
            LoadingManager.CloseLoading();
            DialogManager.OpenDialog(L.S("TEXT_ALERT_RANKING_OUT_OF_SPAN", DeployManager.RankingOpenTime()), L.S("WORD_CLOSE"), null);
            return;
        }

        FadeManager.BlackFadeInOut (() => {
			Rotater.OpenPanel (6);	

            //次回いつもの開き方
            OpenRanking();
        });
	}

    void OpenRanking() {
        Singleton<RankingManager>.Instance.OpenRanking();
    }

    /// <summary>
    /// Static, so it can be called without a town reference; it reaches Rotater through the
    /// singleton instance. It checks only the ranking window, not the connection.
    /// </summary>
    public static void OnOpeningVersusRanking() {
        if (!DeployManager.CanOpenRanking()) {
            LoadingManager.CloseLoading();
            DialogManager.OpenDialog(L.S("TEXT_ALERT_RANKING_OUT_OF_SPAN", DeployManager.RankingOpenTime()), L.S("WORD_CLOSE"), null);
            return;
        }

        FadeManager.BlackFadeInOut(() => {
            Singleton<ControllerTown>.Instance.Rotater.OpenPanel(6);

            //バーサス
            Singleton<RankingManager>.Instance.OnOpeningVersusRanking();
        });
    }

    #region Dict

    public void OnClickOpenSkillDict() {
		FadeManager.BlackFadeInOut(()=>{
			Rotater.OpenPanel (5);	
			LblTitleDict.text = L.S ("WORD_DICT_SKILL");
			ListDicts.OpenSkillDict ();
		});
	}

	public void OnClickOpenFoodDict() {
		FadeManager.BlackFadeInOut(()=>{
			Rotater.OpenPanel (5);	
			LblTitleDict.text = L.S ("WORD_DICT_FOOD");
			ListDicts.OpenFoodDict ();
		});
	}

	public void OnClickOpenEnemyDict() {
		FadeManager.BlackFadeInOut(()=>{
			Rotater.OpenPanel (5);	
			LblTitleDict.text = L.S ("WORD_DICT_ENEMY");
			ListDicts.OpenEnemyDict ();
		});
	}

	#endregion

	/// <summary>
	/// Blocks starting a run once server time passes FinishVersionDate. Inside the fade it logs a
	/// Challenge analytics event with the job, food and amulet IDs, marks tutorial step 1 finished,
	/// clears the last message, hands the character to ControllerMain through a static field, and
	/// loads the main scene from the server-save callback, whatever its result.
	/// </summary>
	public void OnClickSelectChara(StoredCharaData target) {

		if (ServerTimeManager.Now() > DeployManager.FinishVersionDate) {
            DeployManager.CloseForNotPlayable(L.S("TEXT_ERROR_NEW_VERSION"));
			return;
		}

		FadeManager.OpenFade (1f, Color.black, () => {

            string event_name = "Challenge";

            var event_param = new Dictionary<string, object>();
            event_param.Add("Job", target.JobID);
            event_param.Add("Food", target.FoodID);
            event_param.Add("Amulet", target.AmuletID);

            Analytics.CustomEvent(event_name, event_param);

            Singleton<UserData>.Instance.FinishedTutorial(1);

			target.LastMessage = string.Empty;
			ControllerMain.CurrentChara = target;

            UserData.SaveServerAll(t => {
                SceneManager.LoadSceneAsync("main");
            });
		});

	}

	public void OnChangeBGMVolume(Slider sld) {
		AudioManager.BGMVolume = sld.value;
	}

	public void OnChangeSEVolume(Slider sld) {
		AudioManager.SEVolume = sld.value;
	}

	/// <summary>
	/// On pause (mobile only, and only when the LocalNotice key is set), five local notifications
	/// are queued with delays taken from master values; on resume they are reset.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if (pause) {
			if (DeployManager.IsMobile && UserData.HasStrKey ("LocalNotice")) {
				NotificationManager.AddNotification ("Buriedbornes", L.S ("TEXT_NOTIFICATION_1"), Masters.Values.NotifyForTownStep1);
				NotificationManager.AddNotification ("Buriedbornes", L.S ("TEXT_NOTIFICATION_2"), Masters.Values.NotifyForTownStep2);
				NotificationManager.AddNotification ("Buriedbornes", L.S ("TEXT_NOTIFICATION_3"), Masters.Values.NotifyForTownStep3);
				NotificationManager.AddNotification ("Buriedbornes", L.S ("TEXT_NOTIFICATION_4"), Masters.Values.NotifyForTownStep4);
				NotificationManager.AddNotification ("Buriedbornes", L.S ("TEXT_NOTIFICATION_5"), Masters.Values.NotifyForTownStep5);
			}
		}
		else NotificationManager.ResetNotification ();
	}

    public void OpenAdventureLog() {
        FadeManager.BlackFadeInOut(()=> {
            Rotater.OpenPanel(10);
        });
    }

    /// <summary>
    /// OpenVersus and OpenVersusHome differ only in the panel they open, 11 or 12. When versus is
    /// disabled, both offer a link instead of a plain alert.
    /// </summary>
    public void OpenVersus () {
        if(!DeployManager.Values.VersusEnable) {
            ConfirmManager.OpenDialog(L.S("TEXT_ALERT_DISABLE_VERSUS"), L.S("WORD_OPEN_URL"), L.S("WORD_CLOSE"), t=> {
                if(t) WebHelper.OpenURL(DeployManager.Values.URLVersusDisableAbout);
            });
            return;
        }

        if (!DeployManager.HasInternet) {
            DialogManager.OpenDialog(L.S("TEXT_ALERT_OFFLINE_VERSUS"), L.S("WORD_CLOSE"), null);
            return;
        }

        FadeManager.BlackFadeInOut (() => {
            Rotater.OpenPanel(11);
        });
    }

    public void OpenVersusHome (){
        if (!DeployManager.Values.VersusEnable) {
            ConfirmManager.OpenDialog(L.S("TEXT_ALERT_DISABLE_VERSUS"), L.S("WORD_OPEN_URL"), L.S("WORD_CLOSE"), t => {
                if (t) WebHelper.OpenURL(DeployManager.Values.URLVersusDisableAbout);
            });
            return;
        }

        if (!DeployManager.HasInternet) {
            DialogManager.OpenDialog(L.S("TEXT_ALERT_OFFLINE_VERSUS"), L.S("WORD_CLOSE"), null);
            return;
        }

        FadeManager.BlackFadeInOut (() => {
            Rotater.OpenPanel(12);
        });
    }

    /// <summary>
    /// 新機能ラッパーを開きます
    /// </summary>
    public void OpenGrandMenu() {
        // Applies the same version cutoff as OnClickSelectChara, against server time, before the
        // menu is shown.
        DebugHelper.L(ServerTimeManager.Now().ToString() + " > " + DeployManager.FinishVersionDate.ToString(), "OpenGrandMenu");
        if (ServerTimeManager.Now() > DeployManager.FinishVersionDate) {
            DeployManager.CloseForNotPlayable(L.S("TEXT_ERROR_NEW_VERSION"));
            return;
        }

        GOGrandMenu.SetActive(true);
    }

    /// <summary>
    /// 新機能ラッパーを閉じます
    /// </summary>
    public void CloseGrandMenu() {
        GOGrandMenu.SetActive(false);
    }

    /// <summary>
    /// ニュース一覧を開く
    /// </summary>
    public void OpenNewsList() {

        // The grand menu is closed before the news list object is activated.
        CloseGrandMenu();

        GONewsList.SetActive(true);
    }

    public void OnClickOpenRecentNews() {
    }

    /// <summary>
    /// デイリーミッションを開く
    /// </summary>
    public void OnClickOpenMissionDaily() {

        FadeManager.BlackFadeInOut(() => {
            // Panel 13 is reused for the mission lists and every shop list; the MissionManager
            // call decides the content.
            Rotater.OpenPanel(13);
            MissionManager.SetListForDailyAll();
        });
    }

    /// <summary>
    /// シーズンミッションを開く
    /// </summary>
    public void OnClickOpenMissionSeason() {

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(13);
            MissionManager.SetListForSeason();
        });
    }

    /// <summary>
    /// 冒険者図鑑を開く
    /// </summary>
    public void OnClickOpenAnalytics() {

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(14);
            Statics.SetList();
        });
    }

    /// <summary>
    /// パーツショップ限定を開く
    /// </summary>
    public void OnClickOpenShopPartsBargain() {

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(13);
            MissionManager.SetListForPartsBargainList();
        });
    }

    /// <summary>
    /// パーツショップを開く
    /// </summary>
    public void OnClickOpenShopMain() {

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(13);
            MissionManager.SetListForAllShopList();
        });
    }

    /// <summary>
    /// シーズンショップを開く
    /// </summary>
    public void OnClickOpenShopSeason() {
        // Without a current season event, this handler and OnClickOpenTotalRewardsSeason return
        // with no fade and no dialog.
        ExMasterData evt = ExMasterData.CurrentSeasonEvent();
        if (evt == null) return;

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(13);
            MissionManager.SetListForShopList(evt.ID);
        });
    }

    /// <summary>
    /// シズイベ網羅報酬チェック
    /// </summary>
    public void OnClickOpenTotalRewardsSeason() {
        ExMasterData evt = ExMasterData.CurrentSeasonEvent();
        if (evt == null) return;

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(13);
            MissionManager.SetListForTotalRewardList();
        });
    }

    /// <summary>
    /// シズイベ終期ランキングをみる
    /// </summary>
    public void OnClickOpenTotalRankingSeason() {


        // Only the ranking window is checked here, not the connection.
        if (!DeployManager.CanOpenRanking()) {
            LoadingManager.CloseLoading();
            DialogManager.OpenDialog(L.S("TEXT_ALERT_RANKING_OUT_OF_SPAN", DeployManager.RankingOpenTime()), L.S("WORD_CLOSE"), null);
            return;
        }

        FadeManager.BlackFadeInOut(() => {
            Rotater.OpenPanel(6);

            //シズイベランキング
            Singleton<RankingManager>.Instance.OnOpeningCurrentSeason();
        });
    }

    public void OnClickRestartGame() {
        LoadingManager.OpenLoading();
        // Called with -1 before the final save, on both the restart and exit paths.
        UserData.SetCanServerSaveTime(-1);
        UserData.SaveServerAll(t => {
            LoadingManager.CloseLoading();

            FadeManager.OpenFade(1, Color.black, () => {
                // The teardown runs half a second after the screen has gone black.
                AsyncManager.AddDelayedAction(0.5f, () => {
                    // ここで消さないとイベント飛んで来たりしてエラー出る
                    // Destroyed first: the end of the frame tears objects down in the order asked, and the town's
                    // OnDisable (the shop resets its price) still needs the persistent managers.
                    Destroy(gameObject);

                    // ログアウトするので全部掃除
                    UnityEngine.Resources.FindObjectsOfTypeAll(typeof(DontDestroy)).ToList().ForEach(dd => Destroy(((DontDestroy)dd).gameObject));
                    // After the town and every DontDestroy object are destroyed, asset bundles and
                    // textures are unloaded and offline mode is reset before the init scene loads.
                    AssetBundleManager.UnloadAllAssets();
                    TextureManager.UnloadAllResources();

                    DeployManager.CompleteOfflineMode = false;

                    // アドバー片付ける
                    if (ControllerTitle.bannerView != null) {
                        ControllerTitle.bannerView.Destroy();
                    }

                    SceneManager.LoadSceneAsync("init");
                });
            });
        });
    }

    public void OnClickExitGame() {
        LoadingManager.OpenLoading();

        UserData.SetCanServerSaveTime(-1);
        UserData.SaveServerAll(t => {
            LoadingManager.CloseLoading();
            FadeManager.OpenFade(1, Color.black, () => {
                // Quits only after the save callback has fired and the fade has finished.
                Application.Quit();
            });
        });

    }

    /// <summary>
    /// Static, so it survives scene changes; PrepareTown reads it and then clears it.
    /// </summary>
    public static bool AutoOpenVersusHome = false;

    /// <summary>
    /// 受け取りTextureの表示ダイアログ
    /// </summary>
    public static void OnOpenReceiveItem(string body, string img, bool UseAnimation = true, UnityEngine.Events.UnityAction OnEnd = null) {
        if (Singleton<ControllerTown>.Instance != null) {
            Singleton<ControllerTown>.Instance.ReceiveDlg.gameObject.SetActive(true);
            Singleton<ControllerTown>.Instance.ReceiveDlg.SetVisual(body, img, UseAnimation, OnEnd);
        }
    }

    /// <summary>
    /// The body text and icon come from the master entry's NewRewardBody and NewRewardIconImage.
    /// </summary>
    public static void OnOpenReceiveItem(ExMasterData gift, bool UseAnimation = true, UnityEngine.Events.UnityAction OnEnd = null) {
        if (Singleton<ControllerTown>.Instance != null) {
            Singleton<ControllerTown>.Instance.ReceiveDlg.gameObject.SetActive(true);
            Singleton<ControllerTown>.Instance.ReceiveDlg.SetVisual(gift.NewRewardBody(), gift.NewRewardIconImage(), UseAnimation, OnEnd);
        }
    }
}
