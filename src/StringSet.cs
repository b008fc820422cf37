/*
 * Keeps an ordered list of strings with change notification: Gain adds a key only when absent and
 * Lose removes it only when present, but both raise OnChanged with the key regardless. NotYet adds
 * a missing key and reports whether it was new.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

using MiniJSON;

public class StringSet : List<string>
{
	private StringEvent _OnChanged = new StringEvent();

	public StringEvent OnChanged()
	{
		if (_OnChanged == null)
			_OnChanged = new StringEvent();

		return _OnChanged;
	}

	public bool Has(string key)
	{
		return Contains(key);
	}

	// そもそも今まで、この要素を受け取ったか
	public bool NotYet(string key)
	{
		// ない
		if (!Has(key))
		{
			Gain(key);
			// 新規のS要素を指定
			return true;
		}

		// 所持している
		return false;
	}

	public void Gain(string key)
	{
		if (!Has(key))
			Add(key);

		ValueChanged(key);
	}

	public void Lose(string key)
	{
		if (Has(key))
			Remove(key);

		ValueChanged(key);
	}

	public void Limit(int num)
	{
		// Drops front entries without raising OnChanged; Limit(3) on 5 items removes the first
		// two, and a negative num empties the list.
		while (this.Count > Math.Max(num, 0))
			this.RemoveAt(0);
	}

	public List<ExMasterData> MasterList(string TargetTable)
	{
		return Masters.GetByCond(TargetTable, m => Contains(m.ID));
	}

	public void ValueChanged( string key )
    {
		OnChanged().Invoke(key);
	}

	public void AddListener( UnityAction<string> Action )
    {
		OnChanged().AddListener(Action);
    }

	public void RemoveAllListener()
    {
		OnChanged().RemoveAllListeners();
    }
}
