// Stand-in for BarcodeScanning.Native.Maui's CameraView (a camera device, not served here): there
// is no camera, so nothing is seen unless a test or host shows it a code through Detect; like a
// real camera it sees nothing while CameraEnabled is false. Vibration and tap-to-focus settings
// are only held (no device to vibrate or focus).
namespace BarcodeScanning;

public class CameraView : View
{
    public static readonly BindableProperty CameraEnabledProperty =
        BindableProperty.Create(nameof(CameraEnabled), typeof(bool), typeof(CameraView), false);

    public static readonly BindableProperty VibrationOnDetectedProperty =
        BindableProperty.Create(nameof(VibrationOnDetected), typeof(bool), typeof(CameraView), false);

    public static readonly BindableProperty TapToFocusEnabledProperty =
        BindableProperty.Create(nameof(TapToFocusEnabled), typeof(bool), typeof(CameraView), false);

    public event EventHandler<OnDetectionFinishedEventArgs> OnDetectionFinished;

    public bool CameraEnabled
    {
        get => (bool)GetValue(CameraEnabledProperty);
        set => SetValue(CameraEnabledProperty, value);
    }

    public bool VibrationOnDetected
    {
        get => (bool)GetValue(VibrationOnDetectedProperty);
        set => SetValue(VibrationOnDetectedProperty, value);
    }

    public bool TapToFocusEnabled
    {
        get => (bool)GetValue(TapToFocusEnabledProperty);
        set => SetValue(TapToFocusEnabledProperty, value);
    }

    // Test/host hook: holds a code with this text in front of the camera. Returns false, and
    // raises nothing, while the camera is off.
    public bool Detect(string value)
    {
        if (!CameraEnabled)
            return false;

        OnDetectionFinished?.Invoke(this, new OnDetectionFinishedEventArgs([new BarcodeResult(value)]));
        return true;
    }
}

public class OnDetectionFinishedEventArgs : EventArgs
{
    public OnDetectionFinishedEventArgs(IReadOnlyCollection<BarcodeResult> barcodeResults)
    {
        BarcodeResults = barcodeResults;
    }

    public IReadOnlyCollection<BarcodeResult> BarcodeResults { get; }
}

public class BarcodeResult
{
    public BarcodeResult(string rawValue)
    {
        RawValue = rawValue;
    }

    public string RawValue { get; }
}
