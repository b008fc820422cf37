/*
 * Keeps per-key item counts as a dictionary of NumberSet balances, where a key's amount is that
 * balance's Current, gained minus used. Amount, Has, Enough, Gain, Lose, Set and Reset first
 * create a zeroed entry for an unseen non-empty key, so even querying adds the key. Gain and Lose
 * clamp the change to a max or min, apply it to the NumberSet and then raise OnChanged with the
 * key and new amount; Set goes through them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using System.Linq;


// マスタデータのIDがStringのもので、管理数を持つ検索数値のでーた
public class PossItems : Dictionary<string, NumberSet>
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
        // Null or empty keys are not inserted, so a following this[key] throws for null, and for
        // an empty key unless one was stored already.
        if (!string.IsNullOrEmpty(key) && !ContainsKey(key))
            this[key] = new NumberSet();
    }

    // 対象のキーが所持数を教える
    public double Amount(string key)
    {
        ItemsReset(key);

        return this[key].Current();
    }

    public bool Has(string key)
    {
        return Enough(key, 1);
    }

    public bool Enough(string key, double val)
    {
        ItemsReset(key);

        if (this[key].Current() < val)
            return false;

        return true;
    }

    // 何種類持っているか？
    public int TypeCount()
    {
        return this.Where (s => s.Value.Current() > 0).Count();
    }

    // そもそもいままで1個でも持ったことあるか？
    public bool NotYet( string key )
    {
        // Example: a key gained 1 and later used 1 has Current 0 but gain 1, so this returns
        // false; only a key whose amount and total gain are both below 1 is set to 1 and reported
        // new.
        if (!Has(key) && this[key].gain < 1)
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
        if (this[key].Current() + val > max)
            val = max - this[key].Current();

        this[key].Gain(val);
        ValueChanged(key, this[key].Current());
    }

    // 対象のキーの数値を減らす
    public void Lose(string key, double val, double min = 0)
    {
        ItemsReset(key);

        // 下限チェックして、乗ってしまった場合の施行
        if (this[key].Current() - val < min)
            val = this[key].Current() - min;

        this[key].Use(val);
        ValueChanged(key, this[key].Current());
    }

    // 強制的に値をSetする
    // 引数 key     => 対象
    // 引数 val     => セット値
    public void Set(string key, double val)
    {
        ItemsReset(key);

        // Moves the amount by the difference, e.g. from 2 to 5 by Gain(3); with the trailing
        // ValueChanged, listeners hear the new amount twice when it changes and once when it does
        // not.
        if (val > Amount(key))
            Gain(key, val - Amount(key), double.MaxValue);

        else if (val < Amount(key))
            Lose(key, Amount(key) - val, 0);


        ValueChanged(key, this[key].Current());
    }

    // 増やした減らした、いくらした、すべてをなき物に
    public void Reset(string key)
    {
        ItemsReset(key);

        this[key].gain = this[key].used = 0;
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

        // A key appears once per unit, rounding fractions up: amount 2.5 adds it three times
        // because the loop also runs at 2.
        foreach (var key in Keys)
        {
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
