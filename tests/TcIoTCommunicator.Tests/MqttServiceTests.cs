/*
 * Tests MqttService on its own against the shared broker: a peer from Broker.Connect publishes as
 * a device would, and the service's events are checked. Next turns the next event of one kind into
 * a task with a ten-second limit; it is set up before the publish it waits for. Connect opens the
 * machine-list connection under the topic Plant with a fresh client id, and each test disconnects
 * at its end.
 */
namespace TcIoTCommunicator.Tests;

/// <summary>
/// The app's MQTT layer against a real broker: what a device publishes becomes the service's
/// events, and a command goes out on the device's Rx topic.
/// </summary>
[Collection("broker")]
public class MqttServiceTests(Broker broker)
{
    private const string Topic = "Plant";

    /// <summary>
    /// Awaits the first event raised after subscribing; later events are ignored by TrySetResult,
    /// and WaitAsync throws TimeoutException after 10 s. Running continuations asynchronously keeps
    /// the awaiting test from running on the thread that raises the event.
    /// </summary>
    private static Task<T> Next<T>(Action<EventHandler<T>> subscribe)
    {
        var received = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        subscribe((_, e) => received.TrySetResult(e));
        return received.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    private async Task<MqttService> Connect()
    {
        var service = new MqttService();
        // A new Guid in the client id keeps each service's session apart from the others on the
        // shared broker.
        Assert.True(await service.ConnectToMachineList("127.0.0.1", broker.Port, "app-" + Guid.NewGuid(), Topic, "", "", "None", "", "", "", false, 2000));
        return service;
    }

    [Fact]
    public async Task RetainedDescAddsTheDeviceAndAnEmptyOneDeletesIt()
    {
        await using var device = await broker.Connect();
        // Published retained before the service connects, so the service receives it on
        // subscribing.
        await device.Publish($"{Topic}/Press/Main/Desc", "{\"Timestamp\":\"2024-05-13T10:15:30.123\",\"Online\":\"true\",\"Icon\":\"Gear\",\"PermittedUsers\":\"*\"}", retain: true);

        var service = new MqttService();
        var added = Next<string[]>(h => service.DeviceAdded += h);
        Assert.True(await service.ConnectToMachineList("127.0.0.1", broker.Port, "app-" + Guid.NewGuid(), Topic, "", "", "None", "", "", "", false, 2000));

        // The event carries the device name, the stream name and the description JSON, in that
        // order.
        string[] desc = await added;
        Assert.Equal("Press", desc[0]);
        Assert.Equal("Main", desc[1]);
        Assert.Contains("\"Icon\":\"Gear\"", desc[2]);

        var deleted = Next<DeviceModel>(h => service.DeviceDeleted += h);
        // An empty retained payload removes the retained description, and the service reports the
        // device as deleted.
        await device.Publish($"{Topic}/Press/Main/Desc", "", retain: true);
        DeviceModel gone = await deleted;
        Assert.Equal(("Press", "Main"), (gone.Name, gone.StreamName));

        await service.Disconnect();
    }

    [Fact]
    public async Task DataAndMessagesOfASubscribedDeviceArrive()
    {
        await using var device = await broker.Connect();
        var service = await Connect();
        // Subscribing comes before the publishes, since data and messages here are not retained.
        await service.SubscribeToData("Press", "Main");
        await service.SubscribeToMessages("Press", "Main");

        var data = Next<MqttDataReceivedEventArgs>(h => service.DataReceived += h);
        await device.Publish($"{Topic}/Press/Main/Json/Tx/Data", "{\"Values\":{\"nCounter\":1}}");
        Assert.Contains("nCounter", (await data).Data);

        var message = Next<MessageModel>(h => service.MessageAdded += h);
        await device.Publish($"{Topic}/Press/Main/Messages/4f7c", "{\"Timestamp\":\"2024-05-13T10:15:30\",\"Message\":\"Door open\",\"Type\":\"Warning\",\"sent\":false,\"Acknowledgement\":\"\"}");
        MessageModel arrived = await message;
        // The last segment of the message topic, 4f7c, becomes the message's Guid.
        Assert.Equal(("4f7c", "Door open"), (arrived.Guid, arrived.Message));

        var corrupt = Next<MessageModel>(h => service.MessageAdded += h);
        // Malformed JSON still raises MessageAdded, with the corrupt-message text formatted from
        // the topic and payload; only its start is compared, with the third placeholder left
        // empty.
        await device.Publish($"{Topic}/Press/Main/Messages/5", "{oops");
        Assert.StartsWith(string.Format(Resources.Localization.LocalizationV2.LOCMessagesCorruptMessage, $"{Topic}/Press/Main/Messages/5", "{oops", ""), (await corrupt).Message);

        await service.Disconnect();
    }

    [Fact]
    public async Task SendCommandPublishesTheValueOnTheRxTopic()
    {
        await using var device = await broker.Connect($"{Topic}/Press/Main/Json/Rx/Data");
        var service = await Connect();

        await service.SendCommand("Press", "Main", "stMotor.nSpeed", 1200);

        // The dotted path of the value becomes one key under Values.
        Assert.Equal("{\"Values\":{\"stMotor.nSpeed\":1200}}", await device.WaitFor($"{Topic}/Press/Main/Json/Rx/Data"));
        await service.Disconnect();
    }
}
