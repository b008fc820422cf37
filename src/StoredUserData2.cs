/*
 * Holds one user's saved state as public fields, each starting as an empty container, so a new
 * object has no null members. The constructor sets UserID from S.R, stamps "RecentNews" with the
 * server time and adds two default StrSet entries. JsonByKey and SetByJson use the same twelve
 * short keys for the same twelve fields. One serializes a field with LitJson and the other
 * replaces that field with a newly deserialized object, so fields can be saved and restored one
 * key at a time. DriedLeaf, PartsBargainList, DevLabPartsStock, TempPurchasing, JobPreset and
 * AdvLog have no key in either switch.
 */
using System.Collections.Generic;
using LitJson;

public class StoredUserData2
{
    public string UserID;
    public Currency Soulstone = new Currency ();
    public Currency GoldenShard = new Currency ();
    public NumberSet FlagOfDeath = new NumberSet ();
    public PossItems SeasonPoint = new PossItems ();
    public StringSet StrSet = new StringSet ();
    public PossItems FreeVals = new PossItems ();
    /// <summary>
    /// Free-form string settings; the constructor seeds "RecentNews" with the server time as text.
    /// </summary>
    public Dictionary<string, string> PossKeys = new Dictionary<string, string> ();
    public MasterIDSet<StoredJobData> JobList = new MasterIDSet<StoredJobData> ();
    public StoredTriggeredMasterData Missions = new StoredTriggeredMasterData ();
    public StoredAnalyticsData Analytics = new StoredAnalyticsData ();
    public List<StoredCharaData> Charas = new List<StoredCharaData> ();
    public List<StoredStateData> PossLabParts = new List<StoredStateData> ();
    public NumberSet DriedLeaf = new NumberSet ();
    public List<string> PartsBargainList = new List<string> ();
    public Dictionary<string, List<StoredStateData>> DevLabPartsStock = new Dictionary<string, List<StoredStateData>> ();
    public List<StoredPurchasingData> TempPurchasing = new List<StoredPurchasingData> ();
    public Dictionary<string, StoredPresetData> JobPreset = new Dictionary<string, StoredPresetData> ();
    public StringSet AdvLog = new StringSet ();

    /// <summary>
    /// Every new instance gets its own UserID from S.R and the same default "RecentNews" and StrSet
    /// entries.
    /// </summary>
    public StoredUserData2 ()
    {
        UserID = S.R (16);
        PossKeys ["RecentNews"] = DeployManager.ServerTime.ToString ();
        StrSet.Gain ("LocalNotice");
        StrSet.Gain ("UseNetwork");
    }

    /// <summary>
    /// Linear scan that returns the first job whose ID matches exactly; it returns null when
    /// nothing matches, so callers must check the result.
    /// </summary>
    public StoredJobData JobDataByID (string mid)
    {
        foreach (StoredJobData j in JobList) {
            if (j.ID == mid) {
                return j;
            }
        }
        return null;
    }

    /// <summary>
    /// Keys must match one of the SetByJson keys exactly; any other key yields string.Empty rather
    /// than null, so an empty result means the key is not handled.
    /// </summary>
    public string JsonByKey (string key)
    {
        switch (key) {
            case "soulstone":
                return JsonMapper.ToJson (Soulstone);
            case "goldenshard":
                return JsonMapper.ToJson (GoldenShard);
            case "fod":
                return JsonMapper.ToJson (FlagOfDeath);
            case "sep":
                return JsonMapper.ToJson (SeasonPoint);
            case "fval":
                return JsonMapper.ToJson (FreeVals);
            case "sset":
                return JsonMapper.ToJson (StrSet);
            case "posskey":
                return JsonMapper.ToJson (PossKeys);
            case "mission":
                return JsonMapper.ToJson (Missions);
            case "analytics":
                return JsonMapper.ToJson (Analytics);
            case "labparts":
                return JsonMapper.ToJson (PossLabParts);
            case "charas":
                return JsonMapper.ToJson (Charas);
            case "job":
                return JsonMapper.ToJson (JobList);
        }
        return string.Empty;
    }

    /// <summary>
    /// Each case assigns a new object to the field, so code that kept the old reference keeps the
    /// old data; an unknown key changes nothing and reports nothing.
    /// </summary>
    public void SetByJson (string key, string json)
    {
        switch (key) {
            case "soulstone":
                Soulstone = JsonMapper.ToObject<Currency> (json);
                break;
            case "goldenshard":
                GoldenShard = JsonMapper.ToObject<Currency> (json);
                break;
            case "fod":
                FlagOfDeath = JsonMapper.ToObject<NumberSet> (json);
                break;
            case "sep":
                SeasonPoint = JsonMapper.ToObject<PossItems> (json);
                break;
            case "fval":
                FreeVals = JsonMapper.ToObject<PossItems> (json);
                break;
            case "sset":
                StrSet = JsonMapper.ToObject<StringSet> (json);
                break;
            case "posskey":
                // Restoring "posskey" replaces the whole dictionary, including the constructor's
                // "RecentNews" entry, with whatever the JSON holds.
                PossKeys = JsonMapper.ToObject<Dictionary<string, string>> (json);
                break;
            case "mission":
                Missions = JsonMapper.ToObject<StoredTriggeredMasterData> (json);
                break;
            case "analytics":
                Analytics = JsonMapper.ToObject<StoredAnalyticsData> (json);
                break;
            case "labparts":
                PossLabParts = JsonMapper.ToObject<List<StoredStateData>> (json);
                break;
            case "charas":
                Charas = JsonMapper.ToObject<List<StoredCharaData>> (json);
                break;
            case "job":
                JobList = JsonMapper.ToObject<MasterIDSet<StoredJobData>> (json);
                break;
        }
    }
}
