/*
 * Builds a tablet flyout layout with the device list in the flyout and settings in the detail
 * pane, with one MQTT service shared through the list view model. A settings change refreshes the
 * list; a back press that leaves the page drops that event link and closes the connection in the
 * background.
 */
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator.Views;

public partial class MainViewTablet : FlyoutPage
{
    private TwincatListViewModel _twincatVM;
    private SettingsViewModel _settingsVM;
    private MqttService _mqttService;

    public MainViewTablet()
    {
        // The list view model receives this instance, so the teardown on back press acts on the
        // connection the list uses.
        _mqttService = new MqttService();

        _twincatVM = new TwincatListViewModel(_mqttService);
        _settingsVM = new SettingsViewModel();

        _settingsVM.SettingsChanged += SettingsVM_SettingsChanged;

        TwincatListView twincatListView = new TwincatListView() { BindingContext = _twincatVM, Title = LocalizationV2.LOCMainTabletTitle };

        // On Android the list is set directly; elsewhere a NavigationPage wraps it to show a
        // coloured title bar.
        if (OperatingSystem.IsAndroid())
        {
            Flyout = twincatListView;
        }
        else
        {
            Flyout = new NavigationPage(twincatListView)
            {
                Title = LocalizationV2.LOCMainTabletTitle,
                BarBackgroundColor = Constants.Color_PrivalixRed,
                BarTextColor = Colors.White,
            };
        }
        
        SettingsView settingsView = new SettingsView() { BindingContext = _settingsVM };

        Detail = new NavigationPage(settingsView)
        {
            BarBackgroundColor = Constants.Color_PrivalixRed,
            BarTextColor = Colors.White
        };

        InitializeComponent();
    }

    private void SettingsVM_SettingsChanged(object sender, EventArgs e)
    {
        _twincatVM.SettingsChangedUiUpdate(true);
    }

    public void ClearJumpToMachineName()
    {
        _twincatVM.RequestOpenDevicePage = string.Empty;
        _twincatVM.RequestOpenDataPath = string.Empty;
        _twincatVM.RequestOpenDataMonitoring = string.Empty;
    }

    protected override bool OnBackButtonPressed()
    {
        // A back press the flyout page handles itself (closing the flyout or popping a detail
        // page) leaves the app open, so the connection and settings handling stay.
        if (base.OnBackButtonPressed())
        {
            return true;
        }

        _settingsVM.SettingsChanged -= SettingsVM_SettingsChanged;
        _mqttService.DisposeEvents();
        // Disconnect runs without being awaited, so the back press returns at once.
        _ = Task.Run(async () =>
        {
            await _mqttService.Disconnect();
        });

        // Returning false lets the platform perform its default back action.
        return false;
    }
}
