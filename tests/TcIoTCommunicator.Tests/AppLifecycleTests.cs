/*
 * Drives the program on the phone host through its lock, push, shortcut and background paths. Each
 * test starts the app with Phone.Start, then acts as one of four parties: the device (a
 * Broker.Peer publishing retained Desc topics), the push service (the CrossFirebaseCloudMessaging
 * raise hooks), the fingerprint sensor (CrossFingerprint.Current.Answer) or the user (Host calls).
 * Checks read the page stack, the toasts and the list's view model. CrossFingerprint.Current is a
 * single static sensor, so every test that changes Answer puts NotAvailable back in a finally
 * block; otherwise the next start would meet a lock that passes or fails by leftover state.
 */
using System.Reflection;
using System.Text.Json.Nodes;
using BarcodeScanning;
using Newtonsoft.Json;
using PhoneHost;
using Plugin.Firebase.CloudMessaging;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using TcIoTCommunicator.Resources.Localization;
using TcIoTCommunicator.Views;

using static TcIoTCommunicator.Tests.Phone;

namespace TcIoTCommunicator.Tests;

/// <summary>
/// Fingerprint lock, push token and notifications, home-screen shortcuts, sleep and resume, each
/// from the program's start on the phone host.
/// </summary>
[Collection("broker")]
public class AppLifecycleTests(Broker broker)
{
    /// <summary>
    /// Host.Toasts keeps earlier toasts, so a new connect only shows as this count rising above a
    /// value read beforehand.
    /// </summary>
    private static int Connections => Host.Toasts.Count(t => t.Text == LocalizationV2.LOCTcListConnectionSuccess);

    /// <summary>
    /// Holds when the messages view is on top and the entry just beneath it (OnScreen[^2]) is the
    /// device page with the given title, which means the messages were opened from that device.
    /// </summary>
    private static bool MessagesOf(string device) => Phone.Top is MessagesView && Host.OnScreen[^2] is TwincatView page && page.Title == device;

    /// <summary>
    /// Starts with the phone layout (the second argument is the tablet flag, as the named tablet:
    /// calls show) and passes preferences through as name/value pairs.
    /// </summary>
    private static async Task StartConnected(int port, params (string, object)[] preferences)
    {
        // The count is read before the start, so the wait passes only on a connect made by this
        // start.
        int seen = Connections;
        Phone.Start(port, false, preferences);
        await Phone.Until(() => Connections > seen, "the list did not connect");
    }

    /// <summary>A launch with the fingerprint lock on and the fingerprint refused, until Try again shows.</summary>
    private async Task<(FingerprintView View, Button TryAgain)> StartLocked()
    {
        // Denied is set before Start because the lock view prompts on its own at launch; nothing
        // is tapped before Try again is expected.
        CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.Denied;
        Phone.Start(broker.Port, false, ("UseFingerprint", true));
        // Checks that the lock screen is on top right after Start, and gives the typed view that
        // FindByName needs.
        var view = Assert.IsType<FingerprintView>(Phone.Top);
        var tryAgain = view.FindByName<Button>("TryAgainButton");
        // Denied comes back after Task.Yield in FingerprintSensor, so Try again only appears
        // later; waiting for it keeps callers from acting before the failure is handled.
        await Phone.Until(() => tryAgain.IsVisible, "no Try again after the failure");
        return (view, tryAgain);
    }

    [Fact]
    public async Task AFailedFingerprintShowsItsTextAndTryAgainOpensTheMainViewThenThePendingShortcut()
    {
        try
        {
            var (view, tryAgain) = await StartLocked();
            // A Denied answer is shown with the access-denied text.
            Assert.Equal(LocalizationV2.LOCFingerprintErrorAccessDenied, view.FindByName<Label>("StatusLabel").Text);

            // A shortcut tapped while locked waits for the login.
            Assert.True(Host.FireAppAction("scan_qr_code_quick_action"));
            // Lets the main thread handle the shortcut before the check, so a shortcut that got
            // past the lock would fail the next assert.
            await Host.WaitIdle();
            Assert.Same(view, Phone.Top);

            // Succeeded is set before the tap so that the prompt started by the click passes; the
            // click is sent on the main thread like a real tap.
            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.Succeeded;
            await Host.RunOnMain(() => tryAgain.SendClicked());
            // The scanner is a plain ContentPage, so it is recognised by its CameraView content.
            // Its opening after the login shows that the waiting shortcut ran.
            await Phone.Until(() => Phone.Top is ContentPage { Content: CameraView }, "the scanner did not open");
            // The navigation root must be MainView, which shows the login replaced the lock screen
            // instead of the scanner being opened on top of it.
            Assert.IsType<MainView>(((NavigationPage)Host.Window.Page).RootPage);
        }
        finally
        {
            // Reset for whichever test uses the shared sensor next.
            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.NotAvailable;
        }
    }

    [Fact]
    public async Task TryAgainWithoutBiometricsShowsThatFailureAndKeepsTryAgain()
    {
        try
        {
            var (view, tryAgain) = await StartLocked();

            // Without biometrics the answer comes back inside the tap.
            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.NotAvailable;
            // NotAvailable returns without Task.Yield, so the status is already final when
            // RunOnMain completes, and the next line reads it without polling.
            await Host.RunOnMain(() => tryAgain.SendClicked());
            // Both values are read in one main-thread call so they come from the same moment.
            Assert.Equal((LocalizationV2.LOCFingerprintErrorNotAvailable, true), await Host.RunOnMain(() => (view.FindByName<Label>("StatusLabel").Text, tryAgain.IsVisible)));
            Assert.Same(view, Phone.Top);
        }
        finally
        {
            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.NotAvailable;
        }
    }

    [Fact]
    public async Task ALinkOpenedWhileLockedOpensItsPageOnlyOnceTheFingerprintIsAccepted()
    {
        // Subscribing to the Vault stream's Communicator topics lets the test see when the app
        // announces itself to that device.
        await using var device = await broker.Connect($"{Phone.Topic}/Vault/Main/Communicator/#");
        // Retained, so the description reaches the app whenever it subscribes, including after the
        // reconnect.
        await device.Publish($"{Phone.Topic}/Vault/Main/Desc", Desc, retain: true);
        try
        {
            var (view, tryAgain) = await StartLocked();

            // Back from the background, the list reconnects behind the lock screen.
            Host.Sleep();
            Host.Resume();
            // A message on the app's own Communicator topic (Settings.DeviceId) shows the list
            // reconnected to the device.
            await device.WaitFor($"{Phone.Topic}/Vault/Main/Communicator/{Settings.DeviceId}");
            // Opens a navigate link naming the Vault device while the lock screen is still up.
            Host.OpenLink("tciotcommunicator://v1/navigate&device=Vault");
            // A fixed wait, because the expected outcome is that nothing happens: after it, the
            // lock screen must still be on top.
            await Task.Delay(1000);
            Assert.Same(view, Phone.Top);

            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.Succeeded;
            await Host.RunOnMain(() => tryAgain.SendClicked());
            // The device page need not be the top page, so the whole OnScreen list is searched.
            await Phone.Until(() => Host.OnScreen.Any(p => p is TwincatView { Title: "Vault" }), "the link's device did not open");
        }
        finally
        {
            CrossFingerprint.Current.Answer = FingerprintAuthenticationResultStatus.NotAvailable;
        }
    }

    [Fact]
    public async Task NamedFavouritesBecomeShortcutsAndOneLoadsItsConnectionAndRefreshesTheList()
    {
        await using var device = await broker.Connect();
        await device.Publish("Hall2/Kiln/Main/Desc", Desc, retain: true);
        // Both entries are favourites on the test broker, but only this one has a custom name; the
        // fourth constructor argument is the broker topic, as the Hall2 check at the end confirms.
        var named = new ConnectionDetailsModel("127.0.0.1", broker.Port, "", "Hall2", "", "", "None", "", "", "", false) { IsFavorite = true, CustomConnectionName = "Hall 2" };
        var unnamed = new ConnectionDetailsModel("127.0.0.1", broker.Port, "", "Hall3", "", "", "None", "", "", "", false) { IsFavorite = true };
        // The favourites reach the app as the RecentConnections preference, serialized with
        // Newtonsoft.
        await StartConnected(broker.Port, ("RecentConnections", JsonConvert.SerializeObject(new[] { named, unnamed })));

        // The fixed scan shortcut comes first, then the named favourite alone; the unnamed Hall3
        // favourite gets no shortcut.
        Assert.Equal(new[] { "scan_qr_code_quick_action", named.FavoriteIdentifier }, Host.AppActions.Actions.Select(a => a.Id));
        Assert.Equal("Hall 2", Host.AppActions.Actions[1].Subtitle);

        // Kiln is published only under Hall2, so its listing proves the shortcut switched the
        // connection and the list refreshed against the new topic.
        Assert.True(Host.FireAppAction(named.FavoriteIdentifier));
        await Phone.Until(() => Listed("Kiln") != null, "the favourite's device is not listed");
        Assert.Equal("Hall2", Settings.BrokerTopic);
    }

    [Fact]
    public async Task OnATabletAFavouriteShortcutLoadsItsConnectionAndRefreshesTheList()
    {
        await using var device = await broker.Connect();
        await device.Publish("Hall4/Oven/Main/Desc", Desc, retain: true);
        var named = new ConnectionDetailsModel("127.0.0.1", broker.Port, "", "Hall4", "", "", "None", "", "", "", false) { IsFavorite = true, CustomConnectionName = "Hall 4" };
        int seen = Connections;
        Phone.Start(broker.Port, true, ("RecentConnections", JsonConvert.SerializeObject(new[] { named })));
        await Phone.Until(() => Connections > seen, "the list did not connect");
        // On a tablet the list is the root of the flyout's NavigationPage, so its view model is
        // reached through MainViewTablet instead of the List helper the phone tests use.
        var list = (TwincatListViewModel)((NavigationPage)((MainViewTablet)Host.Window.Page).Flyout).RootPage.BindingContext;

        Assert.True(Host.FireAppAction(named.FavoriteIdentifier));
        await Phone.Until(() => list.ListTwincat.Any(d => d.Name == "Oven"), "the favourite's device is not listed");
    }

    [Fact]
    public async Task OnATabletBackFromADevicePageKeepsTheListConnected()
    {
        await using var device = await broker.Connect();
        await device.Publish($"{Phone.Topic}/Lathe/Main/Desc", Desc, retain: true);
        Phone.Start(broker.Port, tablet: true);
        var tablet = (MainViewTablet)Host.Window.Page;
        var list = (TwincatListViewModel)((NavigationPage)tablet.Flyout).RootPage.BindingContext;
        await Phone.Until(() => list.ListTwincat.Any(d => d.Name == "Lathe"), "the device is not listed");
        // Taps the device through the view model's command on the main thread; the device page is
        // pushed onto the detail's stack, which grows from 1 to 2.
        await Host.RunOnMain(() => list.DeviceModelTappedCommand.ExecuteAsync(list.ListTwincat.First(d => d.Name == "Lathe")));
        await Phone.Until(() => tablet.Detail.Navigation.NavigationStack.Count == 2, "the device page is not shown");

        Host.Back();
        await Phone.Until(() => tablet.Detail.Navigation.NavigationStack.Count == 1, "back did not close the device page");
        // Mixer is published only after back, so it can be listed only if the list's connection is
        // still live.
        await device.Publish($"{Phone.Topic}/Mixer/Main/Desc", Desc, retain: true);
        await Phone.Until(() => list.ListTwincat.Any(d => d.Name == "Mixer"), "a device announced after back is not listed");
    }

    [Fact]
    public async Task APushTokenReachesThePushInfosAndAReceivedNotificationOpensTheMessages()
    {
        await using var device = await broker.Connect();
        await device.Publish($"{Phone.Topic}/Boiler/Main/Desc", Desc, retain: true);
        await StartConnected(broker.Port);
        await Phone.Until(() => Listed("Boiler") != null, "the device is not listed");

        CrossFirebaseCloudMessaging.Current.RaiseTokenChanged("token-1");
        // Refreshing makes the list announce itself again, now with the token just raised.
        await Host.RunOnMain(() => List.RefreshCommand.ExecuteAsync(null));

        string id = Settings.DeviceId;
        // A second peer on the app's own Communicator topic, whose payload is JSON with the push
        // token under fcm.
        await using var later = await broker.Connect($"{Phone.Topic}/Boiler/Main/Communicator/{id}");
        await later.WaitFor($"{Phone.Topic}/Boiler/Main/Communicator/{id}", p => (string)JsonNode.Parse(p)["fcm"] == "token-1");

        // Only toasts after this index count, so an earlier notification toast cannot satisfy the
        // wait.
        int seen = Host.Toasts.Count;
        CrossFirebaseCloudMessaging.Current.RaiseNotificationReceived("Boiler", "Overpressure");
        await Phone.Until(() => Host.Toasts.Skip(seen).Any(t => t.Text == LocalizationV2.LOCTcListNotificationTitle), "no notification toast");
        var toast = Host.Toasts.Skip(seen).First(t => t.Text == LocalizationV2.LOCTcListNotificationTitle);
        // The notification toast offers an Open action; tapping it on the main thread must open
        // the messages of the device named in the title.
        Assert.Equal(LocalizationV2.LOCOpenButton, toast.ActionButtonText);
        await Host.RunOnMain(() => toast.Tap());
        await Phone.Until(() => MessagesOf("Boiler"), "the device's messages did not open");
    }

    [Fact]
    public async Task ANotificationTappedBeforeItsDeviceIsListedOpensItsMessagesWhenItArrives()
    {
        await using var device = await broker.Connect();
        await StartConnected(broker.Port);

        // The tap comes before Mill exists, so the jump waits and runs once the retained Desc
        // below makes the device appear.
        CrossFirebaseCloudMessaging.Current.RaiseNotificationTapped("Mill", "Jam");
        await device.Publish($"{Phone.Topic}/Mill/Main/Desc", Desc, retain: true);

        await Phone.Until(() => MessagesOf("Mill"), "the device's messages did not open");
    }

    [Fact]
    public async Task SleepDisconnectsAndDropsAPendingJumpAndResumeReconnectsTheList()
    {
        await using var device = await broker.Connect();
        await StartConnected(broker.Port);
        // The list's private mqttService field is read by reflection so the test can watch the
        // connection itself.
        var mqtt = (MqttService)typeof(TwincatListViewModel).GetField("mqttService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(List);
        // Leaves a pending jump to Ghost, a device that does not exist yet, before the app goes to
        // sleep.
        CrossFirebaseCloudMessaging.Current.RaiseNotificationTapped("Ghost", "Alarm");

        Host.Sleep();
        await Phone.Until(() => !mqtt.IsConnected, "still connected in the background");
        // Published while the app is disconnected and retained, so the resumed list receives it on
        // reconnect.
        await device.Publish($"{Phone.Topic}/Ghost/Main/Desc", Desc, retain: true);

        int seen = Connections;
        Host.Resume();
        await Phone.Until(() => Connections > seen && Listed("Ghost") != null, "the list did not reconnect");
        // Once Ghost is listed, the main thread is let go idle; the list must still be on top,
        // which shows the jump tapped before sleep was dropped.
        await Host.WaitIdle();
        Assert.IsType<TwincatListView>(Phone.Top);
    }
}
