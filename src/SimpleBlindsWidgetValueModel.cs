/*
 * Holds the bindable display state of a blinds widget and notifies listeners only when a property
 * actually changes. Setting Progress also picks IconSource from one of four quarter bands. Changes
 * to the position data bounds re-raise Progress so bindings read it again, and a theme change
 * re-raises IconSource. Equality and hashing use the up and down flags, the position value, the
 * icon and slider visibility, but not Progress or the bounds.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public class SimpleBlindsWidgetValueModel : INotifyPropertyChanged
{
    private bool? positionUp;
    private bool? positionDown;
    private int? positionValue;
    private double? progress;
    private string iconSource;
    private bool isPositionSliderVisible;

    public bool? PositionUp
    {
        get => positionUp;
        set
        {
            if (positionUp != value)
            {
                positionUp = value;
                OnPropertyChanged();
            }
        }
    }

    public bool? PositionDown
    {
        get => positionDown;
        set
        {
            if (positionDown != value)
            {
                positionDown = value;
                OnPropertyChanged();
            }
        }
    }

    public int? PositionValue
    {
        get => positionValue;
        set
        {
            if (positionValue != value)
            {
                positionValue = value;
                OnPropertyChanged();
            }
        }
    }

    public double? Progress
    {
        get => progress;
        set
        {
            if (progress != value)
            {
                progress = value;
                OnPropertyChanged();

                // Each band includes its upper end, so 0.25 gives Blinds_0, 0.3 gives Blinds_25
                // and 1.0 gives Blinds. A lifted comparison with null or NaN is false, so a null,
                // NaN, negative or above-one value matches no band and falls through to the last
                // branch, which also uses Blinds.
                if (0.0 <= value && value <= 0.25)
                {
                    IconSource = Constants.SupportedDeviceIcons["Blinds_0"];
                }
                else if (0.25 < value && value <= 0.5)
                {
                    IconSource = Constants.SupportedDeviceIcons["Blinds_25"];
                }
                else if (0.5 < value && value <= 0.75)
                {
                    IconSource = Constants.SupportedDeviceIcons["Blinds_50"];
                }
                else if (0.75 < value && value <= 1.0)
                {
                    IconSource = Constants.SupportedDeviceIcons["Blinds"];
                }
                else
                {
                    IconSource = Constants.SupportedDeviceIcons["Blinds"];
                }
            }
        }
    }

    public string IconSource
    {
        get => iconSource;
        set
        {
            if (iconSource != value)
            {
                iconSource = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Starts as NaN, and NaN never equals itself, so assigning NaN again still passes the change
    /// check and raises both notifications.
    /// </summary>
    private double positionDataMinimum = double.NaN;
    public double PositionDataMinimum
    {
        get => positionDataMinimum;
        set
        {
            if (positionDataMinimum != value)
            {
                positionDataMinimum = value;
                OnPropertyChanged();
                // Progress is not recalculated here; the extra notification only makes bindings
                // read Progress again against the new bound.
                OnPropertyChanged(nameof(Progress));
            }
        }
    }

    private double positionDataMaximum = double.NaN;
    public double PositionDataMaximum
    {
        get => positionDataMaximum;
        set
        {
            if (positionDataMaximum != value)
            {
                positionDataMaximum = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Progress));
            }
        }
    }

    public bool IsPositionSliderVisible
    {
        get => isPositionSliderVisible;
        set
        {
            if (isPositionSliderVisible != value)
            {
                isPositionSliderVisible = value;
                OnPropertyChanged();
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// With no argument, CallerMemberName supplies the calling property's name; dependent
    /// properties pass theirs through nameof.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    public SimpleBlindsWidgetValueModel()
    {
        // Re-raises IconSource after a theme switch so bindings read it again; the stored string
        // itself is not changed.
        AppThemeHelper.Instance.ThemeChanged += (_, _) => OnPropertyChanged(nameof(IconSource));
    }

    public override bool Equals(object? obj)
    {
        if (obj is SimpleBlindsWidgetValueModel other)
        {
            // Progress and the bounds are not compared, but IconSource is, so two models whose
            // Progress falls in different bands are still unequal.
            return
                other.PositionDown.Equals(PositionDown) &&
                other.PositionUp.Equals(PositionUp) &&
                other.PositionValue.Equals(PositionValue) &&
                string.Equals(other.IconSource, IconSource) &&
                other.IsPositionSliderVisible.Equals(IsPositionSliderVisible)
            ;
        }

        return false;
    }

    public override int GetHashCode()
    {
        // Combines the same five members Equals compares, so equal models hash alike.
        return HashCode.Combine(PositionDown, PositionUp, PositionValue, IconSource, IsPositionSliderVisible);
    }
}
