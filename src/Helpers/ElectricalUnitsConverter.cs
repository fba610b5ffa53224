namespace TcIoTCommunicator.Helpers;

/// <summary>
/// Rescales electrical values along the unit enums of Units.cs, one step of 1000 per member, so that
/// at most maxDigits integer digits show. 1200 W gives 1.2 kW, 0.5 A gives 500 mA.
/// </summary>
public static class ElectricalUnitsConverter
{
    public static void ConvertCurrent(ref double value, ref CurrentUnit unit, int maxDigits)
    {
        double unused = 0;
        Rescale(ref value, ref unused, ref unit, maxDigits);
    }

    public static void ConvertVoltage(ref double value, ref VoltageUnit unit, int maxDigits)
    {
        double unused = 0;
        Rescale(ref value, ref unused, ref unit, maxDigits);
    }

    /// <summary>
    /// The value and its maximum share one unit, so the larger of the two decides the step.
    /// </summary>
    public static void ConvertPower(ref double value, ref double max, ref PowerUnit unit, int maxDigits)
    {
        Rescale(ref value, ref max, ref unit, maxDigits);
    }

    private static void Rescale<TUnit>(ref double value, ref double second, ref TUnit unit, int maxDigits) where TUnit : struct, Enum
    {
        int step = Convert.ToInt32(unit);
        int lastStep = Enum.GetValues<TUnit>().Length - 1;
        double limit = Math.Pow(10, maxDigits);

        while (Math.Max(Math.Abs(value), Math.Abs(second)) >= limit && step < lastStep)
        {
            value /= 1000;
            second /= 1000;
            step++;
        }

        double largest = Math.Max(Math.Abs(value), Math.Abs(second));
        while (largest > 0 && largest < 1 && step > 0)
        {
            value *= 1000;
            second *= 1000;
            largest *= 1000;
            step--;
        }

        unit = (TUnit)Enum.ToObject(typeof(TUnit), step);
    }
}
