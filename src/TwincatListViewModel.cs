/*
 * Drives the device list screen: it connects to an MQTT broker with the stored settings, fills an
 * observable device list from the events MqttService raises, and opens device, data or graph pages
 * on request. A settings check hashes the main connection fields and compares the hash with the
 * stored one. On a change it reconnects through LoadMachinesAsync, which makes one attempt plus at
 * most one fallback attempt, or through LoadMachinesAsyncCyclic, which retries with growing
 * delays; both connect through TryLoadingMachinesAsync. The isRefreshing, isCyclicReconnect and
 * abortCyclicReconnect flags are shared by these paths and by Refresh, to keep a second connect
 * from starting beside a running one. Navigation requests from notifications or links are stored
 * in the Request properties and served at once or later, when the named device arrives in
 * MqttService_DeviceAdded.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator
{
    public partial class TwincatListViewModel : BaseViewModel
    {
        /// <summary>
        /// Injected service whose events feed the list. The constructor subscribes to them, so the
        /// service holds references to this view model for as long as the handlers stay attached.
        /// </summary>
        private readonly MqttService mqttService;

        /// <summary>
        /// Set while a connect is in progress. Refresh reads it to avoid starting a second load,
        /// and PageAppearingCommand copies it into IsBusy so a running load still shows its
        /// indicator.
        /// </summary>
        private bool isRefreshing;

        /// <summary>
        /// Stores the current settings hash
        /// </summary>
        private string currentHash = Settings.PrivalixToken;

        /// <summary>
        /// Stores all TwinCAT stream and their devices
        /// </summary>
        private ObservableCollection<DeviceModel> listTwincat = [ ];

        /// <summary>
        /// Created lazily on first read of CheckUpdatedSettingsCommand and reused afterwards.
        /// </summary>
        private Command checkUpdatedSettingsCommand;
        /// <summary>
        /// True between SwipeStarted and SwipeEnded. DeviceModelTapped ignores taps while it is
        /// set, so a swipe on a row does not also open the device.
        /// </summary>
        private bool isSwiping;
        /// <summary>
        /// Created lazily on first read of PageAppearingCommand.
        /// </summary>
        private Command pageAppearingCommand;
        /// <summary>
        /// Holds only the favourite entries of the stored recent connections; PageAppearingCommand
        /// rebuilds it.
        /// </summary>
        private ObservableCollection<ConnectionDetailsModel> recentConnectionsList = [ ];
        private bool showConnectionDetailsMissing = false;

        private bool showSettingsChanged = false;
        /// <summary>
        /// Together with ShowSettingsChanged and ShowConnectionDetailsMissing, one of three view
        /// states; SettingsChangedUiUpdate sets exactly one of them true.
        /// </summary>
        private bool showList;
        /// <summary>
        /// Sum of UnreadAlarms over all listed devices; it backs BadgeCount.
        /// </summary>
        private int unreadAlarmsCount = 0;
        private string connectionDetailsText;
        private bool isDisconnected = false;
        private string isDisconnectedErrorMessage;
        private bool isDisconnectedErrorMessageFilled = false;
        /// <summary>
        /// True until the first TryLoadingMachinesAsync call. While set, CheckUpdatedSettingsAsync
        /// loads the list even when the settings hash has not changed, so the first appearance
        /// connects.
        /// </summary>
        private bool justStarted = true;
        /// <summary>
        /// Makes the cyclic loop stop at its next check. It is set by callers that want to take
        /// over, by a cancelled delay, or when the delay limit is reached, and it is reset to false
        /// when the loop ends.
        /// </summary>
        private bool abortCyclicReconnect = false;
        /// <summary>
        /// True while a cyclic attempt is running. Callers that abort the loop wait on this flag in
        /// 25 ms steps until the attempt's finally block clears it.
        /// </summary>
        private bool isCyclicReconnect = false;
        /// <summary>
        /// Cancelled to cut short the wait between cyclic attempts; the loop replaces it with a new
        /// source before each wait, so a cancelled source is never reused.
        /// </summary>
        private CancellationTokenSource cyclicReconnectCancellationToken = new();
        /// <summary>
        /// Wait in milliseconds before the next cyclic attempt. It doubles after each wait and goes
        /// back to 500 when the loop ends.
        /// </summary>
        private int cyclicDelay = 500;

        /// <summary>
        /// Name of a device to open once it is listed. It is set by a notification tap or a link,
        /// compared in MqttService_DeviceAdded, and cleared after the page is opened or the attempt
        /// fails.
        /// </summary>
        public string RequestOpenDevicePage { get; set; } = string.Empty;

        /// <summary>
        /// Dotted data path to open beneath the requested device; empty means the device page
        /// itself.
        /// </summary>
        public string RequestOpenDataPath { get; set; } = string.Empty;

        /// <summary>
        /// Values to open in a graph page for the requested device, in the format parsed by
        /// OpenGraphView; when it is non-empty it takes precedence over a plain data path.
        /// </summary>
        public string RequestOpenDataMonitoring { get; set; } = string.Empty;

        public TwincatListViewModel(MqttService mqttService)
        {
            // Tablet mode uses a home title, because there the list shares the screen with other
            // content.
            if (Constants.TabletMode)
            {
                Title = LocalizationV2.LOCMainTabletTitle; //"Home";
            }
            else
            {
                Title = LocalizationV2.LOCTcListTitle; //"TC Devices";
            }

            // Only iOS gets a tab icon here; other platforms keep whatever icon the base class
            // holds.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                Icon = "ic_list.png";
            }

            // Starts with an empty range collection; the ListTwincat setter only replaces the
            // instance when the item sequences differ, which they do not here, so this assignment
            // does not replace the initial empty collection.
            ListTwincat = new ObservableRangeCollection<DeviceModel>();
            this.mqttService = mqttService;
            this.mqttService.ConnectionClosed += MqttService_ConnectionClosed;
            this.mqttService.ConnectionOpened += MqttService_ConnectionOpened;
            this.mqttService.DeviceAdded += MqttService_DeviceAdded;
            this.mqttService.DeviceIconUpdated += MqttService_DeviceIconUpdated;
            this.mqttService.DeviceDeleted += MqttService_DeviceDeleted;
            this.mqttService.UnreadMessagesUpdated += MqttService_UnreadAlarmsUpdated;

            // Each message type is registered only if this instance has none yet, because the
            // toolkit's Register throws when a recipient already has a handler for that message
            // type. The messenger holds the recipient weakly.
            if (!WeakReferenceMessenger.Default.IsRegistered<NotificationClickedMessage>(this))
            {
                // A tapped notification carries the device name first, so it is handled as a
                // request to open that device's messages tab.
                WeakReferenceMessenger.Default.Register<NotificationClickedMessage>(this, (r, m) =>
                {
                    TriggerJumpToMachine(m.Value);
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<AppOpenedByUrlMessage>(this))
            {
                // A link opening the app carries device, data path and monitoring values, handled
                // by TriggerOpenDataPath.
                WeakReferenceMessenger.Default.Register<AppOpenedByUrlMessage>(this, (r, m) =>
                {
                    TriggerOpenDataPath(m.Value);
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<NotificationReceivedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<NotificationReceivedMessage>(this, (r, m) =>
                {
                    TriggerDisplayNotification(m.Value);
                });
            }

            // Reconnect requests only act when the service is not connected; see TriggerReconnect.
            if (!WeakReferenceMessenger.Default.IsRegistered<ReconnectMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ReconnectMessage>(this, (r, m) =>
                {
                    TriggerReconnect();
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<EnterBackgroundMessage>(this))
            {
                // Disconnects when the app goes to the background; the reconnect paths check
                // App.IsInForeground, so they do not reconnect while the app is in the background.
                WeakReferenceMessenger.Default.Register<EnterBackgroundMessage>(this, async (r, m) =>
                {
                    await AppEnteredBackground();
                });
            }
        }

        /// <summary>
        /// Bound to the view; it always runs a cyclic settings check.
        /// </summary>
        public Command CheckUpdatedSettingsCommand =>
            checkUpdatedSettingsCommand ?? (checkUpdatedSettingsCommand = new Command(async () => await CheckUpdatedSettingsAsync()));

        /// <summary>
        /// Compares the current main connection settings with the stored hash and reconnects when
        /// they differ. With cyclic true it reconnects through LoadMachinesAsyncCyclic, otherwise
        /// through LoadMachinesAsync. If IsBusy is already set, the new hash is not stored, so the
        /// next call sees the change again and retries.
        /// </summary>
        private async Task CheckUpdatedSettingsAsync(bool cyclic = true)
        {
            try
            {
                // The hash covers every main-connection field, so a change to any of them,
                // including the certificate files and the untrusted-certificate flag, counts as
                // new settings. It is compared with Settings.PrivalixToken below to decide whether
                // to reconnect.
                currentHash = HashCalculator.CalculateSha1Hash(Settings.BrokerAddress + Settings.BrokerPort.ToString() + Settings.ClientId + Settings.BrokerTopic + Settings.BrokerUserName + Settings.BrokerUserPassword + Settings.Encryption + Settings.CAFilePath + Settings.PfxFilePath + Settings.PfxPassword + Settings.AllowUntrustedCertificate.ToString());

                //Add entered mqtt connection information to recent connections list, 
                //but only if all mqtt connection informations are filled and there is no private connection
                if (Settings.MqttConnectionInfosProvided() && !Settings.LockSettings)
                {
                    // The current settings are wrapped in a ConnectionDetailsModel only to be
                    // compared with and stored in the recent connections list.
                    ConnectionDetailsModel tempConnection = new(Settings.BrokerAddress, Settings.BrokerPort, Settings.ClientId, Settings.BrokerTopic, Settings.BrokerUserName, Settings.BrokerUserPassword, Settings.Encryption, Settings.CAFilePath, Settings.PfxFilePath, Settings.PfxPassword, Settings.AllowUntrustedCertificate);
                    // The list is read from Settings, changed, and then assigned back, so the
                    // change is stored through the setter.
                    List<ConnectionDetailsModel> connectionsList = Settings.RecentConnections;
                    //First, remove existing connection from list, if exists
                    ConnectionDetailsModel removeItem = connectionsList.FirstOrDefault(x => x.Equals(tempConnection));
                    if (removeItem != null)
                    {
                        // The matching entry is taken out and put back at index 0, so the list
                        // keeps one entry per connection with the newest first. The stored
                        // instance is reinserted instead of the new one; for example, with list
                        // [X, Y] and settings equal to Y, the result is [Y, X].
                        connectionsList.Remove(removeItem);
                    }

                    //Second, add connection back to list
                    connectionsList.Insert(0, removeItem ?? tempConnection);
                    Settings.RecentConnections = connectionsList;
                }

                //If new mqtt connection information provided, restart mqtt connection
                if (!currentHash.Equals(Settings.PrivalixToken))
                {
                    // A running cyclic loop must end before a connect with the new settings
                    // starts. Otherwise both loops would connect the same service.
                    if (isCyclicReconnect)
                    {
                        abortCyclicReconnect = true;
                        cyclicReconnectCancellationToken.Cancel();
                        while (isCyclicReconnect)
                        {
                            await Task.Delay(25);
                        }
                    }

                    if (!IsBusy)
                    {
                        // Marked as refreshing before IsBusy: the list's RefreshView runs the
                        // Refresh command when IsBusy turns it on, and that must not start a
                        // second connect beside this one.
                        isRefreshing = true;
                        IsBusy = true;

                        // The hash is stored before connecting, so later checks with the same
                        // settings take the unchanged branch even if this connect fails.
                        Settings.PrivalixToken = currentHash;

                        // The push server is told the new hash only when a push token other than
                        // "0" is stored.
                        if (!Settings.FCMToken.Equals("0"))
                        {
                            await TcIotPushServer.UpdateBaToken(Settings.DeviceId, Settings.PrivalixToken);
                        }

                        if (cyclic)
                        {
                            await LoadMachinesAsyncCyclic();
                        }
                        else
                        {
                            await LoadMachinesAsync();
                        }
                    }
                }
                else
                {
                    // With unchanged settings the list is only reloaded in tablet mode or on the
                    // first call; on a phone the existing connection is kept on later appearances.
                    if (Constants.TabletMode || justStarted)
                    {
                        if (cyclic)
                        {
                            await LoadMachinesAsyncCyclic();
                        }
                        else
                        {
                            await LoadMachinesAsync();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the check or the load is shown as an alert with the exception
                // text.
                NavigationService.GetInstance().ShowAlert(LocalizationV2.LOCErrorTitle, e.Message, LocalizationV2.LOCOkButton);
            }
            finally
            {
                // IsBusy is reset on the main thread, because it drives the bound refresh
                // indicator.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                });
            }
        }

        /// <summary>
        /// Runs when the user pulls to refresh, or when the bound refresh view turns on as IsBusy
        /// changes. When no load is running it reloads: in tablet mode through a non-cyclic
        /// settings check, otherwise with LoadMachinesAsync on a background task. When a cyclic
        /// reconnect is running, it stops that loop, waits for it to clear isCyclicReconnect, and
        /// starts a single LoadMachinesAsync. Any other running load is left alone.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            if (!isRefreshing)
            {
                if (Constants.TabletMode)
                {
                    await CheckUpdatedSettingsAsync(false);
                }
                else
                {
                    _ = Task.Run(() => LoadMachinesAsync());
                }
            }
            else if (isCyclicReconnect)
            {
                abortCyclicReconnect = true;
                cyclicReconnectCancellationToken.Cancel();
                while (isCyclicReconnect)
                {
                    await Task.Delay(25);
                }

                _ = Task.Run(() => LoadMachinesAsync());
            }
        }

        /// <summary>
        /// Opens the device page for a tapped row. A null device or a tap during a swipe is
        /// ignored.
        /// </summary>
        [RelayCommand]
        public async Task DeviceModelTapped(DeviceModel device)
        {
            if (device != null && !isSwiping)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // In tablet mode the stack is cleared first, so a newly opened device page
                    // replaces the one already on the stack.
                    if (Constants.TabletMode)
                    {
                        await NavigationService.GetInstance().PopToRootAsync(false);
                    }

                    await NavigationService.GetInstance().PushAsync(new TwincatView(mqttService, device), true);
                });
            }
        }

        [RelayCommand]
        public void SwipeStarted()
        {
            isSwiping = true;
        }

        [RelayCommand]
        public void SwipeEnded()
        {
            isSwiping = false;
        }

        /// <summary>
        /// Clears a device's stored data and shows progress on its row. It deletes the message with
        /// each id from 1 through 255, then the device data and its description. The progress is
        /// the share done in percent, truncated: after id 128 it is (int)(128 / 255 * 100) = 50.
        /// Every tenth id waits 50 ms first, so the 255 deletes are spread out with 25 pauses.
        /// </summary>
        [RelayCommand]
        public async Task RemoveDevice(DeviceModel device)
        {
            if (device != null)
            {
                device.UnreadAlarms = 0;
                device.IsBusy = true;
                for (int i = 1; i <= 255; i++)
                {
                    if (i % 10 == 0)
                    {
                        await Task.Delay(50);
                    }

                    await mqttService.DeleteMessage(device.Name, device.StreamName, i.ToString());
                    device.IsBusy_Progress = (int)((i * 1.0 / 255 * 1.0) * 100);
                }
                await mqttService.DeleteDeviceData(device.Name, device.StreamName);
                await mqttService.DeleteDeviceDescription(device.Name, device.StreamName);
                device.IsBusy = false;
                device.IsBusy_Progress = 0;
            }
        }

        /// <summary>
        /// Loads a favourite connection into the settings page's view model and then checks the
        /// settings, so the changed hash triggers a reconnect. The settings view model is found
        /// through the window's page layout: in tablet mode as the root of the flyout's detail
        /// navigation, otherwise as the second tab of the tabbed root page. A flyout outside tablet
        /// mode, or a navigation root without the expected tabbed page, shows an error toast.
        /// </summary>
        [RelayCommand]
        public async Task FavoriteConnectionTapped(ConnectionDetailsModel connection)
        {
            if (connection != null)
            {
                if (Application.Current is Application app)
                {
                    if (app.Windows[0].Page is FlyoutPage parentPage)
                    {
                        if (Constants.TabletMode)
                        {
                            if (parentPage.Detail is NavigationPage detailSubPage)
                            {
                                if (detailSubPage.Navigation.NavigationStack.FirstOrDefault() is SettingsView settingsPage)
                                {
                                    if (settingsPage.BindingContext is SettingsViewModel settingsViewModel)
                                    {
                                        settingsViewModel.LoadRecentConnection(connection);
                                        await CheckUpdatedSettingsAsync(false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            NavigationService.GetInstance().ShowToast(LocalizationV2.LOCDataListSomethingWentWrong, Colors.Red, Colors.White, 1, null, null);
                        }
                    }
                    else if (app.Windows[0].Page is NavigationPage page)
                    {
                        if (page.Navigation.NavigationStack.FirstOrDefault() is TabbedPage tabbedPage && tabbedPage.Children[1] is SettingsView settingsPage)
                        {
                            if (settingsPage.BindingContext is SettingsViewModel settingsModel)
                            {
                                settingsModel.LoadRecentConnection(connection);
                                await CheckUpdatedSettingsAsync(false);
                            }
                        }
                        else
                        {
                            NavigationService.GetInstance().ShowToast(LocalizationV2.LOCDataListSomethingWentWrong, Colors.Red, Colors.White, 1, null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time the page appears: it refreshes the favourites list, copies isRefreshing
        /// into IsBusy so a running load keeps its indicator, and runs a cyclic settings check.
        /// </summary>
        public Command PageAppearingCommand =>
            pageAppearingCommand ?? (pageAppearingCommand = new Command(async () =>
            {
                ObservableCollection<ConnectionDetailsModel> onlyFavoritesList = [ ];
                // Only entries marked as favourite are shown; the RecentConnectionsList setter
                // raises a change only when these differ from the entries already shown.
                foreach (ConnectionDetailsModel item in Settings.RecentConnections.Where(x => x.IsFavorite))
                {
                    onlyFavoritesList.Add(item);
                }
                RecentConnectionsList = onlyFavoritesList;

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = isRefreshing;
                });

                await CheckUpdatedSettingsAsync(true);
            }));

        /// <summary>
        /// Chooses one of three states: connection details missing, settings changed (eventRaised
        /// true), or the normal list. The first two also empty the list, so no devices from an
        /// earlier connection stay on screen.
        /// </summary>
        public void SettingsChangedUiUpdate(bool eventRaised = false)
        {
            if (!Settings.MqttConnectionInfosProvided())
            {
                ShowSettingsChanged = false;
                ShowList = false;
                ShowConnectionDetailsMissing = true;
                ListTwincat = [ ];
            }
            else
            {
                if (eventRaised)
                {
                    ShowSettingsChanged = true;
                    ShowList = false;
                    ShowConnectionDetailsMissing = false;
                    ListTwincat = [ ];
                }
                else
                {
                    ShowSettingsChanged = false;
                    ShowList = true;
                    ShowConnectionDetailsMissing = false;
                }
            }
        }

        /// <summary>
        /// On iOS with major version 26 or higher, the content gets a bottom margin of 100, which
        /// ContentPadding offsets with -100; on every other platform both are zero.
        /// </summary>
        public Thickness ContentMargin
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 26)
                {
                    return new Thickness(0, 0, 0, 100);
                }

                return new Thickness(0);
            }
        }

        public Thickness ContentPadding
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 26)
                {
                    return new Thickness(0, 0, 0, -100);
                }

                return new Thickness(0);
            }
        }

        /// <summary>
        /// Reads and writes the stored lock flag; it writes only when the value changes. While the
        /// flag is set, settings checks skip the recent connections list and a successful connect
        /// shows the private connection label.
        /// </summary>
        public bool LockSettings
        {
            get => Settings.LockSettings;

            set
            {
                if (Settings.LockSettings != value)
                {
                    Settings.LockSettings = value;
                }
            }
        }

        public bool ShowConnectionDetailsMissing
        {
            get => showConnectionDetailsMissing;

            set
            {
                showConnectionDetailsMissing = value;
                OnPropertyChanged(nameof(ShowConnectionDetailsMissing));
            }
        }

        public bool ShowSettingsChanged
        {
            get => showSettingsChanged;

            set
            {
                showSettingsChanged = value;
                OnPropertyChanged(nameof(ShowSettingsChanged));
            }
        }

        public bool ShowList
        {
            get => showList;

            set
            {
                showList = value;
                OnPropertyChanged(nameof(ShowList));
            }
        }

        /// <summary>
        /// Text for the tab badge: empty when there are no unread alarms, otherwise the count, for
        /// example 7 gives "7".
        /// </summary>
        public string BadgeCount
        {
            get => unreadAlarmsCount == 0 ? "" : unreadAlarmsCount.ToString();
        }

        /// <summary>
        /// Write-only. Setting it also raises BadgeCount, because the badge text is derived from
        /// this value.
        /// </summary>
        public int UnreadAlarmsCount
        {
            set
            {
                unreadAlarmsCount = value;
                OnPropertyChanged(nameof(UnreadAlarmsCount));
                OnPropertyChanged(nameof(BadgeCount));
            }
        }

        /// <summary>
        /// Blue on Android; null on every other platform.
        /// </summary>
        public Color BadgeColor
        {
            get => DeviceInfo.Platform == DevicePlatform.Android ? Colors.Blue : null;
        }

        public string ConnectionDetailsText
        {
            get => connectionDetailsText;

            set
            {
                connectionDetailsText = value;
                OnPropertyChanged(nameof(ConnectionDetailsText));
            }
        }

        /// <summary>
        /// Setting it to true also empties the list and the connection text, so a lost connection
        /// shows no stale devices. Setting it to false changes nothing else.
        /// </summary>
        public bool IsDisconnected
        {
            get => isDisconnected;

            set
            {
                isDisconnected = value;
                OnPropertyChanged(nameof(IsDisconnected));

                if (IsDisconnected)
                {
                    //Clear list of devices when disconnected
                    ListTwincat = [ ];
                    ConnectionDetailsText = null;
                }
            }
        }

        /// <summary>
        /// Also keeps IsDisconnectedErrorMessageFilled in step: it is true for any non-empty
        /// message.
        /// </summary>
        public string IsDisconnectedErrorMessage
        {
            get => isDisconnectedErrorMessage;

            set
            {
                isDisconnectedErrorMessage = value;
                OnPropertyChanged(nameof(IsDisconnectedErrorMessage));

                IsDisconnectedErrorMessageFilled = !string.IsNullOrEmpty(value);
            }
        }

        public bool IsDisconnectedErrorMessageFilled
        {
            get => isDisconnectedErrorMessageFilled;

            set
            {
                isDisconnectedErrorMessageFilled = value;
                OnPropertyChanged(nameof(IsDisconnectedErrorMessageFilled));
            }
        }

        /// <summary>
        /// Turns a connect exception into text for the user. Only exceptions whose message contains
        /// "One or more errors occurred." are examined further. Their inner exception is matched by
        /// its full type name as a string, and most known MQTTnet types get a localized message.
        /// For example, an inner MqttCommunicationTimedOutException gives the timeout text. An
        /// inner type not listed gives "TypeName: message". Any other exception, or one with no
        /// inner exception, returns its own message.
        /// </summary>
        public static string GetErrorMessageFromMqttException(Exception exception)
        {
            //If the exception is not the "one or more errors occurred", the Message itself is ok to show
            if (exception.Message.Contains("One or more errors occurred."))
            {
                if (exception.InnerException != null)
                {
                    if (exception.InnerException.GetType().FullName.Equals("MQTTnet.Exceptions.MqttCommunicationException"))
                    {
                        // A certificate error is only reported when the third inner exception is a
                        // Mono TlsException whose message is exactly "CertificateUnknown". Any
                        // other communication failure gets the general communication text.
                        if (exception.InnerException.InnerException != null && exception.InnerException.InnerException.InnerException != null && exception.InnerException.InnerException.InnerException.GetType().FullName.Equals("Mono.Security.Interface.TlsException") && exception.InnerException.InnerException.InnerException.Message.Equals("CertificateUnknown"))
                        {
                            return LocalizationV2.LOCTcListMqttTlsCertificateError;
                        }
                        else
                        {
                            return LocalizationV2.LOCTcListMqttCommunicationError;
                        }
                    }
                    else if (exception.InnerException.GetType().FullName.Equals("MQTTnet.Exceptions.MqttCommunicationTimedOutException"))
                    {
                        return LocalizationV2.LOCTcListMqttTimeoutError;
                    }
                    else if (exception.InnerException.GetType().FullName.Equals("MQTTnet.Exceptions.MqttConfigurationException"))
                    {
                        return LocalizationV2.LOCTcListMqttConfigurationError;
                    }
                    else if (exception.InnerException.GetType().FullName.Equals("MQTTnet.Exceptions.MqttProtocolViolationException"))
                    {
                        return LocalizationV2.LOCTcListMqttProtocolError;
                    }
                    else if (exception.InnerException.GetType().FullName.Equals("MQTTnet.Exceptions.MqttUnexpectedDisconnectReceivedException"))
                    {
                        return LocalizationV2.LOCTcListMqttUnexpectedDisconnectError;
                    }
                    else if (exception.InnerException.GetType().FullName.Equals("MQTTnet.Adapter.MqttConnectingFailedException") && exception.InnerException.Message.Contains("NotAuthorized"))
                    {
                        return LocalizationV2.LOCTcListMqttAuthorizationError;
                    }
                    else
                    {
                        return $"{exception.InnerException.GetType().ToString()}: {exception.InnerException.Message}";
                    }
                }
                else
                {
                    return exception.Message;
                }
            }
            else
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// The setter replaces the collection and raises a change only when the new items differ in
        /// order or content. Assigning a new empty collection to an empty list therefore keeps the
        /// existing instance.
        /// </summary>
        public ObservableCollection<DeviceModel> ListTwincat
        {
            get => listTwincat;

            set
            {
                if (!listTwincat.SequenceEqual(value))
                {
                    listTwincat = value;
                    OnPropertyChanged(nameof(ListTwincat));
                }
            }
        }

        public ObservableCollection<ConnectionDetailsModel> RecentConnectionsList
        {
            get => recentConnectionsList;

            set
            {
                if (!recentConnectionsList.SequenceEqual(value))
                {
                    recentConnectionsList = value;
                    OnPropertyChanged(nameof(RecentConnectionsList));
                }
            }
        }

        /// <summary>
        /// Sorts the list by name in place on the main thread. It moves items instead of assigning
        /// a new collection, so bound views see moves. For example, [C, A, B]: i = 0 moves A from 1
        /// to 0, giving [A, C, B]; i = 1 moves B from 2 to 1, giving [A, B, C]; i = 2 leaves C in
        /// place. Any exception ends the sort quietly and leaves the list partly sorted.
        /// </summary>
        public void SortListTwincat()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    List<DeviceModel> sortedDevices = [.. ListTwincat.OrderBy(x => x.Name)];
                    for (int i = 0; i < sortedDevices.Count; i++)
                    {
                        ListTwincat.Move(ListTwincat.IndexOf(sortedDevices[i]), i);
                    }
                }
                catch (Exception)
                {
                    return;
                }
            });
        }

        /// <summary>
        /// Marks every listed device disabled when the connection closes. The rows stay visible but
        /// inactive until the list is cleared or refilled.
        /// </summary>
        private void DisableListTwincat()
        {
            foreach (DeviceModel device in ListTwincat)
            {
                device.IsEnabled = false;
            }
        }

        /// <summary>
        /// Connects once after disconnecting the service. If the main connection throws and
        /// fallback is enabled, it retries exactly once with the fallback settings. A second
        /// exception, or any exception with fallback disabled, marks the view disconnected, stores
        /// a readable error, drops any pending open request and shows a toast. An attempt that
        /// returns false without throwing ends the loop with no retry.
        /// </summary>
        public async Task LoadMachinesAsync()
        {
            await mqttService.Disconnect();
            bool connect = true;
            bool fallback = false;
            while (connect)
            {
                try
                {
                    // Set on the main thread and awaited: the list's RefreshView runs the Refresh
                    // command when the IsBusy binding turns it on, and isRefreshing, set first,
                    // keeps that from starting a second connect.
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        isRefreshing = true;
                        IsBusy = true;
                    });

                    if (await TryLoadingMachinesAsync(fallback))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // The fallback is tried at most once, because fallback stays true after the
                    // first switch.
                    if (Settings.EnableFallback && !fallback)
                    {
                        fallback = true;
                        continue;
                    }

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsDisconnected = true;
                    });

                    IsDisconnectedErrorMessage = GetErrorMessageFromMqttException(e);
                    RequestOpenDevicePage = string.Empty;
                    RequestOpenDataPath = string.Empty;
                    RequestOpenDataMonitoring = string.Empty;
                    NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListConnectionFailed, Colors.Red, Colors.White, 1, null, null);
                }

                // Any path that does not continue ends the loop after this single pass.
                connect = false;
            }
            //After refresh is finished, switch off Refreshing reusme update list of Machines
            IsBusy = false;
            isRefreshing = false;
        }

        /// <summary>
        /// Reconnects in a loop for as long as the service is not connected, connection details
        /// exist, the app is in the foreground and no abort is requested. After a failure with
        /// fallback enabled, the fallback is tried at once; only after the fallback also fails does
        /// it wait cyclicDelay ms. The waits are 500, 1000, 2000, 4000 and 8000 ms, 15.5 s in
        /// total, and after the 8000 ms wait the loop gives up and shows a toast. A cancelled wait
        /// stops the loop with no toast. Flags and the delay are reset at the end, so the next call
        /// starts fresh.
        /// </summary>
        public async Task LoadMachinesAsyncCyclic()
        {
            await mqttService.Disconnect();
            // The loop below makes no attempt without connection details, so the list shows the
            // missing-details state from here.
            SettingsChangedUiUpdate(false);
            // Set only when the delay limit is reached, to tell that case apart from an abort by
            // another caller.
            bool finished = false;
            bool fallback = false;
            while (!mqttService.IsConnected && Settings.MqttConnectionInfosProvided() && App.IsInForeground && !abortCyclicReconnect)
            {
                try
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        isRefreshing = true;
                    });
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsDisconnected = true;
                    });
                    // Set on each pass before the attempt; the finally block clears it again,
                    // including after continue and break, so waiting callers see each attempt end.
                    isCyclicReconnect = true;

                    if (await TryLoadingMachinesAsync(fallback))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsDisconnected = true;
                    });
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsDisconnectedErrorMessage = GetErrorMessageFromMqttException(e);
                    });
                    RequestOpenDevicePage = string.Empty;
                    RequestOpenDataPath = string.Empty;
                    RequestOpenDataMonitoring = string.Empty;
                    // An abort requested during the attempt ends the loop before any fallback or
                    // wait.
                    if (abortCyclicReconnect)
                    {
                        break;
                    }

                    if (Settings.EnableFallback)
                    {
                        // With fallback enabled this alternates: a failed main attempt switches to
                        // the fallback and retries at once, and a failed fallback attempt switches
                        // back and waits.
                        fallback = !fallback;
                        if (fallback)
                        {
                            continue;
                        }
                    }

                    try
                    {
                        // A new token source for every wait, so a cancellation from an earlier
                        // abort does not cut short this wait.
                        cyclicReconnectCancellationToken = new();
                        await Task.Delay(cyclicDelay, cyclicReconnectCancellationToken.Token);
                    }
                    catch (Exception)
                    {
                        // A cancelled wait means another caller took over, so the loop ends
                        // without the failure toast.
                        abortCyclicReconnect = true;
                        break;
                    }

                    // Doubling from 500 reaches 8000 after four waits; the wait at 8000 is the
                    // last, after which the loop ends.
                    if (cyclicDelay < 8000)
                    {
                        cyclicDelay *= 2;
                    }
                    else
                    {
                        abortCyclicReconnect = true;
                        finished = true;
                    }
                }
                finally
                {
                    isRefreshing = false;
                    isCyclicReconnect = false;
                }
            }

            // The failure toast appears only when the delay limit ended the loop, not when another
            // caller aborted it.
            if (abortCyclicReconnect && finished)
            {
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListCyclicConnectionFailed, Colors.Red, Colors.White, 1, null, null);
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                IsBusy = false;
            });
            isRefreshing = false;
            isCyclicReconnect = false;
            abortCyclicReconnect = false;
            cyclicDelay = 500;
        }

        /// <summary>
        /// Makes one connect attempt with the main or fallback settings and returns whether it
        /// succeeded. It returns false without connecting when connection details are missing. A
        /// port of 0 becomes the default MQTT port 1883, an empty client id becomes the device id,
        /// and a password is only passed when a user name is set. Connect exceptions are not caught
        /// here; they reach the caller's loop.
        /// </summary>
        private async Task<bool> TryLoadingMachinesAsync(bool fallback = false)
        {
            UnreadAlarmsCount = 0;
            // Clearing this means later unchanged-settings checks on a phone no longer reload the
            // list.
            justStarted = false;
            // Resets the view to the normal list state, or to the missing-details state, before
            // connecting.
            SettingsChangedUiUpdate(false);

            if (!Settings.MqttConnectionInfosProvided())
            {
                return false;
            }

            bool result;

            if (!fallback)
            {
                result = await mqttService.ConnectToMachineList(Settings.BrokerAddress, (Settings.BrokerPort != 0 ? Settings.BrokerPort : 1883), (Settings.ClientId != "" ? Settings.ClientId : Settings.DeviceId), Settings.BrokerTopic, Settings.BrokerUserName, string.IsNullOrEmpty(Settings.BrokerUserName) ? null : Settings.BrokerUserPassword, Settings.Encryption, Settings.CAFilePath, Settings.PfxFilePath, Settings.PfxPassword, Settings.AllowUntrustedCertificate, Settings.CommunicationTimeout);
            }
            else
            {
                result = await mqttService.ConnectToMachineList(Settings.BrokerAddress_Fallback, (Settings.BrokerPort_Fallback != 0 ? Settings.BrokerPort_Fallback : 1883), (Settings.ClientId_Fallback != "" ? Settings.ClientId_Fallback : Settings.DeviceId), Settings.BrokerTopic_Fallback, Settings.BrokerUserName_Fallback, string.IsNullOrEmpty(Settings.BrokerUserName_Fallback) ? null : Settings.BrokerUserPassword_Fallback, Settings.Encryption_Fallback, Settings.CAFilePath_Fallback, Settings.PfxFilePath_Fallback, Settings.PfxPassword_Fallback, Settings.AllowUntrustedCertificate_Fallback, Settings.CommunicationTimeout);
            }

            if (result)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsDisconnected = false;
                });
                // Clears the error text and so also IsDisconnectedErrorMessageFilled.
                IsDisconnectedErrorMessage = "";
                // A locked connection shows only a private label, so its address and port are not
                // shown.
                if (Settings.LockSettings)
                {
                    ConnectionDetailsText = LocalizationV2.LOCTcListPrivateConnection;
                }
                else
                {
                    if (!fallback)
                    {
                        ConnectionDetailsText = $"{Settings.BrokerAddress}:{Settings.BrokerPort} ({LocalizationV2.LOCSettingsMainConnection})";
                    }
                    else
                    {
                        ConnectionDetailsText = $"{Settings.BrokerAddress_Fallback}:{Settings.BrokerPort_Fallback} ({LocalizationV2.LOCSettingsFallbackHeading})";
                    }
                }

                string newHash;
                // The push server gets the hash of the connection actually used: the stored main
                // hash, or a fallback hash built from the same field sequence as the main one. The
                // call is started without being awaited, so a slow push server does not delay the
                // list.
                if (!fallback)
                {
                    newHash = Settings.PrivalixToken;
                }
                else
                {
                    newHash = HashCalculator.CalculateSha1Hash(Settings.BrokerAddress_Fallback + Settings.BrokerPort_Fallback.ToString() + Settings.ClientId_Fallback + Settings.BrokerTopic_Fallback + Settings.BrokerUserName_Fallback + Settings.BrokerUserPassword_Fallback + Settings.Encryption_Fallback + Settings.CAFilePath_Fallback + Settings.PfxFilePath_Fallback + Settings.PfxPassword_Fallback + Settings.AllowUntrustedCertificate_Fallback.ToString());
                }
                _ = TcIotPushServer.UpdateBaToken(Settings.DeviceId, newHash);
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsDisconnected = true;
                });
            }
            return result;
        }

        /// <summary>
        /// When the broker connection closes, the list is marked disconnected and its rows are
        /// disabled. A cyclic reconnect starts on a background task only if the app is in the
        /// foreground.
        /// </summary>
        private void MqttService_ConnectionClosed(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                IsDisconnected = true;
            });

            DisableListTwincat();

            if (App.IsInForeground)
            {
                _ = Task.Run(LoadMachinesAsyncCyclic);
            }
        }

        /// <summary>
        /// A newly opened connection starts with an empty list; devices come back through
        /// MqttService_DeviceAdded as their descriptions arrive. The load flags are cleared so
        /// Refresh can start a new load later.
        /// </summary>
        private void MqttService_ConnectionOpened(object sender, EventArgs e)
        {
            ListTwincat = [ ];
            isCyclicReconnect = false;
            isRefreshing = false;
            IsBusy = false;
            NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListConnectionSuccess, Colors.Green, Colors.White, 1, null, null);
        }

        /// <summary>
        /// Chooses the tab JumpToDeviceView opens: true for the messages tab at index 0, false for
        /// the tab at index 1.
        /// </summary>
        public bool RequestOpenMessagesTab { get; set; }

        /// <summary>
        /// Opens a device page from the root of the navigation stack on the main thread, with the
        /// tab chosen by RequestOpenMessagesTab. The pending request is cleared right after the
        /// work is queued, so it is cleared before the page is pushed. A failure shows a toast.
        /// </summary>
        public void JumpToDeviceView(DeviceModel device)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await NavigationService.GetInstance().PopToRootAsync(false);
                    TwincatView page = new(mqttService, device);

                    if (RequestOpenMessagesTab)
                    {
                        page.CurrentPage = page.Children[0];
                    }
                    else
                    {
                        page.CurrentPage = page.Children[1];
                    }

                    await NavigationService.GetInstance().PushAsync(page, true);
                }
                catch (Exception)
                {
                    NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListOpeningDatapageFailed, Colors.Red, Colors.White, 1, null, null);
                }
            });
            RequestOpenDevicePage = string.Empty;
            RequestOpenDataPath = string.Empty;
            RequestOpenDataMonitoring = string.Empty;
        }

        /// <summary>
        /// Opens the data page for a dotted path and then builds the back stack beneath it. For
        /// "A.B.C" it pushes the page for A.B.C, then inserts the device page on its second tab,
        /// then pages for "A" and "A.B", each directly before the target. The stack is device, A,
        /// A.B, A.B.C, so going back walks up the path. If the push fails it shows a toast and
        /// stops.
        /// </summary>
        public void OpenDataPath(DeviceModel device, string dataPath)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                DataView targetPage = new()
                {
                    BindingContext = new DataViewModel(mqttService, device.Name, device.StreamName, dataPath)
                };

                try
                {
                    await NavigationService.GetInstance().PushAsync(targetPage, true);
                }
                catch (Exception)
                {
                    NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListOpeningDatapageFailed, Colors.Red, Colors.White, 1, null, null);
                    RequestOpenDevicePage = string.Empty;
                    RequestOpenDataPath = string.Empty;
                    RequestOpenDataMonitoring = string.Empty;
                    return;
                }

                //fix for ios 26 - require setting the current page of the tabbedview, which is the parent page of pushed data path views
                try
                {
                    TwincatView twincatView = new(mqttService, device);
                    twincatView.CurrentPage = twincatView.Children[1];
                    NavigationService.GetInstance().InsertPageBefore(twincatView, targetPage);
                    string partialPath = "";
                    foreach (string section in dataPath.Split("."))
                    {
                        // The first section starts the prefix and later sections are joined with
                        // ".", so each pass yields the next longer prefix of the path.
                        partialPath = partialPath == "" ? section : string.Join(".", [partialPath, section]);
                        // The full path is already the pushed target page, so only shorter
                        // prefixes get pages.
                        if (partialPath != dataPath)
                        {
                            DataView newPage = new()
                            {
                                BindingContext = new DataViewModel(mqttService, device.Name, device.StreamName, partialPath)
                            };
                            NavigationService.GetInstance().InsertPageBefore(newPage, targetPage);
                        }
                    }
                }
                catch (Exception)
                {
                    RequestOpenDevicePage = string.Empty;
                    RequestOpenDataPath = string.Empty;
                    RequestOpenDataMonitoring = string.Empty;
                }
            });
            RequestOpenDevicePage = string.Empty;
            RequestOpenDataPath = string.Empty;
            RequestOpenDataMonitoring = string.Empty;
        }

        /// <summary>
        /// Opens a graph page for the listed values and builds the same back stack as OpenDataPath:
        /// the device page, then one data page per shorter prefix of dataPath. An empty or blank
        /// dataPath inserts only the device page.
        /// </summary>
        public void OpenGraphView(DeviceModel device, string dataPath, string monitoringData)
        {
            List<DataModel> dataList = [];
            // monitoringData is "name?display name" pairs joined by "~". An element without "?"
            // shows its name as display name, as a value without one does on the data page.
            string[] elements = monitoringData.Split("~");
            // For example, "Temp?Temperature~Speed" gives the entries (Temp, Temperature) and
            // (Speed, Speed).
            foreach (string element in elements)
            {
                string[] nameAndDisplayName = element.Split("?");
                dataList.Add(new DataModel(nameAndDisplayName[0], string.Empty, nameAndDisplayName.Length > 1 ? nameAndDisplayName[1] : nameAndDisplayName[0], nameAndDisplayName[0]));
            }

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                GraphView targetPage = new()
                {
                    BindingContext = new GraphViewModel(mqttService, device.Name, device.StreamName, dataList, dataPath)
                };

                try
                {
                    await NavigationService.GetInstance().PushAsync(targetPage, true);
                }
                catch (Exception)
                {
                    NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListOpeningGraphFailed, Colors.Red, Colors.White, 1, null, null);
                    RequestOpenDevicePage = string.Empty;
                    RequestOpenDataPath = string.Empty;
                    RequestOpenDataMonitoring = string.Empty;
                    return;
                }

                //fix for ios 26 - require setting the current page of the tabbedview, which is the parent page of pushed data path views
                try
                {
                    TwincatView twincatView = new(mqttService, device);
                    twincatView.CurrentPage = twincatView.Children[1];
                    NavigationService.GetInstance().InsertPageBefore(twincatView, targetPage);
                    if (!string.IsNullOrWhiteSpace(dataPath))
                    {
                        //show all data pathes in navigation stack as data pages
                        string partialPath = "";
                        foreach (string section in dataPath.Split("."))
                        {
                            partialPath = partialPath == "" ? section : string.Join(".", [partialPath, section]);
                            if (partialPath != dataPath)
                            {
                                DataView newDataPage = new()
                                {
                                    BindingContext = new DataViewModel(mqttService, device.Name, device.StreamName, partialPath)
                                };
                                NavigationService.GetInstance().InsertPageBefore(newDataPage, targetPage);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    RequestOpenDevicePage = string.Empty;
                    RequestOpenDataPath = string.Empty;
                    RequestOpenDataMonitoring = string.Empty;
                }
            });
            RequestOpenDevicePage = string.Empty;
            RequestOpenDataPath = string.Empty;
            RequestOpenDataMonitoring = string.Empty;
        }

        /// <summary>
        /// Handles a device description from the broker: e[0] is the device name, e[1] the stream
        /// and e[2] the JSON body. Devices the current user may not see are removed. Permitted
        /// devices serve any pending open request for their name and are either updated in place or
        /// added, sorted in and subscribed to icon and unread message updates. Any failure shows an
        /// add-device toast.
        /// </summary>
        private async void MqttService_DeviceAdded(object sender, string[] e)
        {
            try
            {
                //Deserialize the received DeviceModel for this Twincat Device
                DeviceModel deviceModel;

                try
                {
                    // A body that fails to deserialize becomes a placeholder device whose Online
                    // text marks it as corrupt, so it still shows in the list.
                    deviceModel = JsonConvert.DeserializeObject<DeviceModel>(e[2]);
                }
                catch (Exception)
                {
                    //Show information about corrupt device if data is corrupt
                    deviceModel = new DeviceModel
                    {
                        Online = LocalizationV2.LOCTcListCorruptDeviceDesc
                    };
                }

                //If Permitted Users is not '*', then a list of allowed mqtt user must be contained in it, else it should not be displayed
                if (!deviceModel.PermittedUsers.Equals("*") && (string.IsNullOrWhiteSpace(Settings.BrokerUserName) || string.IsNullOrWhiteSpace(deviceModel.PermittedUsers) || !deviceModel.PermittedUsers.Split(",").Contains(Settings.BrokerUserName)))
                {
                    //Remove device from GUI if it was there but now removed from mqtt payload
                    // The payload carries no name or stream, so they are taken from the event
                    // arguments here too.
                    if (RequestOpenDevicePage.Equals(e[0]))
                    {
                        RequestOpenDevicePage = "";
                        RequestOpenDataPath = "";
                        RequestOpenDataMonitoring = "";
                    }

                    // The list is read and written on the main thread only.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        int idx = ListTwincat.ToList().FindIndex(x => x.Name.Equals(e[0]) && x.StreamName.Equals(e[1]));
                        if (idx != -1)
                        {
                            ListTwincat.RemoveAt(idx);
                        }
                    });

                    return;
                }

                // Name and stream are always taken from the event arguments, overriding whatever
                // the body held.
                deviceModel.Name = e[0];
                deviceModel.StreamName = e[1];

                //open data path page if requested
                if (RequestOpenDevicePage.Equals(deviceModel.Name) && string.IsNullOrWhiteSpace(RequestOpenDataPath) && string.IsNullOrWhiteSpace(RequestOpenDataMonitoring))
                {
                    JumpToDeviceView(deviceModel);
                }
                else if (RequestOpenDevicePage.Equals(deviceModel.Name) && !string.IsNullOrWhiteSpace(RequestOpenDataPath) && string.IsNullOrWhiteSpace(RequestOpenDataMonitoring))
                {
                    OpenDataPath(deviceModel, RequestOpenDataPath);
                }
                else if (RequestOpenDevicePage.Equals(deviceModel.Name) && !string.IsNullOrWhiteSpace(RequestOpenDataMonitoring))
                {
                    OpenGraphView(deviceModel, RequestOpenDataPath, RequestOpenDataMonitoring);
                }

                //Update all properties for this device if it is already in the list, otherwise add as is
                DeviceModel device = await MainThread.InvokeOnMainThreadAsync(() => ListTwincat.FirstOrDefault(x => x.Name.Equals(deviceModel.Name) && x.StreamName.Equals(deviceModel.StreamName)));

                if (device != null)
                {
                    // An existing entry keeps its instance, so only Online, Timestamp and Icon are
                    // refreshed; other fields, such as unread counts and custom icons, stay as
                    // they are.
                    device.Online = deviceModel.Online;
                    device.Timestamp = deviceModel.Timestamp;
                    device.Icon = deviceModel.Icon;
                }
                else
                {
                    // Push details are sent before the device is added to the list.
                    await mqttService.SendPushInfos(deviceModel);
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        ListTwincat.Add(deviceModel);
                        SortListTwincat();
                        // Subscriptions are made only when a device is first added, so repeated
                        // descriptions do not subscribe again.
                        await mqttService.SubscribeToDeviceIcon(deviceModel.Name, deviceModel.StreamName);
                        await mqttService.SubscribeToUnreadMessages(deviceModel.Name, deviceModel.StreamName);
                    });
                }
            }
            catch (Exception)
            {
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListAddDeviceFailed, Colors.Red, Colors.White, 1, null, null);
            }
        }

        /// <summary>
        /// Applies a custom icon update, e[2], in the form "multicolor,icon" to the device with
        /// matching name and stream. For example "true,abc" sets IsIconMulticolor to true and
        /// CustomIcon to "abc". Unknown devices are ignored, and any parse failure is dropped
        /// without a message.
        /// </summary>
        private async void MqttService_DeviceIconUpdated(object sender, string[] e)
        {
            try
            {
                DeviceModel device = await MainThread.InvokeOnMainThreadAsync(() => ListTwincat.FirstOrDefault(x => x.Name.Equals(e[0]) && x.StreamName.Equals(e[1])));

                if (device != null)
                {
                    if (e[2] == string.Empty)
                    {
                        device.CustomIcon = null;
                    }

                    string[] data = e[2].Split(",");
                    device.IsIconMulticolor = bool.Parse(data[0]);
                    device.CustomIcon = data[1];
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Removes the device with the same name and stream from the list; the lookup and the
        /// removal both run on the main thread. An unknown device is ignored.
        /// </summary>
        private async void MqttService_DeviceDeleted(object sender, DeviceModel e)
        {
            try
            {
                //Find Device in List
                DeviceModel model = await MainThread.InvokeOnMainThreadAsync(() => ListTwincat.FirstOrDefault(x => x.Name.Equals(e.Name) && x.StreamName.Equals(e.StreamName)));
                if (model != null)
                {
                    //Remove Device from GUI
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        ListTwincat.Remove(model);
                    });
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Sets a device's unread alarm count from e[1] and recomputes the badge total. Devices are
        /// matched by name only, so the first entry with that name is used whatever its stream. An
        /// unknown device or an unchanged count does nothing. For example, with devices at 2 and 3,
        /// updating the second to 4 makes the badge "6". A count that is not a number shows a
        /// toast.
        /// </summary>
        private async void MqttService_UnreadAlarmsUpdated(object sender, string[] e)
        {
            try
            {
                //Cancel if device is not in list
                DeviceModel device = await MainThread.InvokeOnMainThreadAsync(() => ListTwincat.FirstOrDefault(x => x.Name.Equals(e[0])));

                //Update GUI
                if (device == null || device.UnreadAlarms == Convert.ToInt32(e[1]))
                {
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        device.UnreadAlarms = Convert.ToInt32(e[1]);
                        UnreadAlarmsCount = ListTwincat.Sum(x => x.UnreadAlarms);
                    }
                    catch (Exception)
                    {
                        NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListCorruptUnreadAlarms, Colors.Red, Colors.White, 1, null, null);
                    }
                });
            }
            catch (Exception)
            {
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListCorruptUnreadAlarms, Colors.Red, Colors.White, 1, null, null);
            }
        }

        /// <summary>
        /// Vibrates when possible and shows a toast for four seconds with an open button. The
        /// button sends NotificationClickedMessage with [title, message], which the constructor
        /// routes to TriggerJumpToMachine, so the title is used there as the device name. Vibration
        /// failures are ignored so the toast still appears.
        /// </summary>
        public static Task DisplayNotification(string title, string message)
        {
            try
            {
                Vibration.Vibrate();
            }
            catch (Exception)
            {
            }

            NavigationService.GetInstance().ShowToast(LocalizationV2.LOCTcListNotificationTitle, Constants.Color_PrivalixDarkGray, Colors.White, 4, () =>
            {
                WeakReferenceMessenger.Default.Send(new NotificationClickedMessage([title, message]));
            }, LocalizationV2.LOCOpenButton);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Stores a request to open a device's messages tab. If the device is already listed on a
        /// live connection it opens at once; otherwise MqttService_DeviceAdded serves the request
        /// when the device arrives.
        /// </summary>
        private void TriggerJumpToMachine(string[] args)
        {
            string device = args[0];
            string message = args[1];

            RequestOpenDevicePage = device;
            RequestOpenMessagesTab = true;

            if (mqttService.IsConnected && ListTwincat != null && ListTwincat.Count > 0)
            {
                DeviceModel deviceModel = ListTwincat.FirstOrDefault(d => d.Name == device);
                if (deviceModel != null)
                {
                    JumpToDeviceView(deviceModel);
                }
            }
        }

        private void TriggerOpenDataPath(string[] args)
        {
            string device = args[0].Replace("%20", " ");
            string path = args[1].Replace("-", ".");
            string monitoring = args[2].Replace("%20", " ");

            RequestOpenDevicePage = device;
            RequestOpenMessagesTab = false;
            RequestOpenDataPath = path;
            RequestOpenDataMonitoring = monitoring;

            // As with TriggerJumpToMachine, the request is served now only for a listed device on
            // a live connection; otherwise it waits for MqttService_DeviceAdded, which applies the
            // same three-way choice.
            if (mqttService.IsConnected && ListTwincat != null && ListTwincat.Count > 0)
            {
                DeviceModel deviceModel = ListTwincat.FirstOrDefault(d => d.Name == device);
                if (deviceModel != null)
                {
                    if (string.IsNullOrWhiteSpace(RequestOpenDataPath) && string.IsNullOrWhiteSpace(RequestOpenDataMonitoring))
                    {
                        JumpToDeviceView(deviceModel);
                    }
                    else if (!string.IsNullOrWhiteSpace(RequestOpenDataPath) && string.IsNullOrWhiteSpace(RequestOpenDataMonitoring))
                    {
                        OpenDataPath(deviceModel, RequestOpenDataPath);
                    }
                    else if (!string.IsNullOrWhiteSpace(RequestOpenDataMonitoring))
                    {
                        OpenGraphView(deviceModel, RequestOpenDataPath, RequestOpenDataMonitoring);
                    }
                }
            }
        }

        private void TriggerDisplayNotification(string[] args)
        {
            string title = args[0];
            string message = args[1];
            // The returned task is already complete, so it is not awaited.
            DisplayNotification(title, message);
        }

        /// <summary>
        /// Starts a reconnect on a background task only when the service is not connected. In
        /// tablet mode this goes through a cyclic settings check, which also picks up changed
        /// settings; otherwise it runs LoadMachinesAsync.
        /// </summary>
        private void TriggerReconnect()
        {
            if (mqttService != null)
            {
                if (!mqttService.IsConnected)
                {
                    if (Constants.TabletMode)
                    {
                        _ = Task.Run(async () => await CheckUpdatedSettingsAsync(true));
                    }
                    else
                    {
                        _ = Task.Run(LoadMachinesAsync);
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects a live connection when the app enters the background. If that raises
        /// ConnectionClosed, its handler does not reconnect, because the app is no longer in the
        /// foreground.
        /// </summary>
        private async Task AppEnteredBackground()
        {
            if (mqttService != null)
            {
                if (mqttService.IsConnected)
                {
                    await mqttService.Disconnect();
                }
            }
        }
    }
}
