/*
 * Sets up the app's single window and routes launch, sleep, resume, home-screen shortcut and link
 * events into the page tree. CreateWindow first makes sure a device id exists, then builds the
 * main view in tablet or phone layout. When fingerprint login is on, a login page is shown first,
 * and its Authorized event swaps in the main view. Shortcut ids and parsed links are stored in
 * fields and acted on only while no login page is visible; otherwise Authorized replays them.
 * Background and foreground changes go out through the messenger and the static IsInForeground
 * flag.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Net.Sockets;
using TcIoTCommunicator.Views;

namespace TcIoTCommunicator
{
    public partial class App : Microsoft.Maui.Controls.Application
    {
        /// <summary>
        /// Built in CreateWindow and kept so that OpenMainView can put the same instance into the
        /// window after login.
        /// </summary>
        private Page mainView;
        private FingerprintView fingerprintView;
        private NavigationPage fingerprintPage;
        /// <summary>
        /// True between the login view's Appearing and Disappearing events. While it is set,
        /// shortcut and link requests are stored but not dispatched, and OnSleep returns at once.
        /// </summary>
        private bool isAuthenticating;

        /// <summary>
        /// Static, so code without an App reference can read it. It starts true; OnSleep sets it
        /// false and OnResume sets it true, and each of them raises IsInForeground_Changed.
        /// </summary>
        public static bool IsInForeground { get { return isInForeground; } }
        public static event EventHandler IsInForeground_Changed;
        private static bool isInForeground = true;

        /// <summary>
        /// Id of the last home-screen shortcut chosen; an empty or blank value means nothing is
        /// pending. CheckForAppActionRequest resets it to empty once it has run.
        /// </summary>
        private string AppActionIdRequest = "";

        /// <summary>
        /// Holds a navigation link received while login is showing; CheckForAppLinkRequest hands
        /// it on once Authorized has opened the main view.
        /// </summary>
        private string[] AppLinkRequest;

        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the window's page with the main view. The tablet layout is set directly; the
        /// phone layout is wrapped in a NavigationPage with a red bar and white text, as in
        /// CreateWindow's branch without login. A window must already exist at index 0.
        /// </summary>
        private void OpenMainView()
        {
            if (Constants.TabletMode)
            {
                Windows[0].Page = mainView;
            }
            else
            {
                Windows[0].Page = new NavigationPage(mainView)
                {
                    BarBackgroundColor = Constants.Color_PrivalixRed,
                    BarTextColor = Colors.White,
                };
            }
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            // On the first window creation, one new GUID becomes both the device id and the client
            // id. The flag stops later launches from making a new one.
            if (!Settings.DeviceIdGenerated)
            {
                Settings.DeviceId = Guid.NewGuid().ToString();
                Settings.ClientId = Settings.DeviceId;
                Settings.DeviceIdGenerated = true;
            }

            // Built before the login branch so the Authorized handler can show this same instance.
            mainView = Constants.TabletMode ? new MainViewTablet() : new MainView();


            if (Settings.UseFingerprint)
            {
                fingerprintView = new FingerprintView();
                fingerprintPage = new NavigationPage(fingerprintView)
                {
                    BarBackgroundColor = Constants.Color_PrivalixRed,
                    BarTextColor = Colors.White,
                };
                // These two handlers keep isAuthenticating in step with whether the login view is
                // visible.
                fingerprintView.Appearing += (object? sender, EventArgs e) => { isAuthenticating = true; };
                fingerprintView.Disappearing += (object? sender, EventArgs e) => { isAuthenticating = false; };
                // After login succeeds, the main view is placed first. Any shortcut or link that
                // arrived while login was showing is then replayed, because the shortcut handling
                // looks for pages inside the new window content.
                fingerprintView.Authorized += (object? sender, EventArgs e) =>
                {
                    OpenMainView();
                    CheckForAppActionRequest();
                    CheckForAppLinkRequest();
                };
                return new Window(fingerprintPage);
            }
            else
            {
                // Without fingerprint login, the window holds the main view directly, laid out the
                // same way as in OpenMainView.
                if (Constants.TabletMode)
                {
                    return new Window(mainView);
                }
                else
                {
                    return new Window(new NavigationPage(mainView)
                    {
                        BarBackgroundColor = Constants.Color_PrivalixRed,
                        BarTextColor = Colors.White,
                    });
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Cleared during the first launch's OnStart, so the flag is true only until then.
            if (Settings.FirstStart)
            {
                Settings.FirstStart = false;
            }

            // Needed for using certificates on iOS
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Certificates"));

            // Only supported if Android API is at least 25...
            if (AppActions.IsSupported)
            {
                // An exception while building or registering the shortcuts is caught, so start-up
                // goes on and the OnAppAction handler below is still attached.
                try
                {
                    var customAppActions = Settings.DefaultAppActions;

                    // Adds one shortcut for each favorite connection with a non-blank custom name.
                    // The favorite's identifier becomes the shortcut id, which
                    // CheckForAppActionRequest later matches against FavoriteIdentifier.
                    Settings.RecentConnections.FindAll(x => x.IsFavorite && !string.IsNullOrWhiteSpace(x.CustomConnectionName))
                        .ForEach(x => customAppActions.Add(new AppAction(x.FavoriteIdentifier, TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCAppActionsCustomTitle, x.CustomConnectionName, "ic_star_appaction.png")));

                    AppActions.SetAsync(customAppActions);
                }
                catch (Exception)
                {
                }

                // Stores the chosen shortcut id. While login is showing, the Authorized handler
                // deals with it later instead.
                AppActions.OnAppAction += (_, e) =>
                {
                    AppActionIdRequest = e.AppAction.Id;
                    if (!isAuthenticating)
                        CheckForAppActionRequest();
                };
            }

            // If MqttConnectInfos are not yet configured, open settings page
            if (!Settings.MqttConnectionInfosProvided())
            {
                // Posted to the main thread. On phones, if the window holds a TabbedPage inside a
                // NavigationPage, it switches to the second tab, which CheckForAppActionRequest
                // expects to be bound to SettingsViewModel. Tablets are left unchanged.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (!Constants.TabletMode)
                    {
                        if (Windows[0].Page is NavigationPage navigationPage && navigationPage.CurrentPage is TabbedPage tabbedPage)
                            tabbedPage.CurrentPage = tabbedPage.Children[1];
                    }
                });
            }
        }

        protected override void OnSleep()
        {
            // While login is showing, sleep is ignored entirely: no jump target is cleared, no
            // background message is sent, and IsInForeground stays true.
            if (isAuthenticating)
                return;

            // Clears the pending jump-to-machine target. On phones the MainView is searched for
            // only at the root of the NavigationPage stack.
            if (Constants.TabletMode)
            {
                if (Windows[0].Page is MainViewTablet)
                    (Windows[0].Page as MainViewTablet).ClearJumpToMachineName();
            }
            else
            {
                if (Windows[0].Page is NavigationPage && (Windows[0].Page as NavigationPage).Navigation.NavigationStack.Count > 0 &&
                    (Windows[0].Page as NavigationPage).Navigation.NavigationStack[0] is MainView mainPage)
                    mainPage.ClearJumpToMachineName();
            }

            // Tells messenger subscribers that the app is going to the background.
            WeakReferenceMessenger.Default.Send(new EnterBackgroundMessage("OnSleep"));

            isInForeground = false;
            IsInForeground_Changed?.Invoke(null, new EventArgs());

            base.OnSleep();
        }

        protected override void OnResume()
        {
            if (Settings.DeviceLocked)
                Settings.DeviceLocked = false;

            // Sent on every resume, whether or not login is showing.
            WeakReferenceMessenger.Default.Send(new ReconnectMessage("OnResume"));

            isInForeground = true;
            IsInForeground_Changed?.Invoke(null, null);

            base.OnResume();
        }

        /// <summary>
        /// The app is opened with a link of its scheme (Constants.CustomUrlAppScheme). A navigation
        /// link is handed on like a scanned one: the device list opens the device, data path or
        /// graph once the device is listed. While login is showing, the link waits for Authorized.
        /// </summary>
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);

            // Only the latest link is kept, so a second link that arrives before dispatch replaces
            // the first.
            AppLinkRequest = AppOpenedByUrlMessage.ParseNavigationLink(uri.OriginalString);
            if (!isAuthenticating)
                CheckForAppLinkRequest();
        }

        /// <summary>
        /// Sends the stored link once as AppOpenedByUrlMessage and then clears it unconditionally,
        /// so a later replay from Authorized cannot send it again.
        /// </summary>
        private void CheckForAppLinkRequest()
        {
            if (AppLinkRequest != null)
                WeakReferenceMessenger.Default.Send(new AppOpenedByUrlMessage(AppLinkRequest));
            AppLinkRequest = null;
        }

        /// <summary>
        /// Runs two independent checks on the stored id: first the QR-scan default shortcut, then a
        /// favorite connection with that id. Each check pops navigation to the root and posts its
        /// page work to the main thread, and the id is cleared at the end whether or not anything
        /// matched.
        /// </summary>
        private void CheckForAppActionRequest()
        {
            // Code from App Actions if the app was opend or resumed
            if (string.IsNullOrWhiteSpace(AppActionIdRequest))
                return;

            // If this is not the current app instance (can happen e.g. at exit devices), abort
            if (Current != this && Current is App)
                return;

            // Only the default shortcut with the id scan_qr_code_quick_action starts a scan; other
            // default ids fall through to the favorite lookup below.
            var appActionRequest = Settings.DefaultAppActions.Find(x => x.Id == AppActionIdRequest);
            if (appActionRequest is not null && appActionRequest.Id == "scan_qr_code_quick_action")
            {
                // Open QR code scan view
                MainThread.BeginInvokeOnMainThread(async () => await NavigationService.GetInstance().PopToRootAsync(true));
                // In the tablet layout, the settings view model sits on the root page of the
                // detail side; in the phone layout, it is on MainView's second tab. If the page
                // shape does not match, nothing happens.
                if (Constants.TabletMode)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (Windows[0].Page is MainViewTablet mainViewTablet &&
                            mainViewTablet is not null && mainViewTablet.Detail.Navigation.NavigationStack.Count > 0 &&
                            mainViewTablet.Detail.Navigation.NavigationStack[0].BindingContext is SettingsViewModel settingsViewModel)
                        {
                            await settingsViewModel.ScanQrCodeClicked();
                        }
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (Windows[0].Page is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 0 &&
                            Windows[0].Page.Navigation.NavigationStack[0] is MainView mainView && mainView.Children.Count > 1 &&
                            mainView.Children[1].BindingContext is SettingsViewModel settingsViewModel)
                        {
                            await settingsViewModel.ScanQrCodeClicked();
                        }
                    });
                }
            }

            // Check if there is a favorite element in the recent connections of the settings with the identifier of the app action
            var connection = Settings.RecentConnections.Find(x => x.IsFavorite && x.FavoriteIdentifier == AppActionIdRequest);
            // Matches a favorite that OnStart registered as a shortcut under this identifier.
            if (connection is not null)
            {
                MainThread.BeginInvokeOnMainThread(async () => await NavigationService.GetInstance().PopToRootAsync(true));
                if (Constants.TabletMode)
                {
                    // On tablets, the connection is loaded into settings and the flyout's device
                    // list is refreshed when its command can run. Each step is skipped if its page
                    // is not found.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (Windows[0].Page is MainViewTablet mainViewTablet &&
                            mainViewTablet is not null)
                        {
                            // Prepare the settings page with the connection details from recent connections and try to connect with the twincat
                            if (mainViewTablet.Detail.Navigation.NavigationStack.Count > 0 &&
                                mainViewTablet.Detail.Navigation.NavigationStack[0].BindingContext is SettingsViewModel settingsViewModel)
                                settingsViewModel.LoadRecentConnection(connection);

                            // Automatically refresh TreeView
                            if (mainViewTablet.Flyout.Navigation.NavigationStack.Count > 0 &&
                                mainViewTablet.Flyout.Navigation.NavigationStack[0].BindingContext is TwincatListViewModel twincatListViewModel && twincatListViewModel.RefreshCommand.CanExecute(null))
                            {
                                twincatListViewModel.RefreshCommand.Execute(null);
                            }
                        }
                    });
                }
                else
                {
                    // On phones, both view models must be found, the device list on the first tab
                    // and settings on the second, or nothing is done.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Navigate to Settings to prepare it
                        if (Windows[0].Page is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 0 &&
                            Windows[0].Page.Navigation.NavigationStack[0] is MainView mainView && mainView.Children.Count > 1 &&
                            mainView.Children[0].BindingContext is TwincatListViewModel twincatListViewModel &&
                            mainView.Children[1].BindingContext is SettingsViewModel settingsViewModel)
                        {
                            // Prepare the settings page with the connection details from recent connections and try to connect with the twincat
                            settingsViewModel.LoadRecentConnection(connection);

                            // Navigate to TwincatView if the current TabbedPage is still at Settings if not, jump in the StatusViewModel to the selected machine
                            if (mainView.CurrentPage != mainView.Children[0])
                            {
                                // If another tab is showing, the view switches to the first tab
                                // instead of refreshing; if the first tab is already current, the
                                // list is refreshed in place.
                                mainView.CurrentPage = mainView.Children[0];
                            }
                            else
                            {
                                // Automatically refresh TreeView
                                if (twincatListViewModel.RefreshCommand.CanExecute(null))
                                {
                                    twincatListViewModel.RefreshCommand.Execute(null);
                                }
                            }
                        }
                    });
                }
            }
            // Cleared so that a later Authorized event or a repeated call does not run the same
            // shortcut again.
            AppActionIdRequest = "";
        }

    }
}
