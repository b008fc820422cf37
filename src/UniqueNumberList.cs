/*
 * A NumberList whose Gain overloads skip values already present, so Gain never stores a duplicate.
 */
using UnityEngine;


// 数値リストのオブジェクト
public class UniqueNumberList : NumberList
{
    public override void Gain(int val)
    {
        if ( Has(val) ) return;

        base.Gain(val);
    }

    public override void Gain(double val)
    {
        if ( Has(val) ) return;

        base.Gain(val);
    }
}
