/*
 * Holds the displayed on/off and mode state of a plug widget and notifies bindings through
 * INotifyPropertyChanged. Each setter stores a value only when it differs and raises just its own
 * name, since no property here is derived from another. Equals and GetHashCode cover IsTurnedOn,
 * Mode and the two mode flags, while the Modes list is left out of both.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public class PlugWidgetValueModel : INotifyPropertyChanged
{
    private bool? isTurnedOn;
    private List<string> modes;
    private string mode;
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
    public List<string> Modes
    {
        get => modes;
        set
        {
            // Reference comparison: a new list with the same items still raises Modes, while
            // editing the current list raises nothing.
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
    public bool IsModeVisible
    {
        get => isModeVisible;
        set
        {
            if (isModeVisible != value)
            {
                isModeVisible = value;
                OnPropertyChanged(nameof(IsModeVisible));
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
    /// <summary>
    /// Synchronous and a no-op without subscribers; each caller passes an explicit nameof.
    /// </summary>
    void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #region Icon Properties
    /// <summary>
    /// Read once at construction, so the string never changes; the theme handler only prompts
    /// bindings to read it again.
    /// </summary>
    public string IconSource { get; } = Constants.SupportedDeviceIcons["Plug"];
    #endregion
    public PlugWidgetValueModel()
    {
        // Re-raises IconSource on a theme change so bindings read it again. The shared helper holds
        // the handler weakly.
        AppThemeHelper.Instance.ThemeChanged += (_, _) => 
        {
            OnPropertyChanged(nameof(IconSource));
        };
    }
    public override bool Equals(object obj)
    {
        if (obj is PlugWidgetValueModel other)
        {
            // Two null IsTurnedOn values compare equal and string.Equals accepts a null Mode on
            // either side, so two freshly created instances are equal.
            return other.IsTurnedOn.Equals(IsTurnedOn) &&
                string.Equals(other.Mode, Mode) &&
                other.IsModeVisible.Equals(IsModeVisible) &&
                other.IsModeChangeable.Equals(IsModeChangeable);
        }

        return false;
    }
    public override int GetHashCode()
    {
        // Combines exactly the members Equals compares, so equal instances hash alike; the hash
        // shifts whenever one of these properties changes.
        return HashCode.Combine(IsTurnedOn, Mode, IsModeVisible, IsModeChangeable);
    }
}
