/*
 * Holds the displayed state of a dimmable light widget and raises INotifyPropertyChanged events so
 * bound UI updates. Each setter stores a new value only when it differs from the current one. It
 * then raises its own name plus any derived property that depends on it: DimmedPercent,
 * DataMinimum and DataMaximum also raise OutOfBounds, and the three visibility flags raise
 * DisplayNameAlignment. DimmedPercent is copied into the slider's own value unless SliderEditing
 * is true. Equals and GetHashCode cover the same set of displayed values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public class LightingWidgetValueModel : INotifyPropertyChanged 
{
    private bool? isTurnedOn;
    private int? dimmedPercent;
    private bool sliderEditing;
    /// <summary>
    /// Value the slider binds to, kept apart from dimmedPercent so updates to DimmedPercent can be
    /// held back while SliderEditing is true.
    /// </summary>
    private int? dimmedPercent_SliderValue;

    /// <summary>
    /// NaN means no bound is set: any comparison with NaN is false, so OutOfBounds stays false
    /// until a real limit is assigned.
    /// </summary>
    private double dataMinimum = double.NaN;
    private double dataMaximum = double.NaN;

    private List<string> modes;
    private string mode;
    private string unit;

    private bool isValueVisible;
    private bool isSliderVisible;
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
                // While the slider is being edited, the new value is not pushed into
                // DimmedPercent_SliderValue, so the slider position does not move under the user.
                // Setting SliderEditing back to false does not resync it; the next change of
                // DimmedPercent does.
                if (!SliderEditing)
                    DimmedPercent_SliderValue = value;

                OnPropertyChanged(nameof(DimmedPercent));
                // OutOfBounds is computed from DimmedPercent, so it is raised here too; otherwise
                // bindings would keep the old result.
                OnPropertyChanged(nameof(OutOfBounds));
            }
        }
    }
    public bool SliderEditing 
    { 
        get => sliderEditing;

        set
        {
            if(sliderEditing != value)
            {
                sliderEditing = value;
                OnPropertyChanged(nameof(SliderEditing));
            }
        }
    }
    public int? DimmedPercent_SliderValue 
    { 
        get => dimmedPercent_SliderValue;

        set
        {
            if(dimmedPercent_SliderValue != value)
            {
                dimmedPercent_SliderValue = value;
                OnPropertyChanged(nameof(DimmedPercent_SliderValue));
            }
        }
    }
    public List<string> Modes
    {
        get => modes;
        set 
        {
            // Compares list references: assigning a new list with the same items raises Modes,
            // while changing items inside the current list raises nothing.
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
            // Start when any of the slider, mode or value is shown, Center when none is; for
            // example, only IsModeVisible true gives Start.
            return (IsSliderVisible || IsModeVisible || IsValueVisible) ? LayoutOptions.Start : LayoutOptions.Center;
        }
    }
    public string Unit
    {
        get => unit; 
        set
        {
            if(Unit != value)
            {
                unit = value;
                OnPropertyChanged(nameof(Unit));
            }
        }

    }
    public double DataMinimum
    {
        get => dataMinimum;
        set
        {
            // Because NaN never equals itself, assigning NaN while the value is already NaN still
            // passes this check and raises both notifications.
            if (DataMinimum != value)
            {
                dataMinimum = value;
                OnPropertyChanged(nameof(DataMinimum));
                OnPropertyChanged(nameof(OutOfBounds));
            }
        }
    }
    public double DataMaximum
    {
        get => dataMaximum;
        set
        {
            if (DataMaximum != value)
            {
                dataMaximum = value;
                OnPropertyChanged(nameof(DataMaximum));
                OnPropertyChanged(nameof(OutOfBounds));
            }
        }
    }
    public bool OutOfBounds
    {
        get 
        {
            // Lifted nullable comparisons: a null DimmedPercent or a NaN bound makes that side
            // false. With bounds 0 and 100, a value of 120 gives true, 50 gives false, and null
            // gives false.
            return ((DimmedPercent < DataMinimum) || (DimmedPercent > dataMaximum));
        }
    }
    public bool IsValueVisible
    {
        get => isValueVisible;
        set
        {
            if(isValueVisible != value)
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
            if(isModeChangeable != value)
            {
                isModeChangeable = value;
                OnPropertyChanged(nameof(IsModeChangeable));
            }
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raises PropertyChanged synchronously on the setter's thread; with no subscribers the
    /// null-conditional call does nothing. Every caller here passes an explicit nameof, so the
    /// CallerMemberName default is not used.
    /// </summary>
    void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #region Icon Properties
    /// <summary>
    /// Looked up once per instance; the property keeps returning that string, and the theme handler
    /// only re-raises its name so bindings read it again.
    /// </summary>
    public string IconSource { get; } = Constants.SupportedDeviceIcons["Lightbulb"];
    #endregion
    public LightingWidgetValueModel() 
    {
        // The shared helper holds this handler, and through it this instance, weakly.
        AppThemeHelper.Instance.ThemeChanged += (_, _) => 
        {
            OnPropertyChanged(nameof(IconSource));
            // OutOfBounds keeps its value here, but raising it makes bindings that depend on it
            // evaluate again after a theme change.
            OnPropertyChanged(nameof(OutOfBounds));
        };
    }
    public override bool Equals(object obj)
    {
        if (obj is LightingWidgetValueModel other)
        {
            // Compares displayed state, including the derived DisplayNameAlignment and
            // OutOfBounds; SliderEditing, Modes, Unit and the bounds themselves are not compared
            // directly. Nullable Equals treats two nulls as equal, and string.Equals is ordinal
            // and accepts a null Mode on either side.
            return other.IsTurnedOn.Equals(IsTurnedOn) &&
                other.DimmedPercent.Equals(DimmedPercent) &&
                other.DimmedPercent_SliderValue.Equals(DimmedPercent_SliderValue) &&
                string.Equals(other.Mode, Mode) &&
                other.DisplayNameAlignment.Equals(DisplayNameAlignment) &&
                other.OutOfBounds.Equals(OutOfBounds) &&
                other.IsValueVisible.Equals(IsValueVisible) &&
                other.IsModeVisible.Equals(IsModeVisible) &&
                other.IsModeChangeable.Equals(IsModeChangeable) &&
                other.IsSliderVisible.Equals(IsSliderVisible);
        }

        return false;
    }
    public override int GetHashCode()
    {
        // Adds exactly the members Equals compares, so equal instances get equal hashes. The hash
        // changes whenever any of them changes, so an instance must not be mutated while it is a
        // key in a hashed collection.
        var hash = new HashCode();

        hash.Add(IsTurnedOn);
        hash.Add(DimmedPercent);
        hash.Add(DimmedPercent_SliderValue);
        hash.Add(Mode);
        hash.Add(DisplayNameAlignment);
        hash.Add(OutOfBounds);
        hash.Add(IsValueVisible);
        hash.Add(IsModeVisible);
        hash.Add(IsModeChangeable);
        hash.Add(IsSliderVisible);

        return hash.ToHashCode();
    }
}
