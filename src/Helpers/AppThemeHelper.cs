namespace TcIoTCommunicator.Helpers;

/// <summary>
/// Holds the app's current theme and tells listeners when it changes. It follows
/// Application.RequestedThemeChanged itself; the first use may come from the MQTT thread.
/// Listeners are held weakly, so models and pages that subscribe can still be collected.
/// </summary>
public class AppThemeHelper
{
    private static readonly Lazy<AppThemeHelper> instance = new(() => new AppThemeHelper());

    public static AppThemeHelper Instance => instance.Value;

    private readonly WeakEventManager themeChangedManager = new();

    public event EventHandler ThemeChanged
    {
        add => themeChangedManager.AddEventHandler(value);
        remove => themeChangedManager.RemoveEventHandler(value);
    }

    public AppTheme CurrentTheme { get; private set; }

    private AppThemeHelper()
    {
        CurrentTheme = Application.Current?.RequestedTheme ?? AppTheme.Unspecified;

        if (Application.Current != null)
        {
            Application.Current.RequestedThemeChanged += (_, e) =>
            {
                CurrentTheme = e.RequestedTheme;
                themeChangedManager.HandleEvent(this, EventArgs.Empty, nameof(ThemeChanged));
            };
        }
    }
}
