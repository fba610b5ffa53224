// Stand-in for LiveChartsCore.SkiaSharpView.Maui.PieChart (package not served here): holds what
// the energy-monitoring gauges (DataView.ChargingStationTemplate/.EnergyMonitoringTemplate) bind
// and set; nothing is drawn (no renderer here).
using LiveChartsCore;

namespace LiveChartsCore.SkiaSharpView.Maui;

public class PieChart : View
{
    public static readonly BindableProperty SeriesProperty =
        BindableProperty.Create(nameof(Series), typeof(IEnumerable<ISeries>), typeof(PieChart));

    // Degrees the first slice starts at.
    public static readonly BindableProperty InitialRotationProperty =
        BindableProperty.Create(nameof(InitialRotation), typeof(double), typeof(PieChart), 0d);

    // Degrees the whole pie sweeps (360 = full circle).
    public static readonly BindableProperty MaxAngleProperty =
        BindableProperty.Create(nameof(MaxAngle), typeof(double), typeof(PieChart), 360d);

    // Value range the sweep stands for; NaN = taken from the series' values.
    public static readonly BindableProperty MinValueProperty =
        BindableProperty.Create(nameof(MinValue), typeof(double), typeof(PieChart), double.NaN);

    public static readonly BindableProperty MaxValueProperty =
        BindableProperty.Create(nameof(MaxValue), typeof(double), typeof(PieChart), double.NaN);

    public IEnumerable<ISeries> Series
    {
        get => (IEnumerable<ISeries>)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }

    public double InitialRotation
    {
        get => (double)GetValue(InitialRotationProperty);
        set => SetValue(InitialRotationProperty, value);
    }

    public double MaxAngle
    {
        get => (double)GetValue(MaxAngleProperty);
        set => SetValue(MaxAngleProperty, value);
    }

    public double MinValue
    {
        get => (double)GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    public double MaxValue
    {
        get => (double)GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }
}
