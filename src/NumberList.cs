/*
 * A List<double> with Gain, Lose and Has wrappers; int overloads widen to double, Lose removes
 * only the first equal value, and Gain is virtual so UniqueNumberList can skip duplicates.
 */
using UnityEngine;
using System.Collections.Generic;


// 数値リストのオブジェクト
public class NumberList : List<double>
{
    public virtual void Gain(double val)
    {
        this.Add(val);
    }

    public virtual void Gain(int val)
    {
        this.Add(val);
    }

    public void Lose(double val)
    {
        Remove(val);
    }

    public void Lose(int val)
    {
        Remove(val);
    }

    public bool Has(double val)
    {
        return Contains(val);
    }

    public bool Has(int val)
    {
        return Contains(val);
    }
}
