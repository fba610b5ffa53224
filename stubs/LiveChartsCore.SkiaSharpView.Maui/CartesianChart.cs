// Stand-in for LiveChartsCore.SkiaSharpView.Maui.CartesianChart (package not served here):
// holds what GraphView.xaml binds and sets on the chart; nothing is drawn (no renderer here).
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using Paint = LiveChartsCore.Painting.Paint;

namespace LiveChartsCore.SkiaSharpView.Maui;

/// <summary>
/// Each property is a bindable value with no change callback, so replacing Series or the axes, or
/// changing what they hold, triggers nothing. The LiveCharts chart watches these and redraws when
/// they change.
/// </summary>
public class CartesianChart : View
{
    public static readonly BindableProperty SeriesProperty =
        BindableProperty.Create(nameof(Series), typeof(IEnumerable<ISeries>), typeof(CartesianChart));

    public static readonly BindableProperty XAxesProperty =
        BindableProperty.Create(nameof(XAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart));

    public static readonly BindableProperty YAxesProperty =
        BindableProperty.Create(nameof(YAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart));

    public static readonly BindableProperty DrawMarginFrameProperty =
        BindableProperty.Create(nameof(DrawMarginFrame), typeof(CoreDrawMarginFrame), typeof(CartesianChart));

    public static readonly BindableProperty ZoomModeProperty =
        BindableProperty.Create(nameof(ZoomMode), typeof(ZoomAndPanMode), typeof(CartesianChart), ZoomAndPanMode.None);

    public static readonly BindableProperty LegendPositionProperty =
        BindableProperty.Create(nameof(LegendPosition), typeof(LegendPosition), typeof(CartesianChart), LegendPosition.Hidden);

    public static readonly BindableProperty LegendTextSizeProperty =
        BindableProperty.Create(nameof(LegendTextSize), typeof(double), typeof(CartesianChart), 13d);

    public static readonly BindableProperty LegendTextPaintProperty =
        BindableProperty.Create(nameof(LegendTextPaint), typeof(Paint), typeof(CartesianChart));

    public IEnumerable<ISeries> Series
    {
        get => (IEnumerable<ISeries>)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }

    public IEnumerable<ICartesianAxis> XAxes
    {
        get => (IEnumerable<ICartesianAxis>)GetValue(XAxesProperty);
        set => SetValue(XAxesProperty, value);
    }

    public IEnumerable<ICartesianAxis> YAxes
    {
        get => (IEnumerable<ICartesianAxis>)GetValue(YAxesProperty);
        set => SetValue(YAxesProperty, value);
    }

    public CoreDrawMarginFrame DrawMarginFrame
    {
        get => (CoreDrawMarginFrame)GetValue(DrawMarginFrameProperty);
        set => SetValue(DrawMarginFrameProperty, value);
    }

    public ZoomAndPanMode ZoomMode
    {
        get => (ZoomAndPanMode)GetValue(ZoomModeProperty);
        set => SetValue(ZoomModeProperty, value);
    }

    public LegendPosition LegendPosition
    {
        get => (LegendPosition)GetValue(LegendPositionProperty);
        set => SetValue(LegendPositionProperty, value);
    }

    public double LegendTextSize
    {
        get => (double)GetValue(LegendTextSizeProperty);
        set => SetValue(LegendTextSizeProperty, value);
    }

    public Paint LegendTextPaint
    {
        get => (Paint)GetValue(LegendTextPaintProperty);
        set => SetValue(LegendTextPaintProperty, value);
    }
}
