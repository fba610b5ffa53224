/*
 * Starts the program on the phone host against the shared broker and checks what a start shows.
 * This covers devices from retained Desc topics under Phone.Topic, their unread counts and
 * removal, connection errors, a start without settings, and the tablet layout. A Broker.Peer plays
 * the devices and publishes retained messages, so the app gets them whenever it subscribes.
 * Results are read through the Listed, List and Toasts helpers, inside RunOnMain where a value is
 * read once. Two tests build their own Broker on FreePort: one to have a password-protected
 * broker, one to have a broker that is not running at first.
 */
using PhoneHost;
using TcIoTCommunicator.Resources.Localization;
using TcIoTCommunicator.Views;

using static TcIoTCommunicator.Tests.Phone;

namespace TcIoTCommunicator.Tests;

/// <summary>
/// The program from its start on the phone host: the device list connects to the broker of the
/// preferences and lists what the devices publish.
/// </summary>
[Collection("broker")]
public class AppStartTests(Broker broker)
{
    [Fact]
    public async Task DeviceListShowsTheDevicesOfTheBrokerAndDropsACleared()
    {
        await using var device = await broker.Connect();
        await device.Publish($"{Phone.Topic}/Press/Main/Desc", Desc, retain: true);

        Phone.Start(broker.Port);

        await Phone.UntilToast(LocalizationV2.LOCTcListConnectionSuccess);
        await Phone.Until(() => Listed("Press") != null, "the device is not listed");
        var press = await Host.RunOnMain(() => Listed("Press"));
        // The stream name, online state and timestamp are the values the list took from the shared
        // Desc payload.
        Assert.Equal(("Main", "online", new DateTime(2024, 5, 13, 10, 15, 30, 123)), (press.StreamName, press.Online, press.Timestamp));
        // The details text is host:port followed by the main-connection label in parentheses.
        Assert.Equal($"127.0.0.1:{broker.Port} ({LocalizationV2.LOCSettingsMainConnection})", List.ConnectionDetailsText);

        // Unread counts are per app: they sit under Communicator/<DeviceId>/unreadMessages for
        // this app's id.
        await device.Publish($"{Phone.Topic}/Press/Main/Communicator/{Settings.DeviceId}/unreadMessages", "3", retain: true);
        await Phone.Until(() => press.UnreadAlarms == 3, "the unread count is not shown");

        // An empty retained payload clears the retained Desc on the broker, and the app must then
        // drop the device.
        await device.Publish($"{Phone.Topic}/Press/Main/Desc", "", retain: true);
        await Phone.Until(() => Listed("Press") == null, "the cleared device is still listed");
    }

    [Fact]
    public async Task ADeviceThatNoLongerPermitsTheUserIsDropped()
    {
        await using var device = await broker.Connect();
        await device.Publish($"{Phone.Topic}/Safe/Main/Desc", Desc, retain: true);
        Phone.Start(broker.Port);
        await Phone.Until(() => Listed("Safe") != null, "the device is not listed");

        // Swapping the "*" entry in Desc for operator takes this user off the device. The message
        // is not retained, but the already subscribed app still receives it.
        await device.Publish($"{Phone.Topic}/Safe/Main/Desc", Desc.Replace("\"*\"", "\"operator\""));
        await Phone.Until(() => Listed("Safe") == null, "the device is still listed");
    }

    [Fact]
    public async Task SwipingADeviceAwayDeletesItsDataOnTheBroker()
    {
        // Subscribing to everything under Line/Main lets the peer see the clears that the removal
        // publishes.
        await using var device = await broker.Connect($"{Phone.Topic}/Line/Main/#");
        await device.Publish($"{Phone.Topic}/Line/Main/Desc", Desc, retain: true);
        await device.Publish($"{Phone.Topic}/Line/Main/Json/Tx/Data", "{\"Values\":{\"n\":1}}", retain: true);
        Phone.Start(broker.Port);
        await Phone.Until(() => Listed("Line") != null, "the device is not listed");

        await Host.RunOnMain(() => List.RemoveDeviceCommand.ExecuteAsync(Listed("Line")));

        // Removal clears three retained topics, and each clear arrives as an empty payload.
        await device.WaitFor($"{Phone.Topic}/Line/Main/Messages/255", string.IsNullOrEmpty);
        await device.WaitFor($"{Phone.Topic}/Line/Main/Json/Tx/Data", string.IsNullOrEmpty);
        await device.WaitFor($"{Phone.Topic}/Line/Main/Desc", string.IsNullOrEmpty);
        await Phone.Until(() => Listed("Line") == null, "the deleted device is still listed");
    }

    [Fact]
    public async Task WithoutSettingsTheSettingsTabOpensAndDetailsAreMissing()
    {
        Phone.Start();

        // Children[1] is the settings tab, which is selected when no connection is stored.
        await Phone.Until(() => Main.CurrentPage == Main.Children[1], "the settings tab is not selected");
        Assert.True(List.ShowConnectionDetailsMissing);

        // A fresh install has its ids before its first page shows them.
        string id = Settings.DeviceId;
        Assert.NotEmpty(id);
        // The id is shown as the placeholder of an Entry on the settings tab.
        Assert.Contains(id, await Host.RunOnMain(() => Main.Children[1].GetVisualTreeDescendants().OfType<Entry>().Select(e => e.Placeholder).ToList()));
    }

    [Fact]
    public async Task ManyDevicesAreAllListedOnEachConnect()
    {
        await using var device = await broker.Connect();
        for (int i = 0; i < 40; i++)
        {
            await device.Publish($"Many/Unit{i:00}/Main/Desc", Desc, retain: true);
            await device.Publish($"Many/Unit{i:00}/Main/Desc/Icon", "false,RmFu", retain: true);
            await device.Publish($"Many/Unit{i:00}/Main/Communicator/many/unreadMessages", $"{i + 1}", retain: true);
        }
        // DeviceId many matches the Communicator/many topics above, so each unit's unread count
        // applies to this app.
        Phone.Start(broker.Port, false, ("BrokerTopic", "Many"), ("DeviceId", "many"), ("DeviceIdGenerated", true));

        for (int connect = 1; connect <= 15; connect++)
        {
            if (connect > 1)
                await Host.RunOnMain(() => List.RefreshCommand.ExecuteAsync(null));
            // The expected count comes from the name. For example, Unit07 gives Name[4..] = "07",
            // so 7 + 1 = 8, which is the i + 1 published for i = 7.
            await Phone.Until(() => Toasts.Count(t => t.Text == LocalizationV2.LOCTcListConnectionSuccess) >= connect && List.ListTwincat.Count == 40
                && List.ListTwincat.All(d => d.UnreadAlarms == int.Parse(d.Name[4..]) + 1 && d.CustomIcon == "RmFu"), $"not all devices are listed with their unread count and icon on connect {connect}");
        }
        // One connect for each refresh.
        await Task.Delay(300);
        // After a pause, exactly 15 success toasts means no connect beyond one per refresh, and no
        // device failed to be added.
        Assert.Equal(15, Toasts.Count(t => t.Text == LocalizationV2.LOCTcListConnectionSuccess));
        Assert.DoesNotContain(Toasts, t => t.Text == LocalizationV2.LOCTcListAddDeviceFailed);
    }

    [Fact]
    public async Task AWrongPasswordShowsTheAuthorizationError()
    {
        int port = Broker.FreePort();
        // Only user app with password secret is let in, so the wrong password is refused.
        using var guarded = new Broker(port, "app", "secret");
        Phone.Start(port, false, ("BrokerUserName", "app"), ("BrokerUserPassword", "wrong"));

        await Phone.Until(() => List.IsDisconnected && List.IsDisconnectedErrorMessage == LocalizationV2.LOCTcListMqttAuthorizationError, "the refusal is not shown");
    }

    [Fact]
    public async Task ABrokerThatIsDownShowsTheErrorAndIsReachedOnceItIsUp()
    {
        int port = Broker.FreePort();
        // Nothing listens on this port yet, so the first connect fails.
        Phone.Start(port);

        await Phone.Until(() => List.IsDisconnected && List.IsDisconnectedErrorMessageFilled, "no connection error is shown");

        // The broker comes up on the port the app already tried, and the app must reach it without
        // a refresh.
        using var late = new Broker(port);
        await Phone.UntilToast(LocalizationV2.LOCTcListConnectionSuccess, 20);
        await Phone.Until(() => !List.IsDisconnected, "still disconnected");

        // A refresh after the recovery must connect once more, shown by the success-toast count
        // rising.
        int toasts = Host.Toasts.Count(t => t.Text == LocalizationV2.LOCTcListConnectionSuccess);
        await Host.RunOnMain(() => List.RefreshCommand.ExecuteAsync(null));
        await Phone.Until(() => Host.Toasts.Count(t => t.Text == LocalizationV2.LOCTcListConnectionSuccess) > toasts, "refresh did not reconnect");
    }

    [Fact]
    public async Task ATabletGetsTheFlyoutWithTheListAndTheSettings()
    {
        Phone.Start(broker.Port, tablet: true);

        var tablet = Assert.IsType<MainViewTablet>(Host.Window.Page);
        Assert.IsType<TwincatListView>(((NavigationPage)tablet.Flyout).RootPage);
        Assert.IsType<SettingsView>(((NavigationPage)tablet.Detail).RootPage);
        // The tablet layout connects too.
        await Phone.UntilToast(LocalizationV2.LOCTcListConnectionSuccess);
    }
}
