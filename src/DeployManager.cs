/*
 * Keeps game-wide deployment settings, language choice and server-based dates on one shared
 * instance. Awake installs DefaultValues as Values. LoadServerDataSO later replaces them with the
 * decrypted "Deploy" config and saves a JSON copy that LoadServerDataByLocal can restore.
 * LoadPlayable sorts the "Playable" config into normal play, maintenance or an outdated version.
 * The date properties turn ServerTimeManager's clock into game days, weeks, months and years, and
 * the CHECKS region opens ranking and versus only inside windows from Values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using AvoEx;

public class DeployManager : Singleton<DeployManager>
{
    public const string SERVER_DATA_MASTER_VERSION = "master_version";
    public const string SERVER_DATA_AUDIO_VERSION = "audio_version";
    public const string SERVER_DATA_LANG_VERSION = "lang_version";
    public const string SERVER_DATA_TEXTURE_VERSION = "texture_version";
    public const string SERVER_DATA_SCORE_KEY = "score_key";
    public const string SERVER_DATA_ENABLE = "enable";
    public const string SERVER_DATA_NEWS_NO = "news_no";
    public const string SERVER_DATA_NEWS_URL = "news_url";
    public const string SERVER_DATA_NEWS_BODY_JA = "news_body_ja";
    public const string SERVER_DATA_NEWS_BODY_EN = "news_body_en";

    /// <summary>
    /// Stores the chosen language as a SystemLanguage name such as "English".
    /// </summary>
    public const string PLAYER_PREFS_LANG = "MY_LANG";
    public const string SAVEKEY_RECENT_DEPLOY = "recent_deploy";

    public bool DebugMode;
    public bool AutoClearCache;
    public bool ForceOfflile;

    public Text LblDebug;

    public GameObject GOReporter;

    public DeployVariables DefaultValues;
    /// <summary>
    /// Starts as DefaultValues in Awake and is replaced by every successful server or local load.
    /// </summary>
    public static DeployVariables Values;

    bool GotServerDate = false;
    public DateTime ServerStartDate;
    /// <summary>
    /// End of the playable window; LoadPlayable sets it only on the allowed path.
    /// </summary>
    public static DateTime FinishVersionDate;

    public static bool RetryToInitUnityAds;

    [Header("Supported Langages")]
    public SystemLanguage[] SupportedLangs;

    [Header("For Debug")]
    public string GameVersion = "0.0.1";
    public bool IsJapanese = true;

    public static string CurrentGameVersion { get { return Instance.GameVersion; } }
    public static bool IsDebugMode { get { return Instance.DebugMode; } }
    public static bool IsAutoClearCache { get { return Instance.AutoClearCache; } }
    public static bool IsJp { get { return Ln == SystemLanguage.Japanese.ToString(); } }

    /// <summary>
    /// The first read decides and saves the language: Japanese devices get Japanese, and others get
    /// English unless SupportedLangs holds the device language. A French device with French listed
    /// stores "French", and without it "English". Later reads return the saved value.
    /// </summary>
    public static string Ln
    {
        get
        {
            if (PlayerPrefs.HasKey(PLAYER_PREFS_LANG))
                return PlayerPrefs.GetString(PLAYER_PREFS_LANG);
           
            if (Application.systemLanguage == SystemLanguage.Japanese)
                PlayerPrefs.SetString(PLAYER_PREFS_LANG, SystemLanguage.Japanese.ToString());
            else
            {
                PlayerPrefs.SetString(PLAYER_PREFS_LANG, SystemLanguage.English.ToString());
                foreach (SystemLanguage lang in Instance.SupportedLangs)
                {
                    if (lang.ToString() == Application.systemLanguage.ToString())
                        PlayerPrefs.SetString(PLAYER_PREFS_LANG, lang.ToString());
                }
            }
            return PlayerPrefs.GetString(PLAYER_PREFS_LANG);
        }
        set
        {
            PlayerPrefs.SetString(PLAYER_PREFS_LANG, value);
        }
    }

    /// <summary>
    /// Position of Ln in SupportedLangs; an unlisted language also gives 0, the same as the first
    /// entry.
    /// </summary>
    public static int LangIndex
    {
        get
        {
            int i = 0;
            foreach (SystemLanguage lang in Instance.SupportedLangs)
            {
                if (lang.ToString() == Ln)
                    return i;
                i++;
            }
            return 0;
        }
    }

    public static bool CompleteOfflineMode = false;

    public static bool IsMobile
    {
        get
        {
            return true;
        }
    }

	void Awake()
    {
		Values = DefaultValues;
		SetLang();
        DontDestroyOnLoad (GOReporter);
    }

    public void SetDebugVisual()
    {
    }

    /// <summary>
    /// Seconds to the next clock resync: 60 × 15 = 900.
    /// </summary>
    float UpdTimer = 60.0f * 15;
    const int UPD_TIMER_PERIOD = 60 * 15;

    void Update()
    {
        UpdTimer-=Time.deltaTime;
        if (UpdTimer <= 0)
        {
            // Adding the period keeps the schedule: if the timer reached -0.2, the next resync
            // comes 899.8 s later.
            UpdTimer += UPD_TIMER_PERIOD;
            ServerTimeManager.Init((t) =>
            {

            });
        }
    }

    public static void SetLang()
    {
        Instance.IsJapanese = Application.systemLanguage == SystemLanguage.Japanese;
    }

    public static DateTime ServerTime
    {
        get
        {
            return ServerTimeManager.CurrentTime();
        }
    }

    /// <summary>
    /// Subtracting five hours before taking the date moves the day boundary: 04:59 still counts as
    /// the previous day, and 05:00 starts the next.
    /// </summary>
    public static DateTime ThisDay
    {
        get
        {
            return ServerTime.AddHours(-5).Date; //UTC0からのずれ。-5と書いてるけど時差5の意
        }
    }

    public static DateTime WeekStartDay
    {
        get
        {
            return GetWeekStartDay(ThisDay);
        }
    }

    /// <summary>
    /// Days from DateTime.MinValue to the week's Wednesday. Long division already drops the
    /// fraction, so RoundToInt only converts; all days of a week share the id, and consecutive
    /// weeks differ by 7.
    /// </summary>
    public static int ThisWeekId
    {
        get
        {
            return Mathf.RoundToInt(WeekStartDay.Ticks / TimeSpan.TicksPerDay);
        }
    }

    /// <summary>
    /// Returns the Wednesday on or before the given day. Sunday to Tuesday (0–2) go back dayOfWeek
    /// + 4 days, e.g. Monday − 5; Wednesday to Saturday go back dayOfWeek − 3, e.g. Saturday − 3.
    /// Time of day is kept.
    /// </summary>
    public static DateTime GetWeekStartDay(DateTime CurrentDay)
    {
        if ((int)CurrentDay.DayOfWeek < 3)
            CurrentDay = CurrentDay.AddDays(-(int)CurrentDay.DayOfWeek - 4);
        else
            CurrentDay = CurrentDay.AddDays(-(int)CurrentDay.DayOfWeek + 3);

        return CurrentDay;
    }

    public static DateTime MonthStartDay
    {
        get
        {
            return new DateTime(ThisDay.Year, ThisDay.Month, 1);
        }
    }

    public static DateTime YearStartDay
    {
        get
        {
            return new DateTime(ThisDay.Year, 1, 1);
        }
    }

    /// <summary>
    /// Used as a path segment in the remote data URLs; the same name is returned on every platform.
    /// </summary>
    public static string PlatformName()
    {
        return "Android"; 
    }

    /// <summary>
    /// Fetches the "Deploy" config, decrypts it and replaces Values, then saves the re-serialized
    /// JSON rather than the encrypted text. On failure Values is left as it was, and OnEnd gets
    /// GetConfig's success flag directly.
    /// </summary>
    public void LoadServerDataSO(UnityAction<bool> OnEnd)
    {
        GameServerHelper.GetConfig("Deploy", (t, json) =>
        {
            if (t)
            {
                Values = JsonMapper.ToObject<DeployVariables>(AesEncryptor.DecryptString(json));
                SaveHelper.SaveData(SAVEKEY_RECENT_DEPLOY, JsonMapper.ToJson(Values));
            }
            OnEnd(t);
        });
    }

    IEnumerator _LoadServerDataSO(UnityAction<bool> OnEnd)
    {
        WWW w = new WWW(UrlForDeployData());

        Debug.Log(w.url);
        yield return w;
        if (!string.IsNullOrEmpty(w.error))
        {
            AsyncManager.RunBoolReturn(OnEnd, false);
        }
        else
        {
            string json = AesEncryptor.DecryptString(w.text);
            Values = LitJson.JsonMapper.ToObject<DeployVariables>(json);
            SaveHelper.SaveData(SAVEKEY_RECENT_DEPLOY, LitJson.JsonMapper.ToJson(Values));
            AsyncManager.RunBoolReturn(OnEnd, true);
        }
    }

    /// <summary>
    /// Restores Values from the JSON saved by an earlier server load; any exception while loading
    /// or mapping leaves Values unchanged and reports false.
    /// </summary>
    public void LoadServerDataByLocal(UnityAction<bool> OnEnd)
    {
        try
        {
           string json = SaveHelper.LoadData(SAVEKEY_RECENT_DEPLOY);
           Values = JsonMapper.ToObject<DeployVariables>(json);
           AsyncManager.RunBoolReturn(OnEnd, true);
        }
        catch(Exception e){
            Debug.LogWarning(e.Message);
            Debug.LogWarning(e.ToString());
           AsyncManager.RunBoolReturn(OnEnd, false);
       }
    }

    /// <summary>
    /// Shape of the "Playable" config: from and to are date strings parsed on each access, and
    /// enable and maintenance count as set when above zero.
    /// </summary>
    private class DataPlayable
    {
        public string from;
        public string to;
        public int enable;
        public int maintenance;

        public bool IsEnable
        {
            get
            {
                return enable > 0;
            }
        }
        public bool UnderMaintenance
        {
            get
            {
                return maintenance > 0;
            }
        }
        public DateTime FromDate
        {
            get
            {
                return DateTime.Parse(from);
            }
        }
        public DateTime ToDate
        {
            get
            {
                return DateTime.Parse(to);
            }
        }
        public bool IsInSpan
        {
            get
            {
                if (ServerTime > ToDate)
                    return false;
                if (ServerTime < FromDate)
                    return false;
                return true;
            }
        }
    }

    /// <summary>
    /// Maintenance wins over everything. Otherwise play is allowed only when enabled and inside the
    /// window, and any other case, such as a passed end date or enable 0, goes to OnVer. A failed
    /// request goes to OnErr.
    /// </summary>
    public void LoadPlayable(Action OnOK,Action OnVer,Action OnMnt,Action OnErr)
    {
        GameServerHelper.GetConfig("Playable",(t,json) =>
        {
            if(!t)
            {
                Debug.LogWarning("LoadPlayable error!");
                OnErr();
                return;
            }

            DataPlayable data = JsonMapper.ToObject<DataPlayable>(json);
            if (data.UnderMaintenance)
            {
                OnMnt();
            }
            else if (data.IsInSpan && data.IsEnable)
            {
                FinishVersionDate = data.ToDate;
				DebugHelper.L (FinishVersionDate.ToString(),"FinishVersionDate");
                OnOK();
            }
            else
            {
                OnVer();
            }
        });
    }


    public void LoadServerData(UnityAction<bool> OnEnd)
    {
        StartCoroutine(_LoadServerData(OnEnd));
    }

    /// <summary>
    /// Polls the download every frame so LoadingManager shows progress, then decrypts the body into
    /// the RawServerData dictionary; decryption or parse errors are caught and reported as false.
    /// </summary>
    IEnumerator _LoadServerData(UnityAction<bool> OnEnd)
    {
        WWW w = new WWW(UrlForServerData());

        while (!w.isDone)
        {
            LoadingManager.SetPercent(w.progress);
            yield return null;
        }
        if (string.IsNullOrEmpty(w.error))
        {
            try
            {
                RawServerData = LitJson.JsonMapper.ToObject<Dictionary<string, object>>(AesEncryptor.DecryptString(w.text));
                AsyncManager.RunBoolReturn(OnEnd, true);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
                Debug.LogWarning(e.ToString());
                AsyncManager.RunBoolReturn(OnEnd, false);
            }
        }
        else
        {
            Debug.LogWarning(string.Format("DeployManager LoadServerData Error!\n{0}\n{1}", w.url, w.error));
            AsyncManager.RunBoolReturn(OnEnd, false);
        }
    }

    Dictionary<string, object> RawServerData;

    /// <summary>
    /// In the Windows editor with DebugMode on, reads a file from the project's Assets folder;
    /// elsewhere builds a remote path from the game version and platform name.
    /// </summary>
    string UrlForDeployData()
    {
        string file = "deploy.txt";

        if (Application.platform == RuntimePlatform.WindowsEditor &&
          DeployManager.IsDebugMode)
            return "file://" + Application.dataPath + "/!ForBundles/Upload/" + file;

        return string.Format("http://s3-ap-northeast-1.amazonaws.com/buriedbornes/v{0}/{1}/{2}",
          DeployManager.CurrentGameVersion, DeployManager.PlatformName(), file);
    }

    /// <summary>
    /// The tick query makes each request URL distinct, so a cache keyed by URL cannot return an
    /// older copy.
    /// </summary>
    string UrlForServerData()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor &&
          DeployManager.IsDebugMode)
            return "file://" + Application.dataPath + "/!ForBundles/Data/serverdata.txt" + "?time=" + DateTime.Now.Ticks;

        return string.Format("http://s3-ap-northeast-1.amazonaws.com/buriedbornes/v{0}/{1}/{2}",
          DeployManager.CurrentGameVersion, DeployManager.PlatformName(), "serverdata.txt?time=" + DateTime.Now.Ticks);
    }

    string UrlForServerTime()
    {
        string url= "https://apps.timeserver.example/date2.php";
        url = url.Replace("https://", "http://");
        return url;
    }

    public void LoadServerTime(UnityAction<bool> OnEnd)
    {
        StartCoroutine(_LoadServerTime(OnEnd));
    }

    /// <summary>
    /// Expects a JSON array of six numeric strings read as year, month, day, hour, minute and
    /// second. Too few items, non-numeric text or an impossible date throws inside the try and
    /// reports false.
    /// </summary>
    IEnumerator _LoadServerTime(UnityAction<bool> OnEnd)
    {
        WWW w = new WWW(UrlForServerTime());

        while (!w.isDone)
        {
            LoadingManager.SetPercent(w.progress);
            yield return null;
        }
        if (string.IsNullOrEmpty(w.error))
        {
            try
            {
                Debug.Log("ServerTime is " + w.text);
                List<string> items = LitJson.JsonMapper.ToObject<List<string>>(w.text);
                Instance.ServerStartDate = new DateTime(int.Parse(items[0]), int.Parse(items[1]), int.Parse(items[2]),
                   int.Parse(items[3]), int.Parse(items[4]), int.Parse(items[5]));

                Debug.Log("ServerTime is " + Instance.ServerStartDate.ToString());
                AsyncManager.RunBoolReturn(OnEnd, true);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
                Debug.LogWarning(e.ToString());
                AsyncManager.RunBoolReturn(OnEnd, false);
            }
        }
        else
        {
            Debug.LogWarning(string.Format("DeployManager LoadServerTime Error!\n{0}\n{1}", w.url, w.error));
            AsyncManager.RunBoolReturn(OnEnd, false);
        }
    }

    /// <summary>
    /// Int Random.Range returns 0 to 99, so the second test always passes and the result equals
    /// IsDebugMode.
    /// </summary>
    public static bool ForTest
    {
        get
        {
            if (IsDebugMode &&
                UnityEngine.Random.Range(0,100) < 100
                ) { 
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// False until both Values and UserData.ThisData exist; after that it is decided by the
    /// "IsAdmin" key in the user data.
    /// </summary>
    public static bool IsAdmin {
        get {
            if(Values == null)return false;
            if(UserData.ThisData == null)return false;
            return UserData.HasStrKey("IsAdmin");
        }
    }

    /// <summary>
    /// Either offline switch forces false; otherwise true unless Unity reports NotReachable.
    /// </summary>
    public static bool HasInternet
    {
        get {
            if(Instance.ForceOfflile)return false;
            if (CompleteOfflineMode)
                return false;
            return !(UnityEngine.Application.internetReachability == NetworkReachability.NotReachable);
        }
    }

    /// <summary>
    /// Closes the loading overlay, then shows code, body and contact text as three localized lines
    /// with a close button.
    /// </summary>
    public static void OpenErrorDialog(string code, string body)
    {
        LoadingManager.CloseLoading();
        DialogManager.OpenDialog(
            L.S("TEXT_DIALOG_COMMON_ERROR1", code) + "\n" +
            L.S("TEXT_DIALOG_COMMON_ERROR2", body) + "\n" +
            L.S("URL_CONTACT"),
            L.S("WORD_CLOSE"));
    }
    public static void OpenErrorDialog(string body)
    {
        LoadingManager.CloseLoading();
        DialogManager.OpenDialog(
            body, L.S("WORD_CLOSE"));
       
    }
    /// <summary>
    /// Destroys the town and main controllers if present, then shows body with a button that quits
    /// and reopens this same dialog. Where Application.Quit returns, as in the editor, the dialog
    /// keeps coming back.
    /// </summary>
    public static void CloseForNotPlayable(string body)
    {
        var town = FindObjectOfType<ControllerTown>();
        if (town != null)
            Destroy(town.gameObject);

        var main = FindObjectOfType<ControllerMain>();
        if (main != null)
            Destroy(main.gameObject);

        LoadingManager.CloseLoading();

        DialogManager.OpenDialog(
            body, IsJp ? "とじる" : "Close", () =>
        {
            Application.Quit();
            CloseForNotPlayable(body);
        });
    }

    #region CHECKS

    /// <summary>
    /// Inclusive window from RankingStart to RankingEnd; both strings are parsed on every call, and
    /// an unparsable one throws.
    /// </summary>
    public static bool CanOpenRanking()
    {
        return ServerTime >= DateTime.Parse(Values.RankingStart) && ServerTime <= DateTime.Parse(Values.RankingEnd);
    }

    /// <summary>
    /// Past the end gives the "not planned" text; otherwise "@" plus TimeDiff between the start and
    /// now, even while the window is open.
    /// </summary>
    public static string RankingOpenTime()
    {
        if (ServerTime > DateTime.Parse(Values.RankingEnd))
            return L.S("WORD_NOT_PLANNED");
        return "@" + DateHelper.TimeDiff(DateTime.Parse(Values.RankingStart),ServerTime);
    }

    /// <summary>
    /// Same inclusive check with the versus dates; VersusOpenTime mirrors RankingOpenTime.
    /// </summary>
    public static bool CanPlayVersus()
    {
        return ServerTime >= DateTime.Parse(Values.VersusStart) && ServerTime <= DateTime.Parse(Values.VersusEnd);
    }

    public static string VersusOpenTime()
    {
        if (ServerTime > DateTime.Parse(Values.VersusEnd))
            return L.S("WORD_NOT_PLANNED");
        return "@" + DateHelper.TimeDiff(DateTime.Parse(Values.VersusStart), ServerTime);
    }

    #endregion

}
