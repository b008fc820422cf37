/*
 * Fills GridList with optional prefix prefabs, one RowPrefab instance per data row, then optional
 * suffix prefabs. SetData clears the list and runs the build as a coroutine on AsyncManager.
 * Objects are created inactive and switched on together, and a frame later AfterSetData resets the
 * scroll and hides the indicator. RunningToken and IsDestroy let a newer SetData, or destruction
 * of the panel, cut an unfinished build short.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Unity.Linq;
using System;

public class GridPanelBase : MonoBehaviour {

    [HeaderAttribute("GO")]
    public GameObject GridList;
    public ScrollRect ScrollForInit;

    [HeaderAttribute("Loading Indicator")]
    public bool UseIndicator;
    public GameObject GOIndicator;

    [HeaderAttribute("Prefabs")]
    public GameObject[] PrefixPrefab;
    public GameObject[] SuffixPrefab;
    public GameObject RowPrefab;
    /// <summary>
    /// Holds only rows from AddNewRow and AddNewBlankRow; prefix and suffix objects are not
    /// tracked.
    /// </summary>
    public List<Transform> GridRows = new List<Transform>();
    public List<RowDataBase> DataList = new List<RowDataBase>();

    [HeaderAttribute("Data")]
    public bool StopLoop;
    private int RunningToken;

    /// <summary>
    /// Despawns tracked rows, then destroys anything still under GridList, such as prefix and
    /// suffix objects.
    /// </summary>
    public void ClearList()
    {
        GOHelper.DespawnAllTransforms(GridRows.ToArray());
        GridRows.Clear();
        if(GridList.transform.childCount > 0){
            GridList.Children().ForEach(g=> Destroy(g));
        }        
    }

    public void SetData<T>(List<T> RowList) where T:RowDataBase
    {
        if (UseIndicator && GOIndicator != null)
        {
            GOIndicator.SetActive(true);
        }

        ClearList();
        // Because the build runs on AsyncManager, deactivating this panel does not stop it; the
        // token and IsDestroy do.
        Singleton<AsyncManager>.Instance.StartCoroutine(_SetData<T>(RowList));
    }



    IEnumerator _SetData<T>(List<T> RowList) where T : RowDataBase
    {
        // A new token makes a build still in progress stop at its next object, so only the latest
        // SetData fills the list.
        int ThisRunningToken = RunningToken = UnityEngine.Random.Range(0, 100000000);

        List<GameObject> gos = new List<GameObject>();

        // Counts across all three sections, so the every-tenth yield does not restart per section.
        int idx = 0;
        if (PrefixPrefab != null && PrefixPrefab.Length > 0)
        {
            foreach (GameObject pr in PrefixPrefab)
            {
                if (ThisRunningToken != RunningToken) { break;}
                if (!IsDestroy)
                {
                    GameObject go = GOHelper.AddLoadedUI(pr, GridList.transform);
                    go.SetActive(false);
                    gos.Add(go);
                }

                if (UseIndicator)
                {
                    // With the indicator on, a frame passes after objects 0, 10, 20 and so on, so
                    // 25 objects take three extra frames.
                    if (idx % 10 == 0) { yield return null; }
                }
                idx++;
            }
        }

        foreach (RowDataBase row in RowList)
        {
            if (ThisRunningToken != RunningToken) { break;}
            if (!IsDestroy)
            {
                GameObject go = AddNewRow(row as T, null);
                // Rows stay hidden until every object is created, then appear together one frame
                // later. An inactive GridList takes no rows.
                if (go != null)
                {
                    go.SetActive(false);
                    gos.Add(go);
                }
            }

            if (UseIndicator)
            {
                if (idx % 10 == 0) { yield return null; }
            }
            idx++;
        }

        if (SuffixPrefab != null && SuffixPrefab.Length > 0)
        {
            foreach (GameObject pr in SuffixPrefab)
            {
                if (ThisRunningToken != RunningToken) { break;}
                if (!IsDestroy)
                {
                    GameObject go = GOHelper.AddLoadedUI(pr, GridList.transform);
                    go.SetActive(false);
                    gos.Add(go);
                }

                if (UseIndicator)
                {
                    if (idx % 10 == 0) { yield return null; }
                }
                idx++;
            }
        }

        yield return null;
        // Checked after the wait, since a newer build may have started during it.
        if (gos.Count > 0 && ThisRunningToken == RunningToken)
        {
            gos.ForEach(go =>
           {
               if (go != null)
               {
                   go.SetActive(true);
               }
           });
        }

        yield return null;
        // A replaced build leaves the indicator and the scroll to the newer one.
        if (!IsDestroy && ThisRunningToken == RunningToken)
        {
            AfterSetData();
        }
    }

    /// <summary>
    /// Set by OnDestroy; stops a running build from creating objects or calling AfterSetData.
    /// </summary>
    public bool IsDestroy;
    /// <summary>
    /// Scroll position 1 is the top of the vertical ScrollRect.
    /// </summary>
    public virtual void AfterSetData()
    {
        if (ScrollForInit != null)
        {
            ScrollForInit.verticalNormalizedPosition = 1.0f;
        }

        if (UseIndicator && GOIndicator != null)
        {
            GOIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// AddNewRow calls this with the row component after its data is set.
    /// </summary>
    public virtual void SetDataForType<T>(T row) where T : TouchableBehavior
    {
        //Do nothing here
    }

    /// <summary>
    /// Returns null, creating nothing, when GridList is missing or its own active flag is off. The
    /// prefab needs a GridRowBase&lt;T&gt; for the same T, and the row's data gets a Parent link to
    /// the new object.
    /// </summary>
    public GameObject AddNewRow<T>(T row, GameObject prefab = null) where T : RowDataBase
    {
        if (GridList == null) return null;
        if (!GridList.activeSelf) return null;
        if (prefab == null)
            prefab = RowPrefab;

      
        GameObject go = GOHelper.AddLoadedUI(prefab, GridList.transform);
        GridRowBase<T> vr = go.GetComponent<GridRowBase<T>>();
        vr.Parent = this;
        vr.SetData(row);
        SetDataForType(vr);

        vr.ThisData.Parent = go;

        GridRows.Add(go.transform);
        return go;
    }

    /// <summary>
    /// Shows an empty frame through SetBlank and, unlike AddNewRow, skips the GridList checks.
    /// </summary>
    public GameObject AddNewBlankRow<T>(GameObject prefab = null) where T :RowDataBase
    {

        if (prefab == null)
            prefab = RowPrefab;
        GameObject go = GOHelper.AddLoadedUI(prefab, GridList.transform);

        GridRows.Add(go.transform);

        GridRowBase<T> vr = go.GetComponent<GridRowBase<T>>();
        vr.Parent = this;
        vr.SetBlank();

        return go;
    }

    /// <summary>
    /// Uses T = RowDataBase, so RowPrefab needs a GridRowBase&lt;RowDataBase&gt;.
    /// </summary>
    public void SetSample()
    {
        SetData(new List<RowDataBase>() { 
            new RowDataBase(),
            new RowDataBase(),
            new RowDataBase()
        });
    }

    /// <summary>
    /// A fresh token makes a running build stop at its next check.
    /// </summary>
    void OnDestroy()
    {
        RunningToken = UnityEngine.Random.Range(0, 100000000);
        IsDestroy = true;
    }
}
