/*
 * Row type with no behaviour of its own, using GridRowBase with plain RowDataBase.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using DG.Tweening;

public class GridSimpleRow : GridRowBase<RowDataBase> {
}
