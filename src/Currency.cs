/// <summary>
/// Tracks a numeric balance as running totals rather than one stored value: NumberSet's Current is
/// gain minus used, and Currency overrides it to gain + paid - used, which every inherited check
/// and display then uses. Each mutator finishes with Changed, which invokes OnChanged with the
/// recomputed Current. A pending Temp delta affects only View, CurrentForPlusMinus and EnoughTemp
/// until ApplyTemp books it.
/// </summary>
public class Currency : NumberSet
{
    public double paid;

    /* Override */
    public override double Current()
    {
        return gain + paid - used;
    }

    /* Functions */
    public void Purchase(double value)
    {
        paid += value;
        Changed();
    }
}


public class NumberSet
{
    public double gain;
    public double used;
    /// <summary>
    /// Pending change, positive or negative; 0 means none, and Current ignores it.
    /// </summary>
    double Temp;
    DoubleEvent _OnChanged = new DoubleEvent();

    /* Event */
    public DoubleEvent OnChanged()
    {
        if (_OnChanged == null)
            _OnChanged = new DoubleEvent();

        return _OnChanged;
    }

    /* Functions */
    public string View(string format = "")
    {
        if (Temp == 0)
            return Current().ToString(format);

        return NumberHelper.PMBody(Current(), Current() + Temp, format);
    }

    public virtual double Current()
    {
        return gain - used;
    }

    public void Gain(double value)
    {
        this.gain += value;

        Changed();
    }

    public void Use(double value)
    {
        this.used += value;

        Changed();
    }

    public bool EnoughTemp()
    {
        return Current() + Temp >= 0;
    }

    public void ApplyTemp()
    {
        if (Temp > 0)
            Gain(Temp);

        else if (Temp < 0)
            Use(-Temp);

        // Example: Temp -5 calls Use(5), raising used by 5; OnChanged then fires from Use, from
        // ResetTemp and again on the next line.
        ResetTemp();
        Changed();
    }

    public void SetTemp(double val)
    {
        Temp = val;
        Changed();
    }

    public void ResetTemp()
    {
        Temp = 0;
        Changed();
    }

    // 指定の値以上存在するか？
    public bool Enough(double value)
    {
        return Current() >= value;
    }

    public string CurrentForPlusMinus(string format = "")
    {
        if (Temp > 0)
            return string.Format("<color=#0FF>{0}</color>", (Current() + Temp).ToString(format));

        else if (Temp < 0)
            return string.Format("<color=#F00>{0}</color>", (Current() + Temp).ToString(format));

        return Current().ToString(format);
    }

    public void Changed()
    {
        OnChanged().Invoke(Current());
    }
}
