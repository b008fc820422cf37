/*
 * Extends a list of MasterID entries with Gain and Delete, which change the list and then invoke
 * OnChanged followed by OnAdd or OnRemove; Delete does nothing for an absent item.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

using MiniJSON;

// マスタデータのIDと数値のセット
public class MasterIDSet<T> : List<T> where T : MasterID
{
    // プロパティ
    public UnityEvent _OnAdd = new UnityEvent();
    public UnityEvent _OnRemove = new UnityEvent();
    public UnityEvent _OnChanged = new UnityEvent();

    public UnityEvent OnAdd()
    {
        return _OnAdd;
    }
    public UnityEvent OnRemove()
    {
        return _OnRemove;
    }
    public UnityEvent OnChanged()
    {
        return _OnChanged;
    }

    /// <summary>
    /// No duplicate check here, and inherited Add or Remove calls skip all three events.
    /// </summary>
    public void Gain(T val)
    {
        this.Add(val);
        OnChanged().Invoke();
        OnAdd().Invoke();
    }

    public void Delete(T val)
    {
        if (Contains(val))
        {
            Remove(val);
            OnChanged().Invoke();
            OnRemove().Invoke();
        }

    }
}
