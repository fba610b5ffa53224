// Stand-in for Maui.ColorPicker.ColorPicker (package not served here): nothing is drawn and no
// touch arrives, so a colour is "picked" by setting PickedColor (a test does what the user's
// finger would); every change raises PickedColorChanged. The spectrum/pointer settings that
// ColorPickerPopup.xaml sets are only held.
namespace Maui.ColorPicker;

public class ColorPicker : View
{
    public static readonly BindableProperty PickedColorProperty =
        BindableProperty.Create(nameof(PickedColor), typeof(Color), typeof(ColorPicker),
            propertyChanged: (bindable, oldValue, newValue) =>
                ((ColorPicker)bindable).PickedColorChanged?.Invoke(bindable, new PickedColorChangedEventArgs((Color)newValue)));

    public static readonly BindableProperty ColorSpectrumStyleProperty =
        BindableProperty.Create(nameof(ColorSpectrumStyle), typeof(string), typeof(ColorPicker));

    public static readonly BindableProperty PointerRingDiameterUnitsProperty =
        BindableProperty.Create(nameof(PointerRingDiameterUnits), typeof(double), typeof(ColorPicker));

    public static readonly BindableProperty PointerRingBorderUnitsProperty =
        BindableProperty.Create(nameof(PointerRingBorderUnits), typeof(double), typeof(ColorPicker));

    public event EventHandler<PickedColorChangedEventArgs> PickedColorChanged;

    public Color PickedColor
    {
        get => (Color)GetValue(PickedColorProperty);
        set => SetValue(PickedColorProperty, value);
    }

    public string ColorSpectrumStyle
    {
        get => (string)GetValue(ColorSpectrumStyleProperty);
        set => SetValue(ColorSpectrumStyleProperty, value);
    }

    public double PointerRingDiameterUnits
    {
        get => (double)GetValue(PointerRingDiameterUnitsProperty);
        set => SetValue(PointerRingDiameterUnitsProperty, value);
    }

    public double PointerRingBorderUnits
    {
        get => (double)GetValue(PointerRingBorderUnitsProperty);
        set => SetValue(PointerRingBorderUnitsProperty, value);
    }
}

public class PickedColorChangedEventArgs : EventArgs
{
    public PickedColorChangedEventArgs(Color newPickedColorValue)
    {
        NewPickedColorValue = newPickedColorValue;
    }

    public Color NewPickedColorValue { get; }
}
