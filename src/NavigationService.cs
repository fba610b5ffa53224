using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;

namespace TcIoTCommunicator;

/// <summary>
/// Navigation, alerts, action sheets, popups and toasts for the whole app. It keeps no page of its
/// own: each call finds its target from the first window's page. On a phone that is a
/// NavigationPage around MainView; in tablet mode a MainViewTablet whose Detail holds the stack.
/// Every call may come from an MQTT or timer thread, so each one goes to the main thread itself.
/// </summary>
public class NavigationService
{
    private static readonly NavigationService instance = new();

    public static NavigationService GetInstance() => instance;

    private static Page RootPage => Application.Current.Windows[0].Page;

    private static INavigation Navigation => RootPage is FlyoutPage tablet ? tablet.Detail.Navigation : RootPage.Navigation;

    public Task PushAsync(Page page, bool animated = true)
    {
        return MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(page, animated));
    }

    public Task PopAsync()
    {
        return MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
    }

    public Task PopToRootAsync(bool animated)
    {
        return MainThread.InvokeOnMainThreadAsync(() => Navigation.PopToRootAsync(animated));
    }

    public void InsertPageBefore(Page page, Page before)
    {
        MainThread.BeginInvokeOnMainThread(() => Navigation.InsertPageBefore(page, before));
    }

    public Task ShowAlert(string title, string message, string cancel)
    {
        return MainThread.InvokeOnMainThreadAsync(() => RootPage.DisplayAlertAsync(title, message, cancel));
    }

    public Task<bool> ShowAlert(string title, string message, string accept, string cancel)
    {
        return MainThread.InvokeOnMainThreadAsync(() => RootPage.DisplayAlertAsync(title, message, accept, cancel));
    }

    /// <summary>
    /// Returns the chosen button's text, or the cancel text when the sheet is dismissed.
    /// </summary>
    public async Task<string> ShowActionSheet(string title, List<string> buttons, string cancel)
    {
        string choice = await MainThread.InvokeOnMainThreadAsync(() => RootPage.DisplayActionSheetAsync(title, cancel, null, buttons.ToArray()));

        return choice ?? cancel;
    }

    public void ShowPopup(Popup popup)
    {
        MainThread.BeginInvokeOnMainThread(() => RootPage.ShowPopup(popup));
    }

    /// <summary>
    /// Shows a short message at the bottom of the screen for the given seconds, with an optional
    /// action button.
    /// </summary>
    public void ShowToast(string text, Color background, Color textColor = null, double seconds = 2, Action action = null, string actionText = null)
    {
        var options = new SnackbarOptions { BackgroundColor = background, TextColor = textColor ?? Colors.White, ActionButtonTextColor = textColor ?? Colors.White };

        MainThread.BeginInvokeOnMainThread(() => Snackbar.Make(text, action, actionText ?? string.Empty, TimeSpan.FromSeconds(seconds), options).Show());
    }
}
