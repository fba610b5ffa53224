// Stand-in for the SkiaSharp.Views.Maui.Controls package's UseSkiaSharp (package not served here):
// the project uses no SkiaSharp view of its own, and there are no view handlers to register on
// plain net10.0, so the builder is returned as it is.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
}
