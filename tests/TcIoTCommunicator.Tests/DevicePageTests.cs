/*
 * End-to-end tests of a device's page. In each test a broker peer plays the device: it publishes a
 * retained Desc and data or messages under the device's base topic, and the page is then opened by
 * tapping the device in the list, as a user would. The static DevicePage helpers start the phone,
 * switch tabs, build a list row from the page's own item template, and read or tap that row, with
 * UI work run through Host.RunOnMain. DataTabTests covers values, live updates, writes and
 * reconnects. MessagesTabTests covers ordering, filtering, acknowledgement, deletion, reconnects
 * and released handlers. Updates arrive asynchronously, so checks wait through Phone.Until.
 */
using System.Collections.Specialized;
using System.Reflection;
using CommunityToolkit.Maui.Core.Primitives;
using Newtonsoft.Json.Linq;
using PhoneHost;
using TcIoTCommunicator.Resources.Localization;
using TcIoTCommunicator.Views;

namespace TcIoTCommunicator.Tests;

/// <summary>
/// Opens a device's page the way the user does (tap in the device list) and reads what its tabs show.
/// </summary>
public static class DevicePage
{
    /// <summary>
    /// Root topic of a device: Phone.Topic, then the device name, then Main. For example, Oven
    /// gives {Topic}/Oven/Main, and every device topic in these tests hangs below it.
    /// </summary>
    public static string Base(string device) => $"{Phone.Topic}/{device}/Main";

    /// <summary>Starts the app, waits for the device in the list and taps it; the messages tab shows.</summary>
    public static async Task<TwincatView> Open(int port, string device, params (string, object)[] preferences)
    {
        // The given preferences are applied at start, so settings such as DisplayBooleansAsSwitch
        // hold before the page is built.
        Phone.Start(port, false, preferences);
        // The device appears in the list only after its retained Desc arrives, so the tap has to
        // wait for it.
        await Phone.Until(() => Phone.List.ListTwincat.Any(d => d.Name == device), "the device is not listed");
        // Executes the list's tap command on the main thread with the listed device model.
        await Host.RunOnMain(() => Phone.List.DeviceModelTappedCommand.ExecuteAsync(Phone.List.ListTwincat.First(d => d.Name == device)));
        // The page opens on its first child, the messages view.
        await Phone.Until(() => Phone.Top is MessagesView, "the device page is not shown");
        // Single fails if more than one device page is on screen.
        return await Host.RunOnMain(() => Host.OnScreen.OfType<TwincatView>().Single());
    }

    public static async Task<DataViewModel> DataTab(TwincatView page)
    {
        // Selecting child 1 shows the data tab. The tests expect it to receive data only while it
        // is shown.
        await Host.RunOnMain(() => page.CurrentPage = page.Children[1]);
        // Returns the view model at once; callers wait for its Data themselves.
        return (DataViewModel)page.Children[1].BindingContext;
    }

    /// <summary>The list row the page's template builds for an item.</summary>
    public static View Row(Page page, object item) => Host.RunOnMain(() =>
    {
        // Builds the row outside the list, so one item can be read without scrolling. The page
        // must contain exactly one CollectionView.
        var list = page.GetVisualTreeDescendants().OfType<CollectionView>().Single();
        // A DataTemplateSelector chooses a template per item, so the row matches what the list
        // would create for this item.
        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
        var row = (View)template.CreateContent();
        // Binding the item fills the row's texts and visibilities just as inside the list.
        row.BindingContext = item;
        return row;
    }).GetAwaiter().GetResult();

    /// <summary>
    /// Looks the item up by Name in the page's DataViewModel; First throws if it is not listed.
    /// </summary>
    public static View Row(DataView page, string name) => Row(page, ((DataViewModel)page.BindingContext).Data.First(d => d.Name == name));

    /// <summary>The texts of the row's labels that are visible.</summary>
    public static string Shown(Element row) => string.Join(" | ", row.GetVisualTreeDescendants().OfType<Label>().Where(l => Visible(l, row) && !string.IsNullOrEmpty(l.Text)).Select(l => l.Text));

    public static bool Visible(Element element, Element top)
    {
        // Walks up the parents and stops after top, so visibility above the row is ignored. Any
        // invisible VisualElement on the way makes the element count as hidden.
        for (; element != null; element = element == top ? null : element.Parent)
            if (element is VisualElement v && !v.IsVisible)
                return false;
        return true;
    }

    /// <summary>A tap on the row (its TouchBehavior's recognizer).</summary>
    public static Task Tap(View row) => Host.RunOnMain(() =>
    {
        // Takes the first TapGestureRecognizer found on the row or its descendants and runs its
        // command with its parameter, as a tap would.
        var tap = row.GetVisualTreeDescendants().OfType<View>().SelectMany(v => v.GestureRecognizers).OfType<TapGestureRecognizer>().First();
        tap.Command.Execute(tap.CommandParameter);
    });

    /// <summary>Types into the open prompt popup and taps OK.</summary>
    public static async Task AnswerPrompt(string text)
    {
        // The popup opens asynchronously after the tap, so the test waits for it before typing.
        await Phone.Until(() => OpenPopups.All.OfType<PromptPopup>().Any(), "no prompt popup");
        await Host.RunOnMain(() =>
        {
            var popup = OpenPopups.All.OfType<PromptPopup>().Single();
            // Fills the entry found by its x:Name, then clicks OK, as a user typing and confirming
            // would.
            popup.FindByName<Entry>("promptEntry").Text = text;
            popup.FindByName<Button>("okButton").SendClicked();
        });
    }
}

/// <summary>
/// The shared Broker comes in through the constructor from the broker collection.
/// </summary>
[Collection("broker")]
public class DataTabTests(Broker broker)
{
    /// <summary>
    /// Reads an example payload by file name from the Payloads folder beside the test assembly.
    /// </summary>
    private static string P(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Payloads", name));

    /// <summary>
    /// The device peer listens on the Communicator topics and on Rx data, where the phone writes to
    /// the device. It then publishes Desc and Tx data as retained messages, so the phone receives
    /// both whenever it subscribes.
    /// </summary>
    private async Task<Broker.Peer> Device(string name, string data)
    {
        var device = await broker.Connect($"{DevicePage.Base(name)}/Communicator/#", $"{DevicePage.Base(name)}/Json/Rx/Data");
        await device.Publish($"{DevicePage.Base(name)}/Desc", Phone.Desc, retain: true);
        await device.Publish($"{DevicePage.Base(name)}/Json/Tx/Data", data, retain: true);
        return device;
    }

    [Fact]
    public async Task TheDataTabListsTheValuesWhileShownAndLetsGoWhenLeft()
    {
        await using var device = await Device("Oven", P("p1_plain.json"));
        var page = await DevicePage.Open(broker.Port, "Oven");

        var data = await DevicePage.DataTab(page);
        // The phone reports itself as active for this device once the data tab is shown; the test
        // waits for 1 before checking rows.
        await device.WaitFor($"{DevicePage.Base("Oven")}/Communicator/{Settings.DeviceId}/active", p => p == "1");
        // p1_plain holds five values; rows are read only once all of them are listed.
        await Phone.Until(() => data.Data.Count == 5, "the values are not listed");
        var view = (DataView)page.Children[1];
        // 21.537 is shown rounded to one decimal, followed by the unit and the range.
        Assert.Equal("Temperature | 21.5 | °C | 0 | 50", DevicePage.Shown(DevicePage.Row(view, "fTemperature")));
        // A read-only value shows a lock before its value.
        Assert.Equal("Counter | 🔒 | 42", DevicePage.Shown(DevicePage.Row(view, "nCounter")));
        // An array row joins its items with commas.
        Assert.Equal("aRecipes | Recipe A, Recipe B", DevicePage.Shown(DevicePage.Row(view, "aRecipes")));
        // Two heartbeats must reach the device while the tab is shown. Received is read under its
        // lock because the peer can add to it while the test reads.
        await Phone.Until(() => { lock (device.Received) return device.Received.Count(m => m.Topic.EndsWith("/heartbeat")) >= 2; }, "no second heartbeat");

        await device.Publish($"{DevicePage.Base("Oven")}/Json/Tx/Data", "{\"Values\":{\"fTemperature\":61.27}}");
        // Data[1] is fTemperature, in the order of the payload.
        await Phone.Until(() => Equals(data.Data[1].Value, 61.27), "the live update is not shown");
        // After a live change the row gains the ❗ marker and shows 61.27 as 61.3.
        Assert.Equal("Temperature | ❗ | 61.3 | °C | 0 | 50", DevicePage.Shown(DevicePage.Row(view, "fTemperature")));

        // Left for the messages tab: a later value no longer arrives (a message published after it does).
        await Host.RunOnMain(() => page.CurrentPage = page.Children[0]);
        await device.Publish($"{DevicePage.Base("Oven")}/Json/Tx/Data", "{\"Values\":{\"fTemperature\":5.0}}");
        await device.Publish($"{DevicePage.Base("Oven")}/Messages/7", "{\"Timestamp\":\"2024-05-13T10:00:00\",\"Message\":\"Door open\",\"Type\":\"Info\"}", retain: true);
        // Once this later message is listed, the earlier value has had time to arrive, so the
        // unchanged 61.27 shows the tab no longer receives data.
        await Phone.Until(() => ((MessagesViewModel)page.Children[0].BindingContext).FilteredMessages.Count == 1, "the message is not listed");
        Assert.Equal(61.27, data.Data[1].Value);
    }

    [Fact]
    public async Task LiveUpdatesForceUpdateAndDeletedChangeTheList()
    {
        await using var device = await Device("Mill", P("p1_plain.json"));
        var data = await DevicePage.DataTab(await DevicePage.Open(broker.Port, "Mill"));
        await Phone.Until(() => data.Data.Count == 5, "the values are not listed");
        // Kept so the test can check that the forced update replaces the row object instead of
        // editing it.
        var counter = data.Data[0];

        // Not retained: values only, the display name stays.
        await device.Publish($"{DevicePage.Base("Mill")}/Json/Tx/Data", "{\"Values\":{\"sStatus\":\"Idle\"},\"MetaData\":{\"sStatus\":{\"iot.DisplayName\":\"State\"}}}");
        await Phone.Until(() => Equals(data.Data[3].Value, "Idle"), "the update is not shown");
        // The metadata in this update does not rename the value; it keeps the display name Status.
        Assert.Equal("Status", data.Data[3].DisplayName);

        // This payload forces an update, deletes sStatus and adds xUnknown, so the list is rebuilt
        // in the payload's order.
        await device.Publish($"{DevicePage.Base("Mill")}/Json/Tx/Data", P("p4_delete_force.json"), retain: true);
        await Phone.Until(() => data.Data.Last().Name == "xUnknown", "the new value is not listed");
        Assert.Equal(["nCounter", "fTemperature", "bPumpOn", "aRecipes", "xUnknown"], data.Data.Select(d => d.Name));
        Assert.NotSame(counter, data.Data[0]);
        // The rebuilt counter row carries the new value 43.
        Assert.Equal(43L, Convert.ToInt64(data.Data[0].Value));

        // -1 and 0 have the same hash code; the change between them is still shown.
        foreach (long n in new[] { -1L, 0L })
        {
            // The doubled braces produce literal JSON braces, so n = -1 gives
            // {"Values":{"nCounter":-1}}.
            await device.Publish($"{DevicePage.Base("Mill")}/Json/Tx/Data", $"{{\"Values\":{{\"nCounter\":{n}}}}}");
            // Equals compares the boxed value with the boxed long n, so the value must arrive as a
            // long to match.
            await Phone.Until(() => Equals(data.Data[0].Value, n), $"{n} is not shown");
        }
    }

    [Fact]
    public async Task TappingValuesWritesThemAndShowsWhatTheDeviceAnswers()
    {
        // Gives aRecipes a display name and the read-only flag before the device publishes the
        // payload.
        var p1 = JObject.Parse(P("p1_plain.json"));
        p1["MetaData"]["aRecipes"] = new JObject { ["iot.DisplayName"] = "Recipes", ["iot.ReadOnly"] = "true" };
        await using var device = await Device("Press", p1.ToString());
        string rx = $"{DevicePage.Base("Press")}/Json/Rx/Data";
        // Booleans are shown as text rather than switches, so tapping a boolean row opens a
        // TRUE/FALSE action sheet.
        var page = await DevicePage.Open(broker.Port, "Press", ("DisplayBooleansAsSwitch", false));
        var data = await DevicePage.DataTab(page);
        await Phone.Until(() => data.Data.Count == 5, "the values are not listed");
        var view = (DataView)page.Children[1];

        // Queues the answer for the action sheet the tap opens.
        Host.Answers.Enqueue("FALSE");
        await DevicePage.Tap(DevicePage.Row(view, "bPumpOn"));
        // The write goes to Json/Rx/Data as a Values object holding only the changed name.
        await device.WaitFor(rx, p => p == "{\"Values\":{\"bPumpOn\":false}}");
        await Phone.UntilToast(LocalizationV2.LOCDataListCommandSent);
        // The sheet is titled with the display name Pump and offers TRUE, FALSE and Cancel.
        Assert.True(Host.Lines.Contains("ACTION SHEET Pump [TRUE, FALSE, Cancel]"), "no TRUE/FALSE sheet");

        await DevicePage.Tap(DevicePage.Row(view, "fTemperature"));
        await DevicePage.AnswerPrompt("30.5");
        await device.WaitFor(rx, p => p == "{\"Values\":{\"fTemperature\":30.5}}");

        await DevicePage.Tap(DevicePage.Row(view, "sStatus"));
        await DevicePage.AnswerPrompt("Stopped");
        await device.WaitFor(rx, p => p == "{\"Values\":{\"sStatus\":\"Stopped\"}}");

        // The page shows a written value once the device sends it.
        Assert.Equal(21.537, data.Data[1].Value);
        // Until the device publishes, fTemperature still holds 21.537: writing alone does not
        // change the listed value.
        await device.Publish($"{DevicePage.Base("Press")}/Json/Tx/Data", "{\"Values\":{\"fTemperature\":30.5,\"bPumpOn\":false,\"sStatus\":\"Stopped\"}}");
        await Phone.Until(() => Equals(data.Data[1].Value, 30.5) && Equals(data.Data[2].Value, false) && Equals(data.Data[3].Value, "Stopped"), "the answer is not shown");

        // Read-only values and arrays (read-only too) are only shown.
        await DevicePage.Tap(DevicePage.Row(view, "nCounter"));
        // Each of these taps opens an alert with the display name, the shown text and an OK
        // button.
        await DevicePage.Tap(DevicePage.Row(view, "aRecipes"));
        await Phone.UntilPrinted($"ALERT Counter: 42  [{LocalizationV2.LOCOkButton}]");
        await Phone.UntilPrinted($"ALERT Recipes: Recipe A, Recipe B [{LocalizationV2.LOCOkButton}]");
    }

    [Fact]
    public async Task TappingANestedStructOpensItsDataPageThatWritesItsFullPath()
    {
        await using var device = await Device("Drive", P("p3_nested.json"));
        var page = await DevicePage.Open(broker.Port, "Drive");
        var data = await DevicePage.DataTab(page);
        // p3_nested has two top-level rows, one of them the stMotor struct.
        await Phone.Until(() => data.Data.Count == 2, "the values are not listed");

        // Tapping the struct row pushes a new data page titled with the struct's display name.
        await DevicePage.Tap(DevicePage.Row((DataView)page.Children[1], "stMotor"));
        // The struct page counts as ready once its view model lists all four members.
        await Phone.Until(() => Phone.Top is DataView { Title: "Main motor" } nested && ((DataViewModel)nested.BindingContext).Data.Count == 4, "the struct's page is not shown");
        var motor = await Host.RunOnMain(() => (DataView)Phone.Top);
        Assert.Equal("Speed | 1500 | rpm | 0 | 3000", DevicePage.Shown(DevicePage.Row(motor, "nSpeed")));

        await DevicePage.Tap(DevicePage.Row(motor, "nSpeed"));
        await DevicePage.AnswerPrompt("1200.7");
        // The nested write uses the full path stMotor.nSpeed, and the typed 1200.7 is sent as
        // 1200.
        await device.WaitFor($"{DevicePage.Base("Drive")}/Json/Rx/Data", p => p == "{\"Values\":{\"stMotor.nSpeed\":1200}}");
    }

    [Fact]
    public async Task AfterATabSwitchTheDataTabStillFollowsTheConnection()
    {
        // Runs its own broker on a free port because this test stops and restarts it.
        int port = Broker.FreePort();
        var own = new Broker(port);
        try
        {
            string data1 = "{\"Values\":{\"nLevel\":1},\"MetaData\":{\"nLevel\":{\"iot.DisplayName\":\"Level\"}}}";
            // The publishing peer is disposed before the page opens; its retained messages stay on
            // the broker.
            await using (var device = await own.Connect())
            {
                await device.Publish($"{DevicePage.Base("Tank")}/Desc", Phone.Desc, retain: true);
                await device.Publish($"{DevicePage.Base("Tank")}/Json/Tx/Data", data1, retain: true);
            }
            var page = await DevicePage.Open(port, "Tank");
            var data = await DevicePage.DataTab(page);
            await Phone.Until(() => data.Data.Count == 1, "the value is not listed");
            // Leaves the data tab and shows it again before the outage, so the rest of the test
            // checks a tab that was shown a second time.
            await Host.RunOnMain(() => page.CurrentPage = page.Children[0]);
            await Host.RunOnMain(() => page.CurrentPage = page.Children[1]);

            // Stopping the broker must make the data tab show the disconnected state.
            own.Dispose();
            // Set to null so the finally block disposes nothing while no broker is running.
            own = null;
            await Phone.Until(() => data.IsDisconnected, "the disconnected banner is not shown");
            own = new Broker(port);
            // The reconnect wait gets a longer limit than the default.
            await Phone.Until(() => !data.IsDisconnected, "still disconnected", 30);
            await using var again = await own.Connect();
            await again.Publish($"{DevicePage.Base("Tank")}/Json/Tx/Data", "{\"Values\":{\"nLevel\":2}}", retain: true);
            // A value published after the reconnect arrives only if the tab subscribed again.
            await Phone.Until(() => Convert.ToInt64(data.Data[0].Value) == 2, "the data is not subscribed again");

            // Down while shown, back while the messages tab is shown: the data tab, shown again,
            // no longer shows the connection as down.
            own.Dispose();
            own = null;
            await Phone.Until(() => data.IsDisconnected, "the disconnected banner is not shown");
            await Host.RunOnMain(() => page.CurrentPage = page.Children[0]);
            own = new Broker(port);
            // The list's connection state is checked here because the data tab is hidden at this
            // point.
            await Phone.Until(() => !Phone.List.IsDisconnected, "still disconnected", 30);
            await Host.RunOnMain(() => page.CurrentPage = page.Children[1]);
            // Checked right after the tab is shown again, with no wait.
            Assert.False(data.IsDisconnected || data.IsBusy, "the data tab still shows the connection as down");
        }
        finally
        {
            // Disposes whichever broker is running if the test fails partway through.
            own?.Dispose();
        }
    }
}

[Collection("broker")]
public class MessagesTabTests(Broker broker)
{
    /// <summary>
    /// Builds one message JSON for the given time of day. ack defaults to None, and sent is true in
    /// every message.
    /// </summary>
    private static string Message(string time, string text, string type, string ack = "None") =>
        $"{{\"Timestamp\":\"2024-05-13T{time}\",\"Message\":\"{text}\",\"Type\":\"{type}\",\"Acknowledgement\":\"{ack}\",\"sent\":true}}";

    private async Task<Broker.Peer> Device(string name)
    {
        // Subscribes to everything under the device, so the peer sees the acknowledgements and
        // deletions the phone publishes on message topics.
        var device = await broker.Connect($"{DevicePage.Base(name)}/#");
        await device.Publish($"{DevicePage.Base(name)}/Desc", Phone.Desc, retain: true);
        // Three retained messages published out of time order: 08:00, 09:00, then 07:00.
        await device.Publish($"{DevicePage.Base(name)}/Messages/a1", Message("08:00:00", "Oil low", "Warning"), retain: true);
        await device.Publish($"{DevicePage.Base(name)}/Messages/a2", Message("09:00:00", "Motor stopped", "Critical"), retain: true);
        await device.Publish($"{DevicePage.Base(name)}/Messages/a3", Message("07:00:00", "Hello", "Custom", "Max"), retain: true);
        return device;
    }

    /// <summary>
    /// Child 0 of the device page is the messages tab.
    /// </summary>
    private static MessagesViewModel Vm(TwincatView page) => (MessagesViewModel)page.Children[0].BindingContext;

    /// <summary>Shows the tab and waits until its Appearing and Disappearing commands have run.</summary>
    private static async Task Show(TwincatView page, int tab)
    {
        await Host.RunOnMain(() => page.CurrentPage = page.Children[tab]);
        // Tab switches run async commands; waiting until neither is running keeps the next step
        // from overlapping them.
        await Phone.Until(() => !Vm(page).PageAppearingCommand.IsRunning && !Vm(page).PageDisappearingCommand.IsRunning, "the tab did not settle");
    }

    [Fact]
    public async Task TheMessagesTabListsTheMessagesNewestFirstAndResetsTheUnreadCount()
    {
        await using var device = await Device("Saw");
        Phone.Start(broker.Port);
        // The retained unread count sets the device's badge in the list before the page is opened.
        await device.Publish($"{DevicePage.Base("Saw")}/Communicator/{Settings.DeviceId}/unreadMessages", "2", retain: true);
        await Phone.Until(() => Phone.List.ListTwincat.FirstOrDefault(d => d.Name == "Saw")?.UnreadAlarms == 2, "no unread count");

        var page = await DevicePage.Open(broker.Port, "Saw");
        var vm = Vm(page);
        await Phone.Until(() => vm.FilteredMessages.Count == 3, "the messages are not listed");
        // Sorted newest first: 09:00, then 08:00, then 07:00.
        Assert.Equal(["Motor stopped", "Oil low", "Hello"], vm.FilteredMessages.Select(m => m.Message));
        // Each row's icon follows the message type: Critical, then Warning, then Custom.
        var icons = vm.FilteredMessages.Select(m => ((FileImageSource)DevicePage.Row(page.Children[0], m).GetVisualTreeDescendants().OfType<Image>().Single().Source).File);
        Assert.Equal(["ic_exclamation_octagon_fill.png", "ic_exclamation_triangle_fill.png", "ic_question_circle_fill.png"], icons);
        // Without the EnableMessageFilter preference the type filter stays hidden.
        Assert.False(await Host.RunOnMain(() => DevicePage.Visible(page.Children[0].GetVisualTreeDescendants().OfType<CheckBox>().First(), page)), "the filter is shown");

        // Opening the tab publishes 0 as the unread count, and the list's badge then follows.
        await device.WaitFor($"{DevicePage.Base("Saw")}/Communicator/{Settings.DeviceId}/unreadMessages", p => p == "0");
        await Phone.Until(() => Phone.List.ListTwincat.First(d => d.Name == "Saw").UnreadAlarms == 0, "the unread count is not reset");
    }

    [Fact]
    public async Task WithTheFilterSettingTappingATypeHidesItsMessages()
    {
        await using var device = await Device("Lathe");
        // With EnableMessageFilter set, the type filter row is shown.
        var page = await DevicePage.Open(broker.Port, "Lathe", ("EnableMessageFilter", true));
        var vm = Vm(page);
        await Phone.Until(() => vm.FilteredMessages.Count == 3, "the messages are not listed");

        var warning = await Host.RunOnMain(() => page.Children[0].GetVisualTreeDescendants().OfType<Label>().First(l => l.Text == LocalizationV2.LOCMessagesWarning));
        Assert.True(await Host.RunOnMain(() => DevicePage.Visible(warning, page)), "the filter is not shown");
        // Tapping the Warning label hides the one Warning message; the next line checks the result
        // without waiting.
        await DevicePage.Tap(warning);
        Assert.Equal(["Motor stopped", "Hello"], vm.FilteredMessages.Select(m => m.Message));
    }

    [Fact]
    public async Task TappingAMessageAcknowledgesIt()
    {
        await using var device = await Device("Kiln");
        var page = await DevicePage.Open(broker.Port, "Kiln");
        var vm = Vm(page);
        await Phone.Until(() => vm.FilteredMessages.Count == 3, "the messages are not listed");
        var list = await Host.RunOnMain(() => page.Children[0].GetVisualTreeDescendants().OfType<CollectionView>().Single());

        // Queues a yes for the question the selection asks.
        Host.Answers.Enqueue(true);
        // Selecting a row acknowledges it; FilteredMessages[1] is Oil low, on topic a1.
        await Host.RunOnMain(() => list.SelectedItem = vm.FilteredMessages[1]);
        // The phone publishes the message again with its acknowledgement filled in.
        await device.WaitFor($"{DevicePage.Base("Kiln")}/Messages/a1", p => p.Contains("\"Acknowledgement\":\"Anonymous\""));
        await Phone.Until(() => vm.FilteredMessages[1].AcknowledgementLabel.EndsWith(" Anonymous"), "the acknowledgement is not shown");
        // An acknowledged message stays listed.
        Assert.Equal(3, vm.FilteredMessages.Count);
    }

    [Fact]
    public async Task TheSwipeMenuDeletesOneMessageAndDeleteAllAsksFirst()
    {
        await using var device = await Device("Loom");
        var page = await DevicePage.Open(broker.Port, "Loom");
        var vm = Vm(page);
        await Phone.Until(() => vm.FilteredMessages.Count == 3, "the messages are not listed");

        // Delete all, cancelled: nothing goes.
        await Host.RunOnMain(() => page.Children[0].ToolbarItems.Single().Command.Execute(null));
        // The alert text includes the number of messages to delete, here 3.
        await Phone.UntilPrinted($"ALERT {LocalizationV2.LOCDeleteAllTitle}: {string.Format(LocalizationV2.LOCMessagesDeleteAllMessages, 3)}");

        // Queues the answers for the dialogs the swipe item opens: the Delete choice, then a yes.
        Host.Answers.Enqueue(LocalizationV2.LOCDeleteTitle);
        Host.Answers.Enqueue(true);
        // FilteredMessages[0] is the newest message, Motor stopped on topic a2; its swipe item is
        // taken from a row built for it.
        var swipe = DevicePage.Row(page.Children[0], vm.FilteredMessages[0]).GetVisualTreeDescendants().OfType<SwipeView>().Single().RightItems.OfType<SwipeItem>().Single();
        await Host.RunOnMain(() => swipe.Command.Execute(swipe.CommandParameter));
        // Deleting a message publishes an empty payload on that message's topic.
        await device.WaitFor($"{DevicePage.Base("Loom")}/Messages/a2", string.IsNullOrEmpty);
        await Phone.Until(() => vm.FilteredMessages.Count == 2, "the deleted message is still listed");

        Host.Answers.Enqueue(true);
        // This time a yes is queued, so every message goes and each topic is cleared.
        await Host.RunOnMain(() => page.Children[0].ToolbarItems.Single().Command.Execute(null));
        await Phone.Until(() => vm.FilteredMessages.Count == 0, "the messages are still listed");
        await device.WaitFor($"{DevicePage.Base("Loom")}/Messages/a3", string.IsNullOrEmpty);
    }

    [Fact]
    public async Task ShownWhileDisconnectedTheTabListsNewMessagesOnceConnected()
    {
        int port = Broker.FreePort();
        var own = new Broker(port);
        try
        {
            await using (var device = await own.Connect())
                await device.Publish($"{DevicePage.Base("Forge")}/Desc", Phone.Desc, retain: true);
            var page = await DevicePage.Open(port, "Forge");
            var vm = Vm(page);
            // Shows the data tab, so the messages tab is hidden when the broker stops.
            await Show(page, 1);

            // The messages tab is shown while the broker is away, and the broker comes back.
            own.Dispose();
            own = null;
            await Phone.Until(() => Phone.List.IsDisconnected, "the list is still connected");
            // The messages tab is shown during the outage and must show it as disconnected.
            await Show(page, 0);
            Assert.True(vm.IsDisconnected);
            own = new Broker(port);
            await Phone.Until(() => !vm.IsDisconnected, "still disconnected", 30);
            await using var again = await own.Connect();
            // A message published after the reconnect is listed only if the tab subscribed again.
            await again.Publish($"{DevicePage.Base("Forge")}/Messages/b1", Message("10:00:00", "Door open", "Info"), retain: true);
            await Phone.Until(() => vm.FilteredMessages.Count == 1, "the message is not listed");

            // The broker goes away while the tab is shown and comes back while it is hidden.
            own.Dispose();
            own = null;
            await Phone.Until(() => vm.IsDisconnected, "the disconnected banner is not shown");
            await Show(page, 1);
            own = new Broker(port);
            // The tab is hidden now, so the list's state tells when the connection is back.
            await Phone.Until(() => !Phone.List.IsDisconnected, "still disconnected", 30);
            await Show(page, 0);
            Assert.False(vm.IsDisconnected || vm.IsBusy, "the tab still shows the connection as down");
        }
        finally
        {
            own?.Dispose();
        }
    }

    [Fact]
    public async Task ALeftMessagesTabHoldsNoHandlerOfTheConnection()
    {
        await using var device = await Device("Mixer");
        var page = await DevicePage.Open(broker.Port, "Mixer");
        var vm = Vm(page);
        // Reads the private mqttService field of the view model to inspect the handlers the
        // service holds.
        var mqtt = (MqttService)typeof(MessagesViewModel).GetField("mqttService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm);
        // True while any delegate field of MqttService has a handler whose target is this view
        // model.
        bool Hooked() => typeof(MqttService).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(f => f.GetValue(mqtt)).OfType<Delegate>()
            .SelectMany(d => d.GetInvocationList()).Any(h => h.Target == vm);

        // Shown again twice, then back from the background while shown.
        await Show(page, 1);
        await Show(page, 0);
        await Show(page, 1);
        await Show(page, 0);
        // Sends the app to the background; the wait below expects the connection to drop there.
        Host.Sleep();
        await Phone.Until(() => !mqtt.IsConnected, "still connected in the background");
        Host.Resume();
        // After resume the device shows up in the list again, which marks the reconnect.
        await Phone.Until(() => Phone.Listed("Mixer") != null, "the list did not reconnect");
        await Phone.Until(() => vm.FilteredMessages.Count == 3, "the messages are not listed");

        // Back leaves the device page; afterwards no handler of the view model may remain on the
        // service.
        Host.Back();
        await Phone.Until(() => Phone.Top is TwincatListView, "the device page is still shown");
        await Phone.Until(() => !Hooked(), "the left tab still handles the connection's events");
    }

    [Fact]
    public async Task AMessageDeletedRightAfterItArrivedIsNotListed()
    {
        await using var device = await Device("Drill");
        var page = await DevicePage.Open(broker.Port, "Drill");
        var vm = Vm(page);
        await Phone.Until(() => vm.FilteredMessages.Count == 3, "the messages are not listed");

        // a4 arrives and is deleted at once, and a5 follows; once a5 is listed, a4 has been
        // handled.
        await device.Publish($"{DevicePage.Base("Drill")}/Messages/a4", Message("10:00:00", "Short alarm", "Info"), retain: true);
        await device.Publish($"{DevicePage.Base("Drill")}/Messages/a4", "", retain: true);
        await device.Publish($"{DevicePage.Base("Drill")}/Messages/a5", Message("11:00:00", "Later", "Info"), retain: true);
        await Phone.Until(() => vm.FilteredMessages.Any(m => m.Message == "Later"), "the later message is not listed");
        // Newest first, and the deleted a4 is absent.
        Assert.Equal(["Later", "Motor stopped", "Oil low", "Hello"], vm.FilteredMessages.Select(m => m.Message));
    }

    [Fact]
    public async Task AMessageOrDeletionArrivingWhileTheListIsUpdatedIsNotLost()
    {
        await using var device = await Device("Press");
        var page = await DevicePage.Open(broker.Port, "Press");
        var vm = Vm(page);
        await Phone.Until(() => vm.FilteredMessages.Count == 3, "the messages are not listed");

        // A view slow to take the updated list: meanwhile the device sends the next change.
        void Meanwhile(string property, string topic, string payload) => Host.RunOnMain(() =>
        {
            // The handler removes itself first, so it runs once. It publishes the next change on
            // another thread and blocks the main thread for 500 ms, so that change arrives while
            // the view is still taking the update.
            System.ComponentModel.PropertyChangedEventHandler slow = null;
            slow = (s, e) =>
            {
                if (e.PropertyName != property)
                    return;
                vm.PropertyChanged -= slow;
                Task.Run(() => device.Publish(topic, payload, retain: true));
                Thread.Sleep(500);
            };
            vm.PropertyChanged += slow;
        }).GetAwaiter().GetResult();

        // When ListMessages changes for a4, a5 is published in the meantime; both must be listed,
        // 3 + 2 = 5.
        Meanwhile(nameof(vm.ListMessages), $"{DevicePage.Base("Press")}/Messages/a5", Message("11:00:00", "Later", "Info"));
        await device.Publish($"{DevicePage.Base("Press")}/Messages/a4", Message("10:00:00", "Door open", "Info"), retain: true);
        await Phone.Until(() => vm.FilteredMessages.Count == 5, "the message that arrived meanwhile is not listed");

        // Deleting a4 triggers the deletion of a5 while FilteredMessages is being updated; both
        // must go, back to 3.
        Meanwhile(nameof(vm.FilteredMessages), $"{DevicePage.Base("Press")}/Messages/a5", "");
        await device.Publish($"{DevicePage.Base("Press")}/Messages/a4", "", retain: true);
        await Phone.Until(() => vm.FilteredMessages.Count == 3, "the message deleted meanwhile is still listed");
    }

    [Fact]
    public void AfterAResetTheMessageListForwardsTheEditsOfTheItemsItHoldsOnly()
    {
        // Only the Acknowledgement edit matters here; the list forwards such edits as Replace
        // events.
        MessageModel a = new(default, "a", "1"), b = new(default, "b", "2"), c = new(default, "c", "3");
        var list = new ObservableRangeCollectionEx<MessageModel>([a]);
        var replaced = new List<MessageModel>();
        list.CollectionChanged += (s, e) => { if (e.Action == NotifyCollectionChangedAction.Replace) replaced.Add((MessageModel)e.NewItems[0]); };

        // ReplaceRange drops a and holds b and c, then RemoveRange drops c, so only b remains.
        list.ReplaceRange([b, c]);
        list.RemoveRange([c]);
        foreach (var item in new[] { a, b, c })
            item.Acknowledgement = "Max";
        // Only b's edit is forwarded; Distinct lets the event be raised more than once for it.
        Assert.Equal([b], replaced.Distinct());

        // After Clear the list holds nothing, so a later edit of b must raise no event.
        list.Clear();
        replaced.Clear();
        b.Acknowledgement = "Eve";
        Assert.Empty(replaced);
    }
}
