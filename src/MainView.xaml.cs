/*
 * Builds the app's main tabbed page, with the device list as the first tab and settings as the
 * second. The page creates one MQTT service and hands it only to the device list view model.
 * Pressing back detaches the service's events and starts a disconnect. ClearJumpToMachineName
 * depends on the device list staying at Children[0].
 */
using Newtonsoft.Json;
using TcIoTCommunicator.Resources.Localization;
using System.Numerics;
using static System.Net.WebRequestMethods;
using TcIoTCommunicator.Helpers.Extensions;
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TcIoTCommunicator
{
    public partial class MainView : TabbedPage
    {
        /// <summary>
        /// This is the page's only MQTT service instance. The device list view model uses it, and
        /// OnBackButtonPressed tears it down.
        /// </summary>
        MqttService _mqttService;
        public MainView()
        {
            _mqttService = new MqttService();
            TwincatListView twincatListView = new TwincatListView();
            TwincatListViewModel twincatListViewModel = new TwincatListViewModel(_mqttService);
            twincatListView.BindingContext = twincatListViewModel;
            // The settings view model is created without the MQTT service.
            SettingsViewModel settingsViewModel = new SettingsViewModel();

            // Add page for devices
            Children.Add(twincatListView);

            // Add page for settings
            Children.Add(new SettingsView() { BindingContext = settingsViewModel });

            InitializeComponent();
        }

        /// <summary>
        /// Clears the object(s) that should be opened via navigation through settings
        /// </summary>
        public void ClearJumpToMachineName()
        {
            ((TwincatListViewModel)Children[0].BindingContext).RequestOpenDevicePage = string.Empty;
            ((TwincatListViewModel)Children[0].BindingContext).RequestOpenDataPath = string.Empty;
            ((TwincatListViewModel)Children[0].BindingContext).RequestOpenDataMonitoring = string.Empty;
        }
        /// <summary>
        /// Events are detached synchronously, and then Disconnect runs on a thread-pool task that
        /// is not awaited. Back navigation therefore continues without waiting for the disconnect
        /// to finish.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _mqttService.DisposeEvents();
            _ = Task.Run(async () =>
            {
                await _mqttService.Disconnect();
            });

            return base.OnBackButtonPressed();
        }
    }
}
