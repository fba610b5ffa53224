/*
 * Holds the bindable state of a ventilation widget: on state, current reading, requested value,
 * mode and unit, data bounds and section visibility. ValueRequest is mirrored into
 * ValueRequest_SliderValue unless the slider is being edited, so device updates do not move the
 * slider while the user holds it. OutOfBounds is derived from CurrentValue and the two bounds, so
 * each of them re-raises it. A theme change re-raises the three icon sources and OutOfBounds.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public class VentilationWidgetValueModel : INotifyPropertyChanged
{
    /// <summary>
    /// These three icon strings are looked up once at construction and never reassigned.
    /// </summary>
    public string IconSource { get; } = Constants.SupportedDeviceIcons["Fan"];
    public string SliderMinIconSource { get; } = Constants.SupportedDeviceIcons["Co2"];
    public string SliderMaxIconSource { get; } = Constants.SupportedDeviceIcons["Co2_Filled"];
    private bool? isTurnedOn;
    public bool? IsTurnedOn
    {
        get => isTurnedOn;
        set
        {
            if (isTurnedOn != value)
            {
                isTurnedOn = value;
                OnPropertyChanged();
            }
        }
    }

    private int? currentValue;
    public int? CurrentValue
    {
        get => currentValue;
        set
        {
            if (currentValue != value)
            {
                currentValue = value;
                OnPropertyChanged();
                // OutOfBounds depends on CurrentValue, so bindings are told to read it again.
                OnPropertyChanged(nameof(OutOfBounds));
            }
        }
    }

    /// <summary>
    /// While true, ValueRequest updates leave ValueRequest_SliderValue unchanged; nothing in this
    /// class sets or clears it.
    /// </summary>
    private bool currentValueSliderEditing;
    public bool CurrentValueSliderEditing
    {
        get => currentValueSliderEditing;
        set
        {
            if (currentValueSliderEditing != value)
            {
                currentValueSliderEditing = value;

                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// The value bound to the slider; it can hold a user's pending choice that differs from
    /// ValueRequest.
    /// </summary>
    private int? valueRequest_SliderValue;
    public int? ValueRequest_SliderValue
    {
        get => valueRequest_SliderValue;
        set
        {
            if (valueRequest_SliderValue != value)
            {
                valueRequest_SliderValue = value;

                OnPropertyChanged();
            }
        }
    }

    private int? valueRequest;
    public int? ValueRequest
    {
        get => valueRequest;
        set
        {
            if (valueRequest != value)
            {
                valueRequest = value;

                // Unlike the time switch pickers, a null request is copied too, which clears the
                // slider value.
                if (!CurrentValueSliderEditing)
                {
                    ValueRequest_SliderValue = value;
                }

                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Compares references only, so changing the contents of the same list raises nothing.
    /// </summary>
    private List<string> modes;
    public List<string> Modes
    {
        get => modes;
        set
        {
            if (modes != value)
            {
                modes = value;
                OnPropertyChanged();
            }
        }
    }

    private string mode;
    public string Mode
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

    private string unit;
    public string Unit
    {
        get => unit;
        set
        {
            if (unit != value)
            {
                unit = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// NaN until set. NaN compares false both ways, so OutOfBounds stays false while a bound is
    /// unset, and reassigning NaN still notifies.
    /// </summary>
    private double dataMinimum = double.NaN;
    public double DataMinimum
    {
        get => dataMinimum;
        set
        {
            if (dataMinimum != value)
            {
                dataMinimum = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(OutOfBounds));
            }
        }
    }

    private double dataMaximum = double.NaN;
    public double DataMaximum
    {
        get => dataMaximum;
        set
        {
            if (dataMaximum != value)
            {
                dataMaximum = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(OutOfBounds));
            }
        }
    }

    public bool OutOfBounds
    {
        get
        {
            // Lifted comparisons of int? with double make each test false for a null CurrentValue
            // or a NaN bound. With bounds 0 and 100, a reading of 120 gives true and 100 gives
            // false.
            return CurrentValue > DataMaximum || CurrentValue < DataMinimum;
        }
    }

    private bool isOnSwitchVisible;
    public bool IsOnSwitchVisible
    {
        get => isOnSwitchVisible;
        set
        {
            if (isOnSwitchVisible != value)
            {
                isOnSwitchVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isValueRequestVisible;
    public bool IsValueRequestVisible
    {
        get => isValueRequestVisible;
        set
        {
            if (isValueRequestVisible != value)
            {
                isValueRequestVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isSliderVisible;
    public bool IsSliderVisible
    {
        get => isSliderVisible;
        set
        {
            if (isSliderVisible != value)
            {
                isSliderVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isModeVisible;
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

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    public VentilationWidgetValueModel()
    {
        AppThemeHelper.Instance.ThemeChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(IconSource));
            OnPropertyChanged(nameof(SliderMinIconSource));
            OnPropertyChanged(nameof(SliderMaxIconSource));
            // OutOfBounds is re-raised along with the icons, so anything bound to it is read again
            // after a theme switch.
            OnPropertyChanged(nameof(OutOfBounds));
        };
    }

    public override bool Equals(object? obj)
    {
        if (obj is VentilationWidgetValueModel other)
        {
            // OutOfBounds is compared instead of the bounds themselves, so models with different
            // bounds but the same in-range or out-of-range result are equal. Modes and
            // CurrentValueSliderEditing are not compared.
            return
                other.IsTurnedOn.Equals(IsTurnedOn) &&
                other.CurrentValue.Equals(CurrentValue) &&
                other.ValueRequest_SliderValue.Equals(ValueRequest_SliderValue) &&
                other.ValueRequest.Equals(ValueRequest) &&
                string.Equals(other.Mode, Mode) &&
                string.Equals(other.Unit, Unit) &&
                other.OutOfBounds.Equals(OutOfBounds) &&
                other.IsOnSwitchVisible.Equals(IsOnSwitchVisible) &&
                other.IsValueRequestVisible.Equals(IsValueRequestVisible) &&
                other.IsSliderVisible.Equals(IsSliderVisible) &&
                other.IsModeVisible.Equals(IsModeVisible) &&
                other.IsModeChangeable.Equals(IsModeChangeable)
            ;
        }

        return false;
    }

    public override int GetHashCode()
    {
        // A 15-member tuple hashes the compared members plus the three icon strings; tuples longer
        // than seven elements nest, and their GetHashCode covers every member.
        return (
            IsTurnedOn, CurrentValue, ValueRequest_SliderValue, ValueRequest,
            Mode, IconSource, SliderMinIconSource,
            SliderMaxIconSource, Unit, OutOfBounds, IsOnSwitchVisible,
            IsValueRequestVisible, IsSliderVisible, IsModeVisible, IsModeChangeable
        ).GetHashCode();
    }
}
