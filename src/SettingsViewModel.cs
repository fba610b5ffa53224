using CommunityToolkit.Mvvm.Input;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator;

/// <summary>
/// View model of the settings page: the primary connection (the keys without "_Fallback"), the app
/// settings, the device id and the pages reached from there. The connection page logic (pickers,
/// recent connections, QR import) comes from BrokerConnectionViewModel.
/// </summary>
public partial class SettingsViewModel : BrokerConnectionViewModel
{
    /// <summary>
    /// Raised when a primary connection field changes, so the device list can offer to reconnect.
    /// </summary>
    public event EventHandler SettingsChanged;

    public SettingsViewModel()
    {
        SecurityButtonText = SecurityText(Settings.Encryption);
    }

    #region Primary connection

    public override string BrokerAddress { get => Settings.BrokerAddress; set => Store(Settings.BrokerAddress, value, v => Settings.BrokerAddress = v); }

    /// <summary>
    /// Empty for the default port 1883 (the entry then shows its placeholder); empty or non-numeric
    /// text stores 1883.
    /// </summary>
    public override string BrokerPort
    {
        get => (Settings.BrokerPort == 1883) ? "" : Settings.BrokerPort.ToString();
        set
        {
            if (value == Settings.BrokerPort.ToString())
            {
                return;
            }
            Store(Settings.BrokerPort, int.TryParse(value, out int port) ? port : 1883, v => Settings.BrokerPort = v);
            OnPropertyChanged(nameof(BrokerPort));
        }
    }

    /// <summary>
    /// Empty while the client id is the device id (shown as placeholder); empty text stores the
    /// device id.
    /// </summary>
    public override string ClientId
    {
        get => (Settings.ClientId == Settings.DeviceId) ? "" : Settings.ClientId;
        set => Store(Settings.ClientId, string.IsNullOrWhiteSpace(value) ? Settings.DeviceId : value, v => Settings.ClientId = v);
    }

    public override string BrokerTopic { get => Settings.BrokerTopic; set => Store(Settings.BrokerTopic, value, v => Settings.BrokerTopic = v); }

    public override string BrokerUsername { get => Settings.BrokerUserName; set => Store(Settings.BrokerUserName, value, v => Settings.BrokerUserName = v); }

    public override string BrokerUserPassword { get => Settings.BrokerUserPassword; set => Store(Settings.BrokerUserPassword, value, v => Settings.BrokerUserPassword = v); }

    /// <summary>
    /// A MqttSslProtocols name; "None" for a plain connection.
    /// </summary>
    public override string Encryption
    {
        get => Settings.Encryption;
        set
        {
            // A picker without a selection hands back null; nothing is stored then.
            if (value is null)
            {
                return;
            }
            SecurityButtonText = SecurityText(value);
            Store(Settings.Encryption, value, v => Settings.Encryption = v);
        }
    }

    public override string CACertificate { get => Settings.CAFilePath; set => Store(Settings.CAFilePath, value, v => Settings.CAFilePath = v); }

    public override string PFXCertificate { get => Settings.PfxFilePath; set => Store(Settings.PfxFilePath, value, v => Settings.PfxFilePath = v); }

    public override string PfxPassword { get => Settings.PfxPassword; set => Store(Settings.PfxPassword, value, v => Settings.PfxPassword = v); }

    public override bool AllowUntrustedCertificate { get => Settings.AllowUntrustedCertificate; set => Store(Settings.AllowUntrustedCertificate, value, v => Settings.AllowUntrustedCertificate = v); }

    /// <summary>
    /// Set by a QR code's lock= (private connection); the page then shows the connection fields
    /// read-only.
    /// </summary>
    public override bool LockSettings { get => Settings.LockSettings; set => Settings.LockSettings = value; }

    /// <summary>
    /// The network timeout in seconds; stored in milliseconds. Text that is no number (or a
    /// negative one) shows an error and stores nothing; 0 and empty text store nothing.
    /// </summary>
    public string CommunicationTimeout
    {
        get => (Settings.CommunicationTimeout / 1000.0).ToString();
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            if (!double.TryParse(value, out double seconds) || seconds < 0 || seconds * 1000 > int.MaxValue)
            {
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCSettingsErrorNotValidDecimal, Colors.Red);
                return;
            }
            if (seconds > 0)
            {
                Store(Settings.CommunicationTimeout, (int)Math.Round(seconds * 1000), v => Settings.CommunicationTimeout = v);
            }
        }
    }

    /// <summary>
    /// Saves a primary connection value that differs from the stored one and raises
    /// SettingsChanged.
    /// </summary>
    private void Store<T>(T stored, T value, Action<T> save)
    {
        if (EqualityComparer<T>.Default.Equals(stored, value))
        {
            return;
        }
        save(value);
        SettingsChanged?.Invoke(this, EventArgs.Empty);
    }

    private static string SecurityText(string encryption)
    {
        return encryption == "None" ? LocalizationV2.LOCSettingsSecurityUnlocked : LocalizationV2.LOCSettingsSecurityLocked;
    }

    #endregion

    #region App settings

    /// <summary>
    /// Locks the app with the fingerprint at start. Switching it either way must first be
    /// confirmed with a fingerprint; until then (and when that fails) the stored value stays.
    /// </summary>
    public bool UseFingerprint
    {
        get => Settings.UseFingerprint;
        set
        {
            if (Settings.UseFingerprint != value)
            {
                _ = ConfirmFingerprint(value);
            }
        }
    }

    private async Task ConfirmFingerprint(bool useFingerprint)
    {
        var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration(LocalizationV2.LOCSettingsFingerprintRequestTitle, LocalizationV2.LOCSettingsFingerprintRequestMessage)
        {
            AllowAlternativeAuthentication = true
        });

        if (result.Authenticated)
        {
            Settings.UseFingerprint = useFingerprint;
            NavigationService.GetInstance().ShowToast(LocalizationV2.LOCSettingsFingerprintRequestSuccess, Colors.Green);
        }
        else if (result.Status == FingerprintAuthenticationResultStatus.Denied)
        {
            _ = NavigationService.GetInstance().ShowAlert(LocalizationV2.LOCSettingsFingerprintDeniedTitle, LocalizationV2.LOCSettingsFingerprintDeniedMessage, LocalizationV2.LOCOkButton);
        }
        else
        {
            NavigationService.GetInstance().ShowToast(LocalizationV2.LOCSettingsFingerprintRequestFailure, Colors.Red);
        }
        // The switch goes back to the stored value when the fingerprint did not match.
        OnPropertyChanged(nameof(UseFingerprint));
    }

    public bool EnableMessageFilter { get => Settings.EnableMessageFilter; set => Settings.EnableMessageFilter = value; }

    public bool ToggleBoolean { get => Settings.ToggleBoolean; set => Settings.ToggleBoolean = value; }

    public bool DisplayBooleansAsSwitch { get => Settings.DisplayBooleansAsSwitch; set => Settings.DisplayBooleansAsSwitch = value; }

    public bool EnableQrCodeButton { get => Settings.EnableQrCodeButton; set => Settings.EnableQrCodeButton = value; }

    public bool HideReadOnlyIcons { get => Settings.HideReadOnlyIcons; set => Settings.HideReadOnlyIcons = value; }

    /// <summary>
    /// Digits after the decimal point of shown values; empty for unrounded values (stored as -1).
    /// Anything but a whole number from 0 to 15 shows an error and stores nothing.
    /// </summary>
    public string DecimalPrecision
    {
        get => Settings.DecimalPrecision < 0 ? "" : Settings.DecimalPrecision.ToString();
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                Settings.DecimalPrecision = -1;
            }
            else if (int.TryParse(value, out int digits) && digits >= 0 && digits <= 15)
            {
                Settings.DecimalPrecision = digits;
            }
            else
            {
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCSettingsErrorNotValidDecimal, Colors.Red);
            }
        }
    }

    public string DeviceId => Settings.DeviceId;

    [RelayCommand]
    private Task CopyDeviceId() => Clipboard.SetTextAsync(Settings.DeviceId);

    #endregion

    #region Pages opened from here

    [RelayCommand]
    private Task OpenFallbackConnection() => NavigationService.GetInstance().PushAsync(new FallbackConnectionView { BindingContext = new FallbackConnectionViewModel() });

    [RelayCommand]
    private Task OpenLegalNotice() => NavigationService.GetInstance().PushAsync(new LegalNoticeView());

    [RelayCommand]
    private Task OpenPrivacyNotice() => NavigationService.GetInstance().PushAsync(new PrivacyNoticeView());

    #endregion
}
