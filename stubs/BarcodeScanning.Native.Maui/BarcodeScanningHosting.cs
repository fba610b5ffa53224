// Stand-in for BarcodeScanning.Native.Maui's UseBarcodeScanning (a camera device, not served
// here): there is no camera handler to register on plain net10.0.
namespace BarcodeScanning;

public static class BarcodeScanningHosting
{
    public static MauiAppBuilder UseBarcodeScanning(this MauiAppBuilder builder) => builder;
}
