/*
 * Row component bound to data of type T: SetData stores the row cast to T, so a row of another
 * type becomes null, and redraws through SetVisual.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridRowBase<T> : TouchableBehavior where T:RowDataBase
{

    public GridPanelBase Parent;
    public T ThisData;
    public RowDataBase Data { get { return ThisData; } }

    public void SetInvisiblePosition()
    {
        GetComponent<RectTransform>().anchoredPosition = new Vector3(9999, 9999);
    }

    //データをセットしたら、見た目に反映する
    public virtual void SetData(RowDataBase Row)
    {
        ThisData = Row as T;
        SetVisual();
    }

    public virtual void SetVisual()
    {

    }

    public virtual void ResetData()
    {
        SetData(ThisData);
    }

    //見た目をセットするだけ、空の表示フレームを作るときに使う
    public virtual void SetBlank()
    {

    }

    /// <summary>
    /// After the base click handling, passes true and the row data to the data's OnTapEvent when
    /// both exist.
    /// </summary>
    public override void OnClickEvent()
    {
        base.OnClickEvent();
        if (ThisData != null)
        {
            if(ThisData.OnTapEvent != null)
            ThisData.OnTapEvent(true, ThisData);
        }
    }
}
