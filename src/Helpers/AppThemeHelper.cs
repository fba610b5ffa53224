namespace TcIoTCommunicator.Helpers;

/// <summary>
/// Holds the app's current theme and tells listeners when it changes. It follows
/// Application.RequestedThemeChanged itself; the first use may come from the MQTT thread.
/// </summary>
public class AppThemeHelper
{
    private static readonly Lazy<AppThemeHelper> instance = new(() => new AppThemeHelper());

    public static AppThemeHelper Instance => instance.Value;

    public event EventHandler ThemeChanged;

    public AppTheme CurrentTheme { get; private set; }

    private AppThemeHelper()
    {
        CurrentTheme = Application.Current?.RequestedTheme ?? AppTheme.Unspecified;

        if (Application.Current != null)
        {
            Application.Current.RequestedThemeChanged += (_, e) =>
            {
                CurrentTheme = e.RequestedTheme;
                ThemeChanged?.Invoke(this, EventArgs.Empty);
            };
        }
    }
}
