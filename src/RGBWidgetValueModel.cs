/*
 * Holds the displayed state of a colour light widget, namely on/off, brightness, RGB colour,
 * colour temperature, white level, mode and which controls are shown, and raises
 * INotifyPropertyChanged events for bindings. Brightness, colour temperature and white each use
 * three members: a model value, an editing flag and a separate slider value. The model value is
 * copied into the slider value only while its editing flag is false. Bound changes raise the
 * matching OutOfBounds property, and IsTurnedOn and RGBColor both raise RGBDisplayColor. Equals
 * and GetHashCode cover the same displayed values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public class RGBWidgetValueModel : INotifyPropertyChanged
{
    private bool? isTurnedOn;
    private int? dimmedPercent;
    /// <summary>
    /// Gates the copy from dimmedPercent into dimmedPercent_SliderValue; the same pairing exists
    /// for colour temperature and white below.
    /// </summary>
    private bool dimmedPercent_SliderEditing;
    private int? dimmedPercent_SliderValue;

    private Color rgbColor;

    private int? colorTemperature;
    private bool colorTemperature_SliderEditing;
    private int? colorTemperature_SliderValue;

    private int? white;
    private bool white_SliderEditing;
    private int? white_SliderValue;

    /// <summary>
    /// NaN means no bound, so the matching OutOfBounds is false until real limits arrive; white has
    /// no bounds at all.
    /// </summary>
    private double dimmedPercent_DataMinimum = double.NaN;
    private double dimmedPercent_DataMaximum = double.NaN;

    private double colorTemperature_DataMinimum = double.NaN;
    private double colorTemperature_DataMaximum = double.NaN;

    private List<string> modes;
    private string mode;
    private string unit;

    private bool isValueVisible;
    private bool isSliderVisible;
    private bool isColorPaletteVisible;
    private bool isColorTemperatureSliderVisible;
    private bool isWhiteSliderVisible;
    private bool isModeVisible;
    private bool isModeChangeable;

    public bool? IsTurnedOn
    {
        get => isTurnedOn;
        set
        {
            if (isTurnedOn != value)
            {
                isTurnedOn = value;
                OnPropertyChanged(nameof(IsTurnedOn));
                // RGBDisplayColor depends on IsTurnedOn, so it is raised here to refresh the shown
                // colour.
                OnPropertyChanged(nameof(RGBDisplayColor));
            }
        }
    }
    public int? DimmedPercent
    {
        get => dimmedPercent;
        set
        {
            if (dimmedPercent != value)
            {
                dimmedPercent = value;
                // While the brightness slider is being edited, the incoming value does not move
                // it; ending the edit does not resync it, and the next DimmedPercent change does.
                if (!DimmedPercent_SliderEditing)
                    DimmedPercent_SliderValue = value;

                OnPropertyChanged(nameof(DimmedPercent));
                // DimmedPercent_OutOfBounds is derived from this value and would otherwise stay
                // stale in bindings.
                OnPropertyChanged(nameof(DimmedPercent_OutOfBounds));
            }
        }
    }
    public bool DimmedPercent_SliderEditing
    {
        get => dimmedPercent_SliderEditing;
        set
        {
            if (dimmedPercent_SliderEditing != value)
            {
                dimmedPercent_SliderEditing = value;
                OnPropertyChanged(nameof(DimmedPercent_SliderEditing));
            }
        }
    }
    public int? DimmedPercent_SliderValue
    {
        get => dimmedPercent_SliderValue;
        set
        {
            if (dimmedPercent_SliderValue != value)
            {
                dimmedPercent_SliderValue = value;
                OnPropertyChanged(nameof(DimmedPercent_SliderValue));
            }
        }
    }
    public Color RGBColor
    {
        get => rgbColor;
        set
        {
            if (rgbColor != value)
            {
                rgbColor = value;
                OnPropertyChanged(nameof(RGBColor));
                // Both names are raised because RGBDisplayColor returns this colour whenever the
                // light is on.
                OnPropertyChanged(nameof(RGBDisplayColor));
            }
        }
    }
    /// <summary>
    /// Returns the stored colour only when IsTurnedOn is true; false or null both give gray.
    /// rgbColor itself is kept, so turning the light back on shows it again.
    /// </summary>
    public Color RGBDisplayColor { get => IsTurnedOn.HasValue && (bool)IsTurnedOn ? rgbColor : Colors.Gray; }
    public int? ColorTemperature
    {
        get => colorTemperature;
        set
        {
            if (colorTemperature != value)
            {
                colorTemperature = value;
                // Same hold-back rule as brightness, governed by ColorTemperature_SliderEditing.
                if (!ColorTemperature_SliderEditing)
                    ColorTemperature_SliderValue = value;

                OnPropertyChanged(nameof(ColorTemperature));
                OnPropertyChanged(nameof(ColorTemperature_OutOfBounds));
            }
        }
    }
    public bool ColorTemperature_SliderEditing
    {
        get => colorTemperature_SliderEditing;
        set
        {
            if (colorTemperature_SliderEditing != value)
            {
                colorTemperature_SliderEditing = value;
                OnPropertyChanged(nameof(ColorTemperature_SliderEditing));
            }
        }
    }
    public int? ColorTemperature_SliderValue
    {
        get => colorTemperature_SliderValue;
        set
        {
            if (colorTemperature_SliderValue != value)
            {
                colorTemperature_SliderValue = value;
                OnPropertyChanged(nameof(ColorTemperature_SliderValue));
            }
        }
    }
    public int? White
    {
        get => white;
        set
        {
            if (white != value)
            {
                white = value;
                // White has no bounds or OutOfBounds property, so apart from the slider copy only
                // White is raised.
                if (!White_SliderEditing)
                    White_SliderValue = value;

                OnPropertyChanged(nameof(White));
            }
        }
    }
    public bool White_SliderEditing
    {
        get => white_SliderEditing;
        set
        {
            if (white_SliderEditing != value)
            {
                white_SliderEditing = value;
                OnPropertyChanged(nameof(White_SliderEditing));
            }
        }
    }
    public int? White_SliderValue
    {
        get => white_SliderValue;
        set
        {
            if (white_SliderValue != value)
            {
                white_SliderValue = value;
                OnPropertyChanged(nameof(White_SliderValue));
            }
        }
    }
    public List<string> Modes
    {
        get => modes;
        set
        {
            if (modes != value)
            {
                modes = value;
                OnPropertyChanged(nameof(Modes));
            }
        }
    }
    public string Mode
    {
        get => mode;

        set
        {
            if (mode != value)
            {
                mode = value;
                OnPropertyChanged(nameof(Mode));
            }
        }
    }
    public LayoutOptions DisplayNameAlignment
    {
        get
        {
            // Only the slider, mode and value flags decide the result: Start if any is true, else
            // Center. IsColorPaletteVisible and IsColorTemperatureSliderVisible also raise this
            // name, but the value returned is the same unless one of those three flags changed.
            return (IsSliderVisible || IsModeVisible || IsValueVisible) ? LayoutOptions.Start : LayoutOptions.Center;
        }
    }
    public string Unit
    {
        get => unit;
        set
        {
            if (Unit != value)
            {
                unit = value;
                OnPropertyChanged(nameof(Unit));
            }
        }

    }
    public double DimmedPercent_DataMinimum
    {
        get => dimmedPercent_DataMinimum;
        set
        {
            // Assigning NaN over NaN passes this check, since NaN never equals itself, and raises
            // both notifications again.
            if (dimmedPercent_DataMinimum != value)
            {
                dimmedPercent_DataMinimum = value;
                OnPropertyChanged(nameof(DimmedPercent_DataMinimum));
                OnPropertyChanged(nameof(DimmedPercent_OutOfBounds));
            }
        }
    }
    public double DimmedPercent_DataMaximum
    {
        get => dimmedPercent_DataMaximum;
        set
        {
            if (dimmedPercent_DataMaximum != value)
            {
                dimmedPercent_DataMaximum = value;
                OnPropertyChanged(nameof(DimmedPercent_DataMaximum));
                OnPropertyChanged(nameof(DimmedPercent_OutOfBounds));
            }
        }
    }
    public bool DimmedPercent_OutOfBounds
    {
        get
        {
            // A null DimmedPercent or a NaN bound makes that side false. With bounds 10 and 90, a
            // value of 95 gives true and a value of 40 gives false.
            return ((DimmedPercent < DimmedPercent_DataMinimum) || (DimmedPercent > dimmedPercent_DataMaximum));
        }
    }
    public double ColorTemperature_DataMinimum
    {
        get => colorTemperature_DataMinimum;
        set
        {
            if (colorTemperature_DataMinimum != value)
            {
                colorTemperature_DataMinimum = value;
                OnPropertyChanged(nameof(ColorTemperature_DataMinimum));
                OnPropertyChanged(nameof(ColorTemperature_OutOfBounds));
            }
        }
    }
    public double ColorTemperature_DataMaximum
    {
        get => colorTemperature_DataMaximum;
        set
        {
            if (colorTemperature_DataMaximum != value)
            {
                colorTemperature_DataMaximum = value;
                OnPropertyChanged(nameof(ColorTemperature_DataMaximum));
                OnPropertyChanged(nameof(ColorTemperature_OutOfBounds));
            }
        }
    }
    public bool ColorTemperature_OutOfBounds
    {
        get
        {
            // Same lifted comparison as brightness; for example, a temperature of 6500 with bounds
            // 2700 and 6000 gives true, and a null temperature gives false.
            return ((ColorTemperature < ColorTemperature_DataMinimum) || (ColorTemperature > colorTemperature_DataMaximum));
        }
    }
    public bool IsValueVisible
    {
        get => isValueVisible;
        set
        {
            if (isValueVisible != value)
            {
                isValueVisible = value;
                OnPropertyChanged(nameof(IsValueVisible));
                OnPropertyChanged(nameof(DisplayNameAlignment));
            }
        }
    }
    public bool IsSliderVisible
    {
        get => isSliderVisible;
        set
        {
            if (isSliderVisible != value)
            {
                isSliderVisible = value;
                OnPropertyChanged(nameof(IsSliderVisible));
                OnPropertyChanged(nameof(DisplayNameAlignment));
            }
        }
    }
    public bool IsColorPaletteVisible
    {
        get => isColorPaletteVisible;
        set
        {
            if (isColorPaletteVisible != value)
            {
                isColorPaletteVisible = value;
                OnPropertyChanged(nameof(IsColorPaletteVisible));
                OnPropertyChanged(nameof(DisplayNameAlignment));
            }
        }
    }
    public bool IsColorTemperatureSliderVisible
    {
        get => isColorTemperatureSliderVisible;
        set
        {
            if (isColorTemperatureSliderVisible != value)
            {
                isColorTemperatureSliderVisible = value;
                OnPropertyChanged(nameof(IsColorTemperatureSliderVisible));
                OnPropertyChanged(nameof(DisplayNameAlignment));
            }
        }
    }
    public bool IsWhiteSliderVisible
    {
        get => isWhiteSliderVisible;
        set
        {
            if (isWhiteSliderVisible != value)
            {
                isWhiteSliderVisible = value;
                // Unlike the other visibility setters, this one does not raise
                // DisplayNameAlignment.
                OnPropertyChanged(nameof(IsWhiteSliderVisible));
            }
        }
    }
    public bool IsModeVisible
    {
        get => isModeVisible;
        set
        {
            if (isModeVisible != value)
            {
                isModeVisible = value;
                OnPropertyChanged(nameof(IsModeVisible));
                OnPropertyChanged(nameof(DisplayNameAlignment));
            }
        }
    }
    public bool IsModeChangeable
    {
        get => isModeChangeable;
        set
        {
            if (isModeChangeable != value)
            {
                isModeChangeable = value;
                OnPropertyChanged(nameof(IsModeChangeable));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        // Synchronous and a no-op without subscribers; every caller passes an explicit nameof.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #region Icon Properties
    /// <summary>
    /// Uses the same icon key as the plain light widget, read once at construction.
    /// </summary>
    public string IconSource { get; } = Constants.SupportedDeviceIcons["Lightbulb"];
    #endregion
    public RGBWidgetValueModel() 
    {
        // The shared helper holds this handler, and through it this instance, weakly.
        AppThemeHelper.Instance.ThemeChanged += (_, _) => 
        {
            OnPropertyChanged(nameof(IconSource));
            // Of the two bound checks, only DimmedPercent_OutOfBounds is re-raised on a theme
            // change.
            OnPropertyChanged(nameof(DimmedPercent_OutOfBounds));
        };
    }
    public override bool Equals(object obj)
    {
        if (obj is RGBWidgetValueModel other) 
        {
            // Compares displayed state, including the derived alignment and both OutOfBounds
            // values. RGBColor, the three editing flags, Modes, Unit and the raw bounds are not
            // compared directly. Nullable Equals treats two nulls as equal, and string.Equals
            // accepts a null Mode.
            return other.IsTurnedOn.Equals(IsTurnedOn) &&
                other.DimmedPercent.Equals(DimmedPercent) &&
                other.DimmedPercent_SliderValue.Equals(DimmedPercent_SliderValue) &&
                other.ColorTemperature.Equals(ColorTemperature) &&
                other.ColorTemperature_SliderValue.Equals(ColorTemperature_SliderValue) &&
                other.White.Equals(White) &&
                other.White_SliderValue.Equals(White_SliderValue) &&
                string.Equals(other.Mode, Mode) &&
                other.DisplayNameAlignment.Equals(DisplayNameAlignment) &&
                other.DimmedPercent_OutOfBounds.Equals(DimmedPercent_OutOfBounds) &&
                other.ColorTemperature_OutOfBounds.Equals(ColorTemperature_OutOfBounds) &&
                other.IsValueVisible.Equals(IsValueVisible) &&
                other.IsModeVisible.Equals(IsModeVisible) &&
                other.IsModeChangeable.Equals(IsModeChangeable) &&
                other.IsSliderVisible.Equals(IsSliderVisible) &&
                other.IsColorPaletteVisible.Equals(IsColorPaletteVisible) &&
                other.IsColorTemperatureSliderVisible.Equals(IsColorTemperatureSliderVisible) &&
                other.IsWhiteSliderVisible.Equals(IsWhiteSliderVisible);
        }

        return false;
    }
    public override int GetHashCode()
    {
        // Adds exactly the members Equals compares, keeping equal instances on equal hashes;
        // because every member is mutable, the hash changes with them.
        var hash = new HashCode();

        hash.Add(IsTurnedOn);
        hash.Add(DimmedPercent);
        hash.Add(DimmedPercent_SliderValue);
        hash.Add(ColorTemperature);
        hash.Add(ColorTemperature_SliderValue);
        hash.Add(White);
        hash.Add(White_SliderValue);
        hash.Add(Mode);
        hash.Add(DisplayNameAlignment);
        hash.Add(DimmedPercent_OutOfBounds);
        hash.Add(ColorTemperature_OutOfBounds);
        hash.Add(IsValueVisible);
        hash.Add(IsModeVisible);
        hash.Add(IsModeChangeable);
        hash.Add(IsSliderVisible);
        hash.Add(IsColorPaletteVisible);
        hash.Add(IsColorTemperatureSliderVisible);
        hash.Add(IsWhiteSliderVisible);

        return hash.ToHashCode();
    }
}
