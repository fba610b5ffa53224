/*
 * Runs a biometric prompt whenever the page appears and reports its outcome in StatusLabel. On
 * success it shows success text and raises Authorized. On any failure it shows a status-specific
 * error in dark red and reveals TryAgainButton, whose click resets the label and prompts again.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator;

public partial class FingerprintView : ContentPage
{
    /// <summary>
    /// Raised only after a successful prompt, with null event args.
    /// </summary>
    public event EventHandler? Authorized;

    public FingerprintView()
    {
        InitializeComponent();

        // Appearing fires each time the page is shown, so returning to the page prompts again.
        Appearing += (_, _) =>
        {
            Authenticate();
        };
    }

    private async void Authenticate()
    {
        var authRequestConfig = new AuthenticationRequestConfiguration(LocalizationV2.LOCFingerprintTitle, LocalizationV2.LOCFingerprintSubtitle)
        {
            AllowAlternativeAuthentication = true
        };

        // Callers do not await this method, so the label changes only once the prompt completes.
        var result = await CrossFingerprint.Current.AuthenticateAsync(authRequestConfig);

        if (result.Authenticated)
        {
            StatusLabel.Text = LocalizationV2.LOCFingerprintAuthenticationSuccess;
            StatusLabel.TextColor = Colors.Black;

            Authorized?.Invoke(this, null!);
        }
        else
        {
            // Statuses not matched here fall back to the generic failure text.
            if (result.Status == FingerprintAuthenticationResultStatus.Denied)
                StatusLabel.Text = LocalizationV2.LOCFingerprintErrorAccessDenied;
            else if (result.Status == FingerprintAuthenticationResultStatus.Canceled)
                StatusLabel.Text = LocalizationV2.LOCFingerprintErrorCancelled;
            else if (result.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
                StatusLabel.Text = LocalizationV2.LOCFingerprintErrorTooManyAttempts;
            else if (result.Status == FingerprintAuthenticationResultStatus.NotAvailable)
                StatusLabel.Text = LocalizationV2.LOCFingerprintErrorNotAvailable;
            else
                StatusLabel.Text = LocalizationV2.LOCFingerprintErrorFailed;

            StatusLabel.TextColor = Colors.DarkRed;
            // The retry button is shown only after a failed prompt.
            TryAgainButton.IsVisible = true;
        }
    }

    private void TryAgainButton_Clicked(object? sender, EventArgs e)
    {
        // The page is reset before the prompt opens: a result that comes back inside the call
        // (no biometrics available) then keeps its error text and the visible button.
        TryAgainButton.IsVisible = false;
        StatusLabel.Text = LocalizationV2.LOCFingerprintSubtitle;
        StatusLabel.TextColor = Colors.Black;

        Authenticate();
    }
}
