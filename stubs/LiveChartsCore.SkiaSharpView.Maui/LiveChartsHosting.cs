// Stand-in for the LiveChartsCore.SkiaSharpView.Maui package's UseLiveCharts (package not served
// here): there are no chart handlers to register, since no renderer exists on plain net10.0.
namespace LiveChartsCore.SkiaSharpView.Maui;

public static class LiveChartsHosting
{
    public static MauiAppBuilder UseLiveCharts(this MauiAppBuilder builder) => builder;
}
