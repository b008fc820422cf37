/*
 * Fills a grid panel with mission, shop-item or bargain rows drawn from master data and the user's
 * saved missions. Each SetListFor method first clears the grid, then shows or hides the help
 * button and the event point, and sets UseAbout. It next collects the rows whose master entry
 * passes its filter, sorts most lists by Order and hands them to SetData. AfterSetData appends two
 * about rows when UseAbout is set. ResetListValues and SetEventPoint refresh the rows or event
 * points of panels that already exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TownMissionManager : GridPanelBase
{
    /// <summary>
    /// AfterSetData reads UseAbout to decide whether the two about prefab rows follow the list, and
    /// each list method sets it before calling SetData.
    /// </summary>
    [Header("Missino Prefab")]
    public bool UseAbout = false;
    public GameObject PrefabAbout1;
    public GameObject PrefabAbout2;

    [Header("UI")]
    public GameObject GOEventPoint;
    public GameObject GOBtnHelpGSItems;

    void OpenEventPoint(bool on)
    {
        if (GOEventPoint != null)
            GOEventPoint.SetActive(on);

        // These two calls run whether on is true or false, so hiding the event point still runs
        // RecentSeasonEvent and the header label's SetValues.
        ExMasterData.RecentSeasonEvent();
        LblHeaderSoulstone.SetValues();
    }

    public void SetListForDaily()
    {
        ClearList();
        if (GOBtnHelpGSItems != null)
        GOBtnHelpGSItems.SetActive(false);

        OpenEventPoint(false);

        UseAbout = true;
        var Result = new List<GridMissionRow.RowMissionData>();
        // Walks the keys of the user's saved missions and skips ids with no master entry. It keeps
        // only missions that are visible, active and within their conditions, and whose parent is
        // "Main".
        foreach(string key in UserData.ThisData.Missions.Values.Keys)
        {
            var m = Masters.GetByID(key);
            if (m == null) continue;

            if(m.ParentID == "Main" && m.ListVisible && m.IsActiveNow() && m.IsInCond())
            {
                Result.Add(new GridMissionRow.RowMissionData() { mission = m, TargetData = UserData.ThisData.Missions });
            }
        }
        // Rows sort ascending by Order: a row with Order 1 comes before one with Order 3 because 1
        // - 3 is negative.
        Result.Sort((a, b) => { return (int)(a.mission.Order - b.mission.Order); });
        SetData(Result);
    }

    public void SetListForSeason()
    {
        ClearList();
        if(GOBtnHelpGSItems != null)
        GOBtnHelpGSItems.SetActive(false);

        OpenEventPoint(false);

        UseAbout = true;

        var current = ExMasterData.CurrentSeasonEvent();
        // With no current season event the method returns right after ClearList, and SetData is
        // never called.
        if (current == null) return;

        var Result = new List<GridMissionRow.RowMissionData>();
        foreach (string key in UserData.ThisData.Missions.Values.Keys)
        {
            var m = Masters.GetByID(key);
            if (m == null) continue;

            if (m.ParentID == current.ID && m.ListVisible &&m.IsActiveNow() && m.IsInCond())
            {
                Result.Add(new GridMissionRow.RowMissionData() { mission = m, TargetData = UserData.ThisData.Missions });
            }
        }
        Result.Sort((a, b) => { return (int)(a.mission.Order - b.mission.Order); });
        SetData(Result);
    }    
    
    public void SetListForDailyAll()
    {
        ClearList();
        if (GOBtnHelpGSItems != null)
        GOBtnHelpGSItems.SetActive(false);

        OpenEventPoint(false);

        UseAbout = true;
        var Result = new List<GridMissionRow.RowMissionData>();
        foreach (string key in UserData.ThisData.Missions.Values.Keys)
        {
            var m = Masters.GetByID(key);
            if (m == null) continue;

            // Same filter as the daily list but without the parent check, so missions under every
            // parent appear.
            if (m.ListVisible && m.IsActiveNow() && m.IsInCond())
            {
                Result.Add(new GridMissionRow.RowMissionData() { mission = m, TargetData = UserData.ThisData.Missions });
            }
        }
        Result.Sort((a, b) => { return (int)(a.mission.Order - b.mission.Order); });
        SetData(Result);
    }

    public void SetListForAllShopList()
    {
        ClearList();
        if(GOBtnHelpGSItems != null)
        GOBtnHelpGSItems.SetActive(true);

        OpenEventPoint(true);

        UseAbout = false;
        var Result = new List<GridMissionRow.RowMissionData>();
        var list = Masters.GetByCond("shopitem", m => m.IsActiveNow() && m.IsInCond());
        foreach (var item in list)
        {
            // A non-repeatable item is left out once the user already has its gift contents;
            // repeatable items are never skipped here.
            if (!item.Repeatable && UserData.AlreadyHaveMissionGiftContents(item)) continue;

            // Shop rows carry RowType 1 and no TargetData, and this list keeps the order GetByCond
            // returns, without sorting.
            Result.Add(new GridMissionRow.RowMissionData() { mission = item, RowType = 1 });
        }
        SetData(Result);
    }

    public void SetListForShopList(string parent)
    {
        ClearList();
        if(GOBtnHelpGSItems != null)
        GOBtnHelpGSItems.SetActive(true);

        OpenEventPoint(true);

        UseAbout = false;
        var Result = new List<GridMissionRow.RowMissionData>();
        // Uses the same filter as the full shop list, plus a match on the given parent id.
        var list = Masters.GetByCond("shopitem", m => m.IsActiveNow() && m.IsInCond() && m.ParentID == parent);
        foreach (var item in list)
        {
            if (!item.Repeatable && UserData.AlreadyHaveMissionGiftContents(item)) continue;

            Result.Add(new GridMissionRow.RowMissionData() { mission = item, RowType = 1 });
        }
        SetData(Result);
    }

    public void SetListForTotalRewardList()
    {
        ClearList();
        if (GOBtnHelpGSItems != null)
        GOBtnHelpGSItems.SetActive(false);

        OpenEventPoint(false);

        UseAbout = true;
        var current = ExMasterData.CurrentSeasonEvent();
        if (current == null) return;

        var Result = new List<GridMissionRow.RowMissionData>();
        foreach (string key in UserData.ThisData.Missions.Values.Keys)
        {
            var m = Masters.GetByID(key);
            if (m == null) continue;

            // Membership comes from a tag built from the season id rather than from ParentID, and
            // ListVisible is not checked.
            if (m.HasTag("Sum:" + current.ID) && m.IsActiveNow() && m.IsInCond())
            {
                Result.Add(new GridMissionRow.RowMissionData() { mission = m, TargetData = UserData.ThisData.Missions });
            }
        }
        Result.Sort((a, b) => { return (int)(a.mission.Order - b.mission.Order); });
        SetData(Result);
    }

    public void SetListForPartsBargainList()
    {
        ClearList();
        if (GOBtnHelpGSItems != null)
        GOBtnHelpGSItems.SetActive(false);

        OpenEventPoint(false);

        UseAbout = false;
        // This runs before PartsBargainList is read, so the rows below come from the list as it
        // stands after ClearBargainList.
        Singleton<UserData>.Instance.ClearBargainList();
        
        var Result = new List<GridMissionRow.RowMissionData>();
        foreach (var key in UserData.ThisData.PartsBargainList)
        {
            var m = Masters.GetByID(key);
            if (m == null) continue;
            // Bargain rows use RowType 2 and carry no TargetData.
            Result.Add(new GridMissionRow.RowMissionData() { mission = m, RowType = 2 });
        }
        Result.Sort((a, b) => { return (int)(a.mission.Order - b.mission.Order); });
        SetData(Result);
    }

    public override void AfterSetData()
    {
        base.AfterSetData();
        if (UseAbout)
        {
            //제일 뒤에 어바웃이랑 여백 추가
            AddNewBlankRow<GridMissionRow.RowMissionData>(PrefabAbout1);
            // Both about rows are added only after base.AfterSetData has run.
            AddNewBlankRow<GridMissionRow.RowMissionData>(PrefabAbout2);
        }


    }

    /// <summary>
    /// 보상 받기할 때 EnableCondition 체크하기 위해서 현재 리스트를 다시 체크합니다.
    /// </summary>
    public void ResetListValues()
    {
        // The list is not rebuilt; each existing row's GridMissionRow re-runs SetVisual in place.
        foreach (var item in GridRows)
        {
            item.GetComponent<GridMissionRow>().SetVisual();
        }
    }

    public static void SetEventPoint()
    {
        // FindObjectsOfType returns only active loaded instances, so inactive panels do not get
        // their event point shown here.
        var list = FindObjectsOfType<TownMissionManager>();
        foreach (var item in list)
        {
            item.OpenEventPoint(true);
        }
    }
}
