using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Graphics;

namespace TcIoTCommunicator.Models.WidgetModels;

/// <summary>
/// Represents a model for an LED widget value, including properties for controlling and displaying the state, color, and
/// mode of LED lights. Exposes bindable properties for UI integration, supports RGBW color management, and provides
/// metadata for visual updates and mode selection.
/// </summary>
/// <remarks><para> LEDWidgetValueModel is designed for use with MAUI data binding scenarios, enabling seamless 
/// updates of LED widget controls. All color and mode values are exposed as properties with change notification, 
/// allowing views to respond to state changes in real time. The model also provides helper methods for color scaling 
/// and equality comparison, facilitating advanced color manipulation and UI refresh logic. </para></remarks>
public class LEDWidgetValueModel : INotifyPropertyChanged
{
    #region Properties
    /// <summary>
    /// Gets the icon source path for the Lightbulb device icon.
    /// </summary>
    public string IconSource { get; } = Constants.SupportedDeviceIcons["Lightbulb"];

    /// <summary>
    /// Null means the state is not yet known, and the display colours then fall back to gray and
    /// transparent.
    /// </summary>
    private bool? isTurnedOn;

    /// <summary>
    /// Gets or sets a value indicating whether the device is turned on.
    /// </summary>
    /// <value><c>true</c> if the device is turned on; otherwise, <c>false</c>.</value>
    public bool? IsTurnedOn
    {
        get => isTurnedOn;
        set
        {
            if (isTurnedOn != value)
            {
                isTurnedOn = value;
                OnPropertyChanged();
                // Both derived colours depend on the on state, so both are notified here. Without
                // this, bound views would keep showing the previous on/off colour.
                OnPropertyChanged(nameof(RGBDisplayColor));
                OnPropertyChanged(nameof(RGBDisplayColorWhite));
            }
        }
    }

    private List<string>? modes;

    /// <summary>
    /// Gets or sets the list of available modes for the LED.
    /// </summary>
    public List<string>? Modes
    {
        get => modes;
        set
        {
            // Compares list references. Assigning a new list raises the event, but adding to or
            // removing from the current list does not.
            if (modes != value)
            {
                modes = value;
                OnPropertyChanged();
            }
        }
    }

    private string? mode;

    /// <summary>
    /// Gets or sets the current mode of the LED.
    /// </summary>
    public string? Mode
    {
        get => mode;
        set
        {
            if (mode != value)
            {
                mode = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the color of the LED.
    /// </summary>
    public Color RgbColor => Color.FromRgb(Red.Value / 32767.0, Green.Value / 32767.0, Blue.Value / 32767.0);

    /// <summary>
    /// Scales the specified RGB color components to ensure the largest component is at its maximum value.
    /// </summary>
    /// <param name="red">The red color component to be scaled.</param>
    /// <param name="green">The green color component to be scaled.</param>
    /// <param name="blue">The blue color component to be scaled.</param>
    /// <returns>Color: A Color object with the scaled red, green, and blue components.</returns>
    public Color GetScaledColor(int red, int green, int blue)
    {
        // The largest channel sets the scale. Equal channels, such as (100, 100, 100), scale to
        // full white.
        int maxValue = Math.Max(red, Math.Max(green, blue));
        // Guards the divisions below, since a zero maximum would make the scaling factor zero.
        if (maxValue == 0)
        {
            return Colors.Black;
        }
        // Stretches the colour so its largest channel reaches 32767 while the channel ratios are
        // kept. For example, (16384, 8192, 0) gives a factor of about 0.5 and about (32767, 16383,
        // 0), which is full red and half green. The int casts truncate toward zero.
        double scalingFactor = maxValue / 32767.0;
        int scaledRed = (int)(red / scalingFactor);
        int scaledGreen = (int)(green / scalingFactor);
        int scaledBlue = (int)(blue / scalingFactor);

        return Color.FromRgb(scaledRed / 32767.0, scaledGreen / 32767.0, scaledBlue / 32767.0);
    }

    /// <summary>
    /// Returns the grayscale color when the state is not yet defined.
    /// </summary>
    public Color RGBDisplayColor
    {
        get
        {
            // Gray means off or unknown, and any missing RGB channel counts as unknown. White is
            // not checked here, so a null White still allows a coloured result.
            if (IsTurnedOn is null || Red is null || Green is null || Blue is null || !IsTurnedOn.Value)
            {
                return Colors.Gray;
            }
            else if (((Red + Green) + Blue == 0) && White > 0)
            {
                return Colors.White;
            }
            else
            {
                // Also reached when the three channels sum to zero and White is null or not
                // positive, because a lifted comparison with null is false. GetScaledColor then
                // returns black.
                return GetScaledColor(Red.Value, Green.Value, Blue.Value);
            }
        }
    }

    /// <summary>
    /// Returns the white channel display color, or transparent when the state is not yet defined.
    /// </summary>
    public Color RGBDisplayColorWhite
    {
        get
        {
            // Transparent when off or unknown, so the white overlay adds nothing on top of the RGB
            // colour.
            if (IsTurnedOn is null || White is null || !IsTurnedOn.Value)
            {
                return Colors.Transparent;
            }
            else
            {
                // The alpha byte is White scaled from 0..32767 down to 0..255 with integer
                // division, followed by white RGB. For example, 32767 gives FF (opaque white) and
                // 16384 gives 16384*255/32767 = 127, so "7FFFFFFF". White is assumed to stay
                // within 0..32767 so the alpha fits in two hex digits.
                return Color.FromArgb($"{White.Value * 255 / 32767:X2}FFFFFF");
            }
        }
    }

    private int? red;

    /// <summary>
    /// Gets or sets the red component of the LED.
    /// </summary>
    public int? Red
    {
        get => red;
        set
        {
            if (red != value)
            {
                red = value;
                // The slider follows the device value only while the user is not dragging it.
                // Otherwise an incoming update would move the slider out from under the user's
                // finger. The slider value is updated before Red is notified.
                if (!Red_SliderEditing)
                {
                    Red_SliderValue = value;
                }
                OnPropertyChanged();
                // Red feeds RGBDisplayColor, so that binding has to be refreshed along with Red
                // itself.
                OnPropertyChanged(nameof(RGBDisplayColor));
            }
        }
    }

    private bool red_SliderEditing;

    /// <summary>
    /// Gets or sets a value indicating whether the red slider is currently being edited.
    /// </summary>
    public bool Red_SliderEditing
    {
        get => red_SliderEditing;
        set
        {
            if (red_SliderEditing != value)
            {
                red_SliderEditing = value;
                OnPropertyChanged();
            }
        }
    }

    private int? red_SliderValue;

    /// <summary>
    /// Gets or sets the value of the red slider.
    /// </summary>
    public int? Red_SliderValue
    {
        get => red_SliderValue;
        set
        {
            if (red_SliderValue != value)
            {
                red_SliderValue = value;
                OnPropertyChanged();
            }
        }
    }

    private int? green;

    /// <summary>
    /// Gets or sets the green component of the LED.
    /// </summary>
    public int? Green
    {
        get => green;
        set
        {
            if (green != value)
            {
                green = value;
                // Same rule as red: the slider value is left alone while the green slider is being
                // edited.
                if (!Green_SliderEditing)
                {
                    Green_SliderValue = value;
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(RGBDisplayColor));
            }
        }
    }

    private bool green_SliderEditing;

    /// <summary>
    /// Gets or sets a value indicating whether the green slider is currently being edited.
    /// </summary>
    public bool Green_SliderEditing
    {
        get => green_SliderEditing;
        set
        {
            if (green_SliderEditing != value)
            {
                green_SliderEditing = value;
                OnPropertyChanged();
            }
        }
    }

    private int? green_SliderValue;

    /// <summary>
    /// Gets or sets the value of the green slider.
    /// </summary>
    public int? Green_SliderValue
    {
        get => green_SliderValue;
        set
        {
            if (green_SliderValue != value)
            {
                green_SliderValue = value;
                OnPropertyChanged();
            }
        }
    }

    private int? blue;

    /// <summary>
    /// Gets or sets the blue component of the LED.
    /// </summary>
    public int? Blue
    {
        get => blue;
        set
        {
            if (blue != value)
            {
                blue = value;
                // Same rule as red: the slider value is left alone while the blue slider is being
                // edited.
                if (!Blue_SliderEditing)
                {
                    Blue_SliderValue = value;
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(RGBDisplayColor));
            }
        }
    }

    private bool blue_SliderEditing;

    /// <summary>
    /// Gets or sets a value indicating whether the blue slider is currently being edited.
    /// </summary>
    public bool Blue_SliderEditing
    {
        get => blue_SliderEditing;
        set
        {
            if (blue_SliderEditing != value)
            {
                blue_SliderEditing = value;
                OnPropertyChanged();
            }
        }
    }

    private int? blue_SliderValue;

    /// <summary>
    /// Gets or sets the value of the blue slider.
    /// </summary>
    public int? Blue_SliderValue
    {
        get => blue_SliderValue;
        set
        {
            if (blue_SliderValue != value)
            {
                blue_SliderValue = value;
                OnPropertyChanged();
            }
        }
    }

    private int? white;

    /// <summary>
    /// Gets or sets the white component of the LED.
    /// </summary>
    public int? White
    {
        get => white;
        set
        {
            if (white != value)
            {
                white = value;
                // Same rule as red: the slider value is left alone while the white slider is being
                // edited.
                if (!White_SliderEditing)
                {
                    White_SliderValue = value;
                }
                OnPropertyChanged();
                // White feeds the alpha of RGBDisplayColorWhite, and RGBDisplayColor while the
                // three channels are zero, so both bindings have to be refreshed along with White.
                OnPropertyChanged(nameof(RGBDisplayColor));
                OnPropertyChanged(nameof(RGBDisplayColorWhite));
            }
        }
    }

    private bool white_SliderEditing;

    /// <summary>
    /// Gets or sets a value indicating whether the white slider is currently being edited.
    /// </summary>
    public bool White_SliderEditing
    {
        get => white_SliderEditing;
        set
        {
            if (white_SliderEditing != value)
            {
                white_SliderEditing = value;
                OnPropertyChanged();
            }
        }
    }

    private int? white_SliderValue;

    /// <summary>
    /// Gets or sets the value of the white slider.
    /// </summary>
    public int? White_SliderValue
    {
        get => white_SliderValue;
        set
        {
            if (white_SliderValue != value)
            {
                white_SliderValue = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// The palette is shown by default, while every other visibility flag starts hidden.
    /// </summary>
    private bool isColorPaletteVisible = true;

    /// <summary>
    /// Gets or sets a value indicating whether a color palette should be displayed.
    /// </summary>
    public bool IsColorPaletteVisible
    {
        get => isColorPaletteVisible;
        set  
            { if (isColorPaletteVisible != value)
            {
                isColorPaletteVisible = value;
                OnPropertyChanged();
            }
        }
    }
    private bool isRedVisible;

    /// <summary>
    /// Gets or sets a value indicating whether the red color component is visible.
    /// </summary>
    public bool IsRedVisible
    {
        get => isRedVisible;
        set
        {
            if (isRedVisible != value)
            {
                isRedVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isGreenVisible;

    /// <summary>
    /// Gets or sets a value indicating whether the green color component is visible.
    /// </summary>
    public bool IsGreenVisible
    {
        get => isGreenVisible;
        set
        {
            if (isGreenVisible != value)
            {
                isGreenVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isBlueVisible;

    /// <summary>
    /// Gets or sets a value indicating whether the blue color component is visible.
    /// </summary>
    public bool IsBlueVisible
    {
        get => isBlueVisible;
        set
        {
            if (isBlueVisible != value)
            {
                isBlueVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isWhiteVisible;

    /// <summary>
    /// Gets or sets a value indicating whether the white color component is visible.
    /// </summary>
    public bool IsWhiteVisible
    {
        get => isWhiteVisible;
        set
        {
            if (isWhiteVisible != value)
            {
                isWhiteVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isModeVisible;

    /// <summary>
    /// Gets or sets a value indicating whether the mode is visible.
    /// </summary>
    public bool IsModeVisible
    {
        get => isModeVisible;
        set
        {
            if (isModeVisible != value)
            {
                isModeVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isModeChangeable;

    /// <summary>
    /// Gets or sets a value indicating whether the mode is changeable.
    /// </summary>
    public bool IsModeChangeable
    {
        get => isModeChangeable;
        set
        {
            if (isModeChangeable != value)
            {
                isModeChangeable = value;
                OnPropertyChanged();
            }
        }
    }

    #endregion Properties
    /// <summary>
    /// PropertyChanged: Raised when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// OnPropertyChanged: Notifies listeners that a property value has changed.
    /// </summary>
    /// <param name="propertyName">The name of the property that changed.</param>
    private void OnPropertyChanged([CallerMemberName] string? propertyName = "")
    {
        // CallerMemberName fills in the calling setter's property name, so only the derived colour
        // notifications pass a name explicitly.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns><c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.</returns>
    public override bool Equals(object? obj)
    {
        // Compares all device values, slider values, modes and visibility flags. The editing flags
        // and IconSource are left out, so two models that differ only in whether a slider is being
        // dragged are equal. Modes is compared by list reference, not by content.
        if (obj is not LEDWidgetValueModel other)
        {
            return false;
        }
        else if (other.IsTurnedOn.Equals(IsTurnedOn) 
            && other.Red.Equals(Red)
            && other.Red_SliderValue.Equals(Red_SliderValue)
            && other.Green.Equals(Green)
            && other.Green_SliderValue.Equals(Green_SliderValue)
            && other.Blue.Equals(Blue)
            && other.Blue_SliderValue.Equals(Blue_SliderValue)
            && other.White.Equals(White)
            && other.White_SliderValue.Equals(White_SliderValue)
            && Equals(other.Mode, Mode)
            && Equals(other.Modes, Modes)
            && other.IsColorPaletteVisible.Equals(IsColorPaletteVisible)
            && other.IsRedVisible.Equals(IsRedVisible)
            && other.IsGreenVisible.Equals(IsGreenVisible)
            && other.IsBlueVisible.Equals(IsBlueVisible)
            && other.IsWhiteVisible.Equals(IsWhiteVisible)
            && other.IsModeVisible.Equals(IsModeVisible)
            && other.IsModeChangeable.Equals(IsModeChangeable))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Serves as the default hash function.
    /// </summary>
    /// <returns>A hash code for the current object.</returns>
    public override int GetHashCode()
    {
        // Must add the same members that Equals compares, so that equal models always produce
        // equal hash codes. Modes is hashed by reference, matching Equals.
        var hashCode = new HashCode();
        hashCode.Add(IsTurnedOn);
        hashCode.Add(Red);
        hashCode.Add(Red_SliderValue);
        hashCode.Add(Green);
        hashCode.Add(Green_SliderValue);
        hashCode.Add(Blue);
        hashCode.Add(Blue_SliderValue);
        hashCode.Add(White);
        hashCode.Add(White_SliderValue);
        hashCode.Add(Mode);
        hashCode.Add(Modes);
        hashCode.Add(IsColorPaletteVisible);
        hashCode.Add(IsRedVisible);
        hashCode.Add(IsGreenVisible);
        hashCode.Add(IsBlueVisible);
        hashCode.Add(IsWhiteVisible);
        hashCode.Add(IsModeVisible);
        hashCode.Add(IsModeChangeable);
        return hashCode.ToHashCode();
    }
}
