/*
 * Keeps per-key amounts as plain doubles with change notification, following the same pattern as
 * PossItems but without NumberSet balances. Amount, Has, Enough, Gain, Lose, Set and Reset first
 * insert 0 for an unseen non-empty key. Gain and Lose clamp the change against a max or min, write
 * the new value and raise OnChanged with the key and that value.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


// マスタデータのIDがStringのもので、管理数を持つ検索数値のでーた
public class SimpleNumberSet : Dictionary<string, double>
{
    // プロパティ
    StringDoubleEvent _OnChanged = new StringDoubleEvent();

    /****************************************/
    // Event
    // 変化時にアクティブにするDelegate
    public StringDoubleEvent OnChanged()
    {
        if (_OnChanged == null)
            _OnChanged = new StringDoubleEvent();

        return _OnChanged;
    }

    private void ItemsReset(string key = "")
    {
        if (!string.IsNullOrEmpty(key) && !ContainsKey(key))
            this[key] = 0;
    }

    // 対象のキーが所持数を教える
    public double Amount(string key)
    {
        ItemsReset(key);

        return this[key];
    }

    public bool Has(string key)
    {
        return Enough(key, 1);
    }

    public bool Enough(string key, double val)
    {
        ItemsReset(key);

        if (this[key] < val)
            return false;

        return true;
    }

    public bool NotYet(string key)
    {
        // Only the current amount counts, so a key that was held and later lost down to 0 is set
        // back to 1 and reported new again.
        if (!Has(key))
        {
            Set(key, 1);
            return true;
        }
        return false;
    }

    /****************************************/
    // 変更系
    // 対象のキーの数値を増やす
    public void Gain(string key, double val, double max = double.MaxValue)
    {
        ItemsReset(key);

        // 上限チェックして、乗ってしまった場合の施行
        if (this[key] + val > max)
            val = max - this[key];

        this[key] += val;
        ValueChanged(key, this[key]);
    }

    // 対象のキーの数値を減らす
    public void Lose(string key, double val, double min = 0)
    {
        ItemsReset(key);

        // 下限チェックして、乗ってしまった場合の施行
        if (this[key] - val < min)
            val = this[key] - min;

        this[key] -= val;
        ValueChanged(key, this[key]);
    }

    // 強制的に値をSetする
    public void Set(string key, double val)
    {
        ItemsReset(key);

        // Set fires OnChanged twice when the value changes, once from Gain or Lose and once below,
        // and once when it is already equal.
        if (val > Amount(key))
            Gain(key, val - Amount(key), double.MaxValue);

        else if (val < Amount(key))
            Lose(key, Amount(key) - val, 0);


        ValueChanged(key, this[key]);
    }

    // 増やした減らした、いくらした、すべてをなき物に
    public void Reset(string key)
    {
        ItemsReset(key);

        // Writes 0 directly, so no OnChanged fires.
        this[key] = 0;
    }

    // マスタデータ参照系
    public List<ExMasterData> MasterList(string TargetTable)
    {
        var Result = Masters.GetByCond(TargetTable, m => ContainsKey(m.ID));

        foreach (var res in Result)
            res.UserPossAmount = Amount(res.ID);

        return Result;
    }

    public List<string> PossIDList()
    {
        var ReturnValue = new List<string>();

        foreach (var key in Keys)
        {
            // Each key is repeated once per unit, rounding fractions up: amount 2.5 adds it three
            // times because the loop also runs at 2.
            if (Amount(key) > 0)
                for (int amount = 0; amount < Amount(key); amount++)
                    ReturnValue.Add(key);
        }

        return ReturnValue;
    }

    //////////////////////////////////////////////////
    /// ███████ ██    ██ ███████ ███    ██ ████████  ///
    /// ██      ██    ██ ██      ████   ██    ██    ///
    /// █████   ██    ██ █████   ██ ██  ██    ██    ///
    /// ██       ██  ██  ██      ██  ██ ██    ██    ///
    /// ███████   ████   ███████ ██   ████    ██    ///
    //////////////////////////////////////////////////
    ///  
    public void ValueChanged(string key, double value)
    {
        OnChanged().Invoke(key, value);
    }
}
