/*
 * Runs the title screen and the startup chain that ends in the town scene. The private loading
 * steps are not called from this class. Each one reports to the PlayMaker machine in ThisFsm by
 * sending "DONE" to move on, or "FAILED" through LoadError to stop. Most steps set a public Finish
 * flag on success and check it first, so a rerun after a failure only resends DONE for steps
 * already done. DeployManager.HasInternet decides whether a step contacts the server, reads local
 * data, or passes straight through. FinishAllLoading sets up the user data and fades into "town".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Advertisements;
using LitJson;
using GoogleMobileAds.Api;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

/// <summary>
/// The title controller is reached through Singleton, and it keeps all of its progress in the
/// public flags below, so state carries across reruns of the state machine.
/// </summary>
public class ControllerTitle : Singleton<ControllerTitle>
{
    /// <summary>
    /// The state machine that drives the steps. Every step method finishes by firing DONE or FAILED
    /// on it, and if it fires neither the chain stalls.
    /// </summary>
    public PlayMakerFSM ThisFsm;
    public PanelRotater Rotater;

    public AudioSource AudioBGM = null;
    public AudioSource AudioStart = null;
    public AudioSource AudioSupport = null;

    public Text LblVersion;
    public Text LblBeta;

    public GameObject GOUserID;
    public InputField IPFUserID;

    public Button BtnLogin = null;
	public int FinishedLoading = 0;

    public TextAsset TxtForceLoad;

    public GameObject GOHiddenReporter;

    /// <summary>
    /// This is set to true only in FinishAllLoading, when the loaded user is an admin and debug
    /// mode is off.
    /// </summary>
    static public bool IsAdmin = false;
    /// <summary>
    /// The field is static, so the banner made in PrepareAds stays reachable after the scene
    /// changes.
    /// </summary>
    public static BannerView bannerView = null;

    /// <summary>
    /// A successful step ends here, and so does a step skipped because it is already done or
    /// because the device is offline.
    /// </summary>
    public void SendEventDoneFSM()
    {
        ThisFsm.Fsm.Event("DONE");
    }

    public void SendEventFailedFSM()
    {
        ThisFsm.Fsm.Event("FAILED");
    }

    public const string PLAYER_PREFS_LAST_ONLINE_VERSION = "LastOnlineVersion";
    /// <summary>
    /// OnClickGameStart compares the saved value with this one, and LoadCheckPlayable writes it.
    /// Offline play on mobile is therefore allowed only after one online run with this build has
    /// reached that step.
    /// </summary>
    public const int PLAYER_PREFS_LAST_ONLINE_VERSION_RECENT_VALUE = 10400;
    /// <summary>
    /// Only the presence of this key matters. With any value stored, the maintenance outcome of
    /// LoadPlayable is let through.
    /// </summary>
    public const string PLAYER_PREFS_AVOID_MAINTENANCE = "AvoidMaintenance";
    public const string PLAYER_PREFS_SEND_ID_PASS = "StIP";

    [Header("Prologue")]
    public RectMask2D MskPrologue;
    public Text LblPrologue;

    /// <summary>
    /// Sets up the screen, audio, labels and debug views when the title scene starts.
    /// </summary>
    void Start()
    {
        QualitySettings.vSyncCount = 0;

        LoadingManager.CloseLoading();
        // The scale factor caps the height at 800 pixels while keeping the aspect ratio. For
        // example, 2560x1600 gives 0.5 and becomes 1280x800. A screen shorter than 800 gives a
        // factor above 1, which is clamped so the native size is kept.
        var adjustHeight = 800f / Screen.height;
        if (adjustHeight > 1f) adjustHeight = 1f;
        var adjustWidth = (int)(Screen.width * adjustHeight);
        var adjustHeightValue = (int)(Screen.height * adjustHeight);
        Screen.SetResolution(adjustWidth, adjustHeightValue, true, 15);

        AudioBGM.volume = AudioManager.BGMVolume;
        AudioBGM.Play();

        LblVersion.text = "v" + DeployManager.CurrentGameVersion;
        LblBeta.gameObject.SetActive(TalrevexInitializer.IsBeta);

        // The user ID field is shown only when the stored key exists, and the text is left empty
        // when it does not.
        GOUserID.SetActive(PlayerPrefs.HasKey("j4qCzMCql2x5UWd9"));
        IPFUserID.text = PlayerPrefs.HasKey("j4qCzMCql2x5UWd9") ? PlayerPrefs.GetString("j4qCzMCql2x5UWd9") : string.Empty;

        // vSyncCount was set to 0 above, because Unity ignores targetFrameRate while vSync is on.
        Application.targetFrameRate = 30;

        NotificationManager.ResetNotification();

        if (DeployManager.IsDebugMode)
        {
            Singleton<DeployManager>.Instance.GOReporter.SetActive(true);
        }


        // This is checked only once, at Start. The hidden reporter appears in the Windows editor,
        // with more than three touches held, or with Space pressed on that frame.
        GOHiddenReporter.SetActive(Application.platform == RuntimePlatform.WindowsEditor || Input.touchCount > 3 || Input.GetKeyDown(KeyCode.Space));
    }

    /// <summary>
    /// Starts loading online right away. Offline, it allows play only on mobile, only after a
    /// recent online run, and only after the player confirms.
    /// </summary>
    public void OnClickGameStart()
    {
        Debug.Log("OnClickGameStart()");
        if (DeployManager.HasInternet)
        {
            LoadingManager.OpenLoading();
            SendEventDoneFSM();
        }
        else
        {
            if (!DeployManager.IsMobile)
            {
                DialogManager.OpenDialog(L.S("TEXT_ERROR_NO_OFFLINE_IN_WEB"), L.S("WORD_CLOSE"));
                return;
            }

            // GetInt returns 0 for a missing key, so a device that never finished an online run
            // lands in this error.
            if (PlayerPrefs.GetInt(PLAYER_PREFS_LAST_ONLINE_VERSION) != PLAYER_PREFS_LAST_ONLINE_VERSION_RECENT_VALUE)
            {
                DialogManager.OpenDialog(L.S("TEXT_ERROR_ONCE_LAUNCH_ONLINE"), L.S("WORD_CLOSE"));
                return;
            }
            
            // Only OK switches to offline mode and removes the version deadline with
            // DateTime.MaxValue. Cancel leaves the title as it is, without a loading screen.
            ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_OFFLINE_MODE"), L.S("WORD_OK"), L.S("WORD_CANCEL"),
                delegate(bool t)
                {
                    if (t)
                    {
                        LoadingManager.OpenLoading();
                        DeployManager.CompleteOfflineMode = true;
                        DeployManager.FinishVersionDate = DateTime.MaxValue;
                        SendEventDoneFSM();
                    }
                });
        }
    }

    /// <summary>
    /// Online, the server data comes from the server. Offline, it comes from local data. Each
    /// source has its own error code.
    /// </summary>
    void LoadServerData()
    {
        Debug.Log("LoadServerData()");
        if (FinishLoadServerData)
        {
            SendEventDoneFSM();
            return;
        }

        if (DeployManager.HasInternet)
        {
            Singleton<DeployManager>.Instance.LoadServerDataSO(
                delegate (bool t)
                {
                    if (!t)
                    {
                        LoadError("TTL-SVR-002", L.S("TEXT_ERROR_GET_SERVER_DATA"));
                        return;
                    }

                    FinishLoadServerData = true;
                    SendEventDoneFSM();
                    return;
                }
                );
        }
        else
        {
            Singleton<DeployManager>.Instance.LoadServerDataByLocal(
                delegate (bool t)
                {
                    if (!t)
                    {
                        LoadError("TTL-SVR-001", L.S("TEXT_ERROR_GET_LOCAL_SERVER_DATA"));
                        return;
                    }

                    FinishLoadServerData = true;
                    SendEventDoneFSM();
                    return;
                }
                );
        }
    }

    /// <summary>
    /// Each flag below is set only by its own step on success, and it makes that step send DONE
    /// straight away the next time it runs.
    /// </summary>
    [Header("Finshed step")]
    public bool FinishLoadServerData;
    /// <summary>
    /// Offline, this counts as done without any server time, so later steps must cope with
    /// ServerTimeManager not having been set up.
    /// </summary>
    private void LoadServerTime()
    {
        if (FinishLoadServerTime)
        {
            SendEventDoneFSM();
            return;
        }

        if (!DeployManager.HasInternet)
        {
            FinishLoadServerTime = true;
            SendEventDoneFSM();
            return;
        }
        ServerTimeManager.Init(
            delegate (bool t)
            {
                if (!t)
                {
                    LoadError("TTL-TIM-001", L.S("TEXT_ERROR_GET_SERVER_TIME"));
                    return;
                }

                FinishLoadServerTime = true;
                SendEventDoneFSM();
                return;
            }
        );
    }
    public bool FinishLoadServerTime;

    /// <summary>
    /// Saves the version marker before the offline check, then follows one of LoadPlayable's four
    /// callbacks. The first continues. The second shows the new-version dialog. The third shows
    /// maintenance unless the avoid key is set. The fourth always shows maintenance. Every failing
    /// branch closes loading, fires FAILED, and then calls ControllerInit.CheckUpdate when the
    /// dialog closes.
    /// </summary>
    private void LoadCheckPlayable()
    {
        PlayerPrefs.SetInt(PLAYER_PREFS_LAST_ONLINE_VERSION, PLAYER_PREFS_LAST_ONLINE_VERSION_RECENT_VALUE);
        
        if (!DeployManager.HasInternet)
        {
            SendEventDoneFSM();
            return;
        }

        Singleton<DeployManager>.Instance.LoadPlayable(
            () =>
            {
                SendEventDoneFSM();
            },
            () =>
            {
                LoadingManager.CloseLoading();
                SendEventFailedFSM();
                DialogManager.OpenDialog(L.S("TEXT_ERROR_NEW_VERSION"), L.S("WORD_CLOSE"), () =>
                {
                    ControllerInit.CheckUpdate();
                });                
            },
            () =>
            {
                if (PlayerPrefs.HasKey(PLAYER_PREFS_AVOID_MAINTENANCE))
                {
                    SendEventDoneFSM();
                    return;
                }

                LoadingManager.CloseLoading();
                SendEventFailedFSM();
                DialogManager.OpenDialog(L.S("TEXT_ERROR_UNDER_MAINTENANCE"), L.S("WORD_CLOSE"), () =>
                {
                    ControllerInit.CheckUpdate();
                });
            },
            () =>
            {
                LoadingManager.CloseLoading();
                SendEventFailedFSM();
                DialogManager.OpenDialog(L.S("TEXT_ERROR_UNDER_MAINTENANCE"), L.S("WORD_CLOSE"), () =>
                {
                    ControllerInit.CheckUpdate();
                });
            }
            );
    }

    /// <summary>
    /// When setup fails, Unity's asset bundle cache is cleared before the error is reported, so the
    /// next attempt cannot reuse those cached files. LoadMaster and LoadLang do the same.
    /// </summary>
    private void LoadAssetBundles()
    {
        if (FinishLoadAssetBundles)
        {
            SendEventDoneFSM();
            return;
        }
        Singleton<AssetBundleManager>.Instance.Init(
            delegate (bool t)
            {
                if (!t)
                {
                    Caching.ClearCache();
                    LoadError("TTL-AST-001", L.S("TEXT_ERROR_GET_ASSET_DATA"));
                    return;
                }
                FinishLoadAssetBundles = true;
                SendEventDoneFSM();
                return;
            }
            );
    }
    public bool FinishLoadAssetBundles;

    private void LoadMaster()
    {
        if (FinishLoadMaster)
        {
            SendEventDoneFSM();
            return;
        }
        Singleton<Masters>.Instance.Init(
            delegate (bool t)
            {
                if (!t)
                {
                    Caching.ClearCache();
                    LoadError("TTL-MST-001", L.S("TEXT_ERROR_GET_MASTER_DATA"));
                    return;
                }
                FinishLoadMaster = true;
                SendEventDoneFSM();
            }
            );
    }
    public bool FinishLoadMaster;

    /// <summary>
    /// Works in two stages. It fetches the "lang" asset first and then sets up LangManager from its
    /// master list. Each stage has its own error code.
    /// </summary>
    private void LoadLang()
    {
        if (FinishLoadLang)
        {
            SendEventDoneFSM();
            return;
        }
        AssetBundleManager.GetAsset<NeoMasterObject>("lang", "lang",
            delegate (bool t, NeoMasterObject neo)
            {
                if (!t)
                {
                    Caching.ClearCache();
                    LoadError("TTL-LNG-001", L.S("TEXT_ERROR_GET_LANG_DATA"));
                    return;
                }

                // Old listeners are removed first, so a retried run does not stack more than one
                // progress handler on the loading bar.
                Singleton<LangManager>.Instance.OnProgress.RemoveAllListeners();
                Singleton<LangManager>.Instance.OnProgress.AddListener(v =>
                {
                    LoadingManager.SetPercent((float)v);
                });

                Singleton<LangManager>.Instance.Init(neo.GetMasterList(),
                   delegate (bool t2)
                    {
                        if (!t2)
                        {
                            Caching.ClearCache();
                            LoadError("TTL-LNG-002", L.S("TEXT_ERROR_OPEN_LANG_DATA"));
                            return;
                        }
                        FinishLoadLang = true;
                        SendEventDoneFSM();
                        return;
                    });
            });
    }
    public bool FinishLoadLang;

    public bool FinishBeginSession;

    /// <summary>
    /// Unlike the other steps, the done case still runs AfterLoadUserData, so AfterLoadOrInit runs
    /// again on every rerun. In the editor, an assigned TxtForceLoad loads that text, and its
    /// result flag is not checked.
    /// </summary>
    private void LoadUserData()
    {
        if (FinishLoadUser)
        {
            Debug.Log("FinishLoadUser = true");
            AfterLoadUserData();
            return;
        }

        if (Application.platform == RuntimePlatform.WindowsEditor && TxtForceLoad != null)
        {
            Singleton<UserData>.Instance.LoadDataForDebug(TxtForceLoad,
                delegate (bool t)
                {
                    AfterLoadUserData();
                    return;
                });
        }
        else
        {
            // The callback is stored before StartTitle runs, so it is already in place when
            // loading finishes.
            LoadUserManager2.OnEndLoadCurrent = delegate(bool t2) {
                if (t2) {
                    Debug.Log("userdata2");
                    AfterLoadUserData();
                } else {
                    LoadError("TTL-USR-001", L.S("TEXT_ERROR_GET_USER_DATA"));
                }
            };
            Singleton<LoadUserManager2>.Instance.StartTitle();
        }
    }

    /// <summary>
    /// Finishes the user data first, and only then marks it ready to save and the step done.
    /// </summary>
    void AfterLoadUserData()
    {
        Debug.Log("AfterLoadUserData()");
        Singleton<UserData>.Instance.AfterLoadOrInit();
        UserData.PreparedForSave = true;
        FinishLoadUser = true;
        SendEventDoneFSM();
    }

    public bool FinishLoadUser;

    /// <summary>
    /// Works through pending purchases one at a time. It posts the first one, removes it on
    /// success, and calls itself again. For example, two pending entries give two posts and then
    /// GetPurchase. A failed post stops the chain and keeps the entry for the next try. Once the
    /// list is empty, the paid amount is fetched and saved before the step is marked done.
    /// </summary>
    void LoadTempPurchase()
    {
        if (!DeployManager.HasInternet)
        {
            FinishLoadPurchase = true;
            SendEventDoneFSM();
            return;
        }

        if (FinishLoadPurchase)
        {
            FinishLoadPurchase = true;
            SendEventDoneFSM();
            return;
        }

        if (UserData.ThisData.TempPurchasing.Count > 0)
        {
            var datas = UserData.ThisData.TempPurchasing.FirstOrDefault();
            GameServerHelper.PostPurchase(datas.ServerReceiptID, datas.ReceiptBody, datas.Amount,
                delegate (bool t)
                {
                    if (!t)
                    {
                        LoadingManager.CloseLoading();
                        LoadError("TTL-PCS-001", L.S("TEXT_ERROR_GET_PURCHASE_DATA"));
                        return;
                    }

                    UserData.ThisData.TempPurchasing.Remove(datas);
                    LoadTempPurchase();
                });
        }
        else
        {
            GameServerHelper.GetPurchase(UserData.UserID,
                    (t, val) =>
                    {
                        // The value returned is written into both paid counters, then saved
                        // immediately, and only after the save does the step send DONE.
                        UserData.ThisData.Soulstone.paid = UserData.ThisData.GoldenShard.paid = val;

                        UserData.SaveDataImmediately(
                            delegate(bool t2)
                            {
                                FinishLoadPurchase = true;
                                SendEventDoneFSM();
                            }
                        );
                    });
        }
    }

    /// <summary>
    /// Has no Finish flag, so it asks the server again on every run. A server failure does not
    /// block startup. Each entry's detail is parsed as GiftData JSON.
    /// </summary>
    void LoadGift()
    {
        if (!DeployManager.HasInternet)
        {
            SendEventDoneFSM();
            return;
        }

        EndpointManager.GetGift(
           delegate (bool t, List<StoredScoreData> data)
           {
               if (!t)
               {
                   SendEventDoneFSM();
                   return;
               }

               var giftList = new List<GiftData>();
               foreach (var d in data)
               {
                   var g = JsonMapper.ToObject<GiftData>(d.detail);
                   giftList.Add(g);
               }

               // A save happens only when there is at least one gift, and DONE waits for that save
               // to return.
               if (giftList.Count > 0)
               {
                   UserData.ReceiveGifts(giftList);
                   UserData.SaveDataImmediately(delegate (bool t2) { SendEventDoneFSM(); });
               }
               else
               {
                    SendEventDoneFSM();
               }
           }
       );
    }

    public bool FinishLoadNews;
    /// <summary>
    /// The step is marked done once the news call returns, whatever its result is.
    /// </summary>
    void LoadNewsList()
    {
        if (!DeployManager.HasInternet)
        {
            SendEventDoneFSM();
            return;
        }
        if (FinishLoadNews)
        {
            SendEventDoneFSM();
            return;
        }

        Singleton<NewsHeadlineManager>.Instance.LoadNews(
            (t) =>
            {
                FinishLoadNews = true;
                SendEventDoneFSM();
            }
            );
    }

    public bool FinishLoadAds;

    /// <summary>
    /// Only non-purchasing mobile users get the bottom banner. The ad unit ID is looked up by key
    /// with L.S. Analytics user ID and the "Init" event are sent for every user.
    /// </summary>
    private void PrepareAds()
    {
        if (FinishLoadAds)
        {
            SendEventDoneFSM();
            return;
        }

        if (!UserData.IsPurchaseUser() && DeployManager.IsMobile)
        {
            string adUnitId = L.S("KEY_ADMOB_AND_BANNER");
            bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }

        //Analytics
        Analytics.SetUserId(UserData.UserID);
        Analytics.CustomEvent("Init", null);

        FinishLoadAds = true;
        SendEventDoneFSM();
    }

    private static void HandleAdClosed(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Runs two checks in order. The "ban" score query blocks the player when n is above zero.
    /// After that, the stock server is queried under "ban:" plus the platform key. A network
    /// failure in either query lets the player through.
    /// </summary>
    void CheckBanned()
    {
        if (!DeployManager.HasInternet)
        {
            SendEventDoneFSM();
            return;
        }

        GameServerHelper.GetScoreSelf(
            "ban",
            1,
            1,
            (bool t, int m, int n, List<StoredScoreData> res) =>
            {
                if (!t)
                {
                    SendEventDoneFSM();
                    return;
                }

                bool banned = n > 0;

                if (banned)
                {
                    LoadError("TTL-BND-001", L.S("TEXT_ERROR_BANNED"));
                    return;
                }

                GameServerHelper.GetStock(
                    DeployManager.Values.StockServerStock,
                    "ban:" + LoadUserManager2.PlatformStockKey(),
                    (bool t2, Dictionary<string, List<RowDataForStock>> res2) =>
                    {
                        if (!t2)
                        {
                            SendEventDoneFSM();
                            return;
                        }
            
                        // The flag is reset because only the stock result decides this second
                        // check.
                        banned = false;
                        // The player counts as banned only when the reply has the stock key and
                        // that key's row list is not empty.
                        if (res2.ContainsKey(DeployManager.Values.StockServerStock) && res2[DeployManager.Values.StockServerStock].Count > 0)
                        {
                            banned = true;
                        }

                        if (banned)
                        {
                            LoadError("TTL-BND-001", L.S("TEXT_ERROR_BANNED"));
                            return;
                        }

                        SendEventDoneFSM();
                    }
                );
            }
        );
    }

    /// <summary>
    /// Parses the "Discount" config as a list of string maps and turns each map into an
    /// ExMasterData added to the static Discounts. The flag stops a rerun from adding the same
    /// entries twice. A failed fetch still continues.
    /// </summary>
    private void LoadDiscountInfo()
    {
        if (!DeployManager.HasInternet)
        {
            SendEventDoneFSM();
            return;
        }

        if (FinishLoadDiscount)
        {
            SendEventDoneFSM();
            return;
        }

        GameServerHelper.GetConfig(
            "Discount",
            (bool t, string json) =>
            {
                if (!t)
                {
                    SendEventDoneFSM();
                    return;
                }

                Debug.Log("discount\n" + json);

                var ds = JsonMapper.ToObject<List<Dictionary<string, string>>>(json);
                foreach (var d in ds)
                {
                    var data = new ExMasterData();
                    data.SetData(d);
                    ExMasterData.Discounts.Add(data);
                }

                FinishLoadDiscount = true;
                SendEventDoneFSM();
            }
        );
    }
    public bool FinishLoadDiscount = false;
    public bool FinishLoadPurchase = false;

    /// <summary>
    /// Runs when the chain ends. It adds missions and checks for a day change. It keeps the
    /// reporter in debug mode or for admins and destroys it otherwise. It backs up only when no
    /// forced load text is set, then fades to "town".
    /// </summary>
    void FinishAllLoading()
    {
        Singleton<UserData>.Instance.AddMainMissions();
        Singleton<UserData>.Instance.CheckDayChanged();

        if (DeployManager.IsDebugMode)
        {
            Singleton<DeployManager>.Instance.GOReporter.SetActive(true);
        }
        else if (UserData.IsAdmin)
        {
            IsAdmin = true;
            Singleton<DeployManager>.Instance.GOReporter.SetActive(true);
            DebugHelper.CanUse = true;
        }
        else
        {
            Destroy(Singleton<DeployManager>.Instance.GOReporter);
        }

        if (TxtForceLoad == null)
        {
            Singleton<UserData>.Instance.PutAutoBackup();
        }
        FadeManager.BlackFadeInOut(() => SceneManager.LoadScene("town"));
    }

    /// <summary>
    /// The error dialog opens first, and then FAILED halts the state machine at the current step.
    /// </summary>
    void LoadError(string code, string body)
    {
        DeployManager.OpenErrorDialog(code, body);
        SendEventFailedFSM();
    }

    /// <summary>
    /// Inside the fade, this switches to panel 1 and kills old tweens so that reopening restarts
    /// the scroll. It puts the mask at y=700 and the label at y=-700, then slides both to 0 over 45
    /// seconds, in opposite directions.
    /// </summary>
    public void OpenPrologue()
    {
        FadeManager.BlackFadeInOut(() =>
        {
            Rotater.OpenPanel(1);
            MskPrologue.transform.DOKill();
            LblPrologue.transform.DOKill();
            MskPrologue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 700f);
            LblPrologue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -700f);
            MskPrologue.transform.DOLocalMoveY(0f, 45.0f);
            LblPrologue.transform.DOLocalMoveY(0f, 45.0f);
        });
    }

    /// <summary>
    /// Tweens are killed before the fade, so the scroll stops at once while the view returns to
    /// panel 0.
    /// </summary>
    public void ClosePrologue()
    {
        MskPrologue.transform.DOKill();
        LblPrologue.transform.DOKill();
        FadeManager.BlackFadeInOut(() => Rotater.OpenPanel(0));
    }

    public void OnClickUserID()
    {
    }

    public void OnClickAboutOffline()
    {
        DialogManager.OpenDialog(L.S("TEXT_ALERT_ABOUT_OFFLINE_MODE"), L.S("WORD_CLOSE"));
    }

    /// <summary>
    /// Clears Unity's cache, and then tells the player it was done.
    /// </summary>
    public void OnClickDeleteCache()
    {
        Caching.ClearCache();
        DialogManager.OpenDialog(L.S("TEXT_ALERT_AFTER_CLEAR_CACHE"), L.S("WORD_CLOSE"));
    }

    /// <summary>
    /// Mirrors the reset done in Start each time the app comes back from pause.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            NotificationManager.ResetNotification();
        }
    }

    public void DoEnableTitleDebug()
    {
        Debug.Log("DoEnableTitleDebug()");
        Singleton<DeployManager>.Instance.GOReporter.SetActive(true);
    }
}
