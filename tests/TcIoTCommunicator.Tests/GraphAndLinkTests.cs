/*
 * Checks the value graph, the QR preview of a page's link and opening pages from links, by driving
 * the app on the phone host against the shared test broker. Every test first has a broker peer
 * publish a retained description and data snapshot through Device, then launches the phone with
 * the broker's port and reaches a page either through OpenDataTab or through a link. Commands run
 * and UI state is read on the main thread via Host.RunOnMain, while Phone.Until polls until a
 * condition holds. The Stack property turns the navigation stack into a short string, so a test
 * can compare where navigation ended with one equality.
 */
using CommunityToolkit.Maui.Core.Primitives;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Maui;
using PhoneHost;
using QRCoder;
using TcIoTCommunicator.Resources.Localization;
using TcIoTCommunicator.Views;

using static TcIoTCommunicator.Tests.Phone;

namespace TcIoTCommunicator.Tests;

/// <summary>
/// The graph of selected values, the QR preview of a page's link, and opening the app with such a
/// link.
/// </summary>
[Collection("broker")]
public class GraphAndLinkTests(Broker broker)
{
    /// <summary>
    /// Description with Online "true" and PermittedUsers "*"; the tests expect a device described
    /// this way to show up in the device list.
    /// </summary>
    private const string Desc = "{\"Timestamp\":\"2024-05-13T10:15:30.123\",\"Online\":\"true\",\"Icon\":\"Gear\",\"PermittedUsers\":\"*\"}";
    /// <summary>
    /// Three levels of data: nCount at the top, stMotor.nSpeed, and stMotor.stAxis.fPosition. The
    /// link tests expect a data=stMotor-stAxis link to open two nested pages, and monitoring=nCount
    /// to plot the single value 7.
    /// </summary>
    private const string Nested = "{\"Values\":{\"nCount\":7,\"stMotor\":{\"nSpeed\":1500,\"stAxis\":{\"fPosition\":12.5}}}}";


    /// <summary>
    /// Returns null while the page has no row of that name, which lets the Until conditions wait
    /// for a page to be filled.
    /// </summary>
    private static DataModel Item(Page page, string name) => ((DataViewModel)page.BindingContext).Data.FirstOrDefault(x => x.Name == name);

    /// <summary>The phone's back stack, e.g. "MainView Device Data:stMotor Graph".</summary>
    private static string Stack => string.Join(" ", Host.Window.Page.Navigation.NavigationStack.Select(p => p switch
    {
        TwincatView => "Device",
        DataView d => "Data:" + ((DataViewModel)d.BindingContext).NestedStructPath,
        GraphView => "Graph",
        _ => p.GetType().Name,
    }));

    /// <summary>
    /// Connects a peer subscribed to the given topics, so that WaitFor can see what the app
    /// publishes there, and publishes the device under Plant/name/Main.
    /// </summary>
    private async Task<Broker.Peer> Device(string name, string data, params string[] subscriptions)
    {
        var device = await broker.Connect(subscriptions);
        // Both messages are retained, so a phone started after this call still receives them when
        // it subscribes.
        await device.Publish($"{Phone.Topic}/{name}/Main/Desc", Desc, retain: true);
        await device.Publish($"{Phone.Topic}/{name}/Main/Json/Tx/Data", data, retain: true);
        return device;
    }

    /// <summary>Taps the device in the list and its data tab; returns the data page once filled.</summary>
    private static async Task<DataView> OpenDataTab(string name)
    {
        // The list is filled from the retained description, so the device may arrive a little
        // after the launch.
        await Phone.Until(() => List.ListTwincat.Any(d => d.Name == name), "the device is not listed");
        await Host.RunOnMain(() => List.DeviceModelTappedCommand.ExecuteAsync(List.ListTwincat.First(d => d.Name == name)));
        // Tapping opens the device page with its messages tab in front.
        await Phone.Until(() => Phone.Top is MessagesView, "the device page is not shown");
        // The second page from the top of the screen is the tabbed device page; selecting its
        // second child shows the data tab.
        await Host.RunOnMain(() => ((TwincatView)Host.OnScreen[^2]).CurrentPage = ((TwincatView)Host.OnScreen[^2]).Children[1]);
        // A count above zero means the retained data snapshot has been parsed into rows.
        await Phone.Until(() => Phone.Top is DataView d && ((DataViewModel)d.BindingContext).Data.Count > 0, "the data tab shows no data");
        return (DataView)Phone.Top;
    }

    /// <summary>The data page's floating QR button.</summary>
    private static Button QrButton(Page page) => page.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Command == ((DataViewModel)page.BindingContext).QrCodeToolbarItemCommand);

    /// <summary>
    /// Opens the QR preview of a data page through its floating button, or of any other page (the
    /// graph) through the toolbar item with the localized generate-QR text, then clicks the
    /// preview's last button, after which the tests expect the link on the clipboard.
    /// </summary>
    private static async Task<QrPreviewPopup> TapQrAndCopy(Page page)
    {
        await Host.RunOnMain(() => (page is DataView ? QrButton(page).Command : page.ToolbarItems.Single(t => t.Text == LocalizationV2.LOCGraphToolbarGenerateQr).Command).Execute(null));
        await Phone.Until(() => OpenPopups.All.OfType<QrPreviewPopup>().Any(), "no QR preview");
        var popup = OpenPopups.All.OfType<QrPreviewPopup>().Single();
        await Host.RunOnMain(() => popup.GetVisualTreeDescendants().OfType<Button>().Last().SendClicked());
        return popup;
    }

    /// <summary>
    /// The graph shows the values chosen in selection mode, takes live values only while it is on
    /// screen, and its link lists those values.
    /// </summary>
    [Fact]
    public async Task SelectedValuesArePlottedLiveWhileTheGraphIsShown()
    {
        // The doubled braces keep a literal {0} through interpolation; it is later filled with
        // Settings.DeviceId and followed by "active" or "heartbeat".
        string communicator = $"{Phone.Topic}/Press/Main/Communicator/{{0}}/";
        // The # subscription lets the device see everything the app publishes under its
        // communicator topic.
        await using var device = await Device("Press", File.ReadAllText("Payloads/p1_plain.json"), $"{Phone.Topic}/Press/Main/Communicator/#");
        // GraphSmooth is on, which the series check below expects as a line smoothness of 1.
        Phone.Start(broker.Port, preferences: ("GraphSmooth", true));
        var data = await OpenDataTab("Press");
        var select = data.ToolbarItems[0];

        // The first toolbar item toggles selection mode: the first execution starts it, two rows
        // are tapped, the icon then shows the play arrow, and the second execution opens the
        // graph.
        await Host.RunOnMain(async () =>
        {
            select.Command.Execute(null);
            await ((DataViewModel)data.BindingContext).DataModelTappedCommand.ExecuteAsync(Item(data, "nCounter"));
            await ((DataViewModel)data.BindingContext).DataModelTappedCommand.ExecuteAsync(Item(data, "fTemperature"));
            Assert.Equal("ic_play_arrow.png", ((FileImageSource)select.IconImageSource).File);
            select.Command.Execute(null);
        });
        await Phone.Until(() => Phone.Top is GraphView, "the graph is not shown");
        var graph = (GraphView)Phone.Top;
        Assert.Equal(string.Format(LocalizationV2.LOCGraphTitle, "Press"), graph.Title);
        var chart = graph.GetVisualTreeDescendants().OfType<CartesianChart>().Single();
        var series = chart.Series.Cast<LineSeries<double>>().ToList();
        // Series follow the order in which the values were selected.
        Assert.Equal(new[] { "nCounter", "fTemperature" }, series.Select(s => s.Name));
        Assert.All(series, s => Assert.Equal(1, s.LineSmoothness));

        // The retained snapshot comes first, then each live message adds a point per value.
        await device.WaitFor(string.Format(communicator, Settings.DeviceId) + "active");
        // The list of what the device received is cleared under its lock, so that what is awaited
        // next is not mixed up with earlier messages.
        lock (device.Received)
            device.Received.Clear();
        await device.Publish($"{Phone.Topic}/Press/Main/Json/Tx/Data", "{\"Values\":{\"nCounter\":43,\"fTemperature\":22.5}}");
        // The second point of the last series shows the live message was plotted after the
        // snapshot point.
        await Phone.Until(() => series[1].Values.Count() == 2, "the live value is not plotted");
        // Worked values: the snapshot from p1_plain.json gives the first points 42 and 21.537, and
        // the live message adds 43 and 22.5.
        Assert.Equal(new[] { 42d, 43d }, series[0].Values);
        Assert.Equal(new[] { 21.537, 22.5 }, series[1].Values);
        // While the graph is shown the app keeps publishing a heartbeat on its communicator topic.
        await device.WaitFor(string.Format(communicator, Settings.DeviceId) + "heartbeat");

        // Zooming shows the reset button, which unzooms; reloading starts the lines afresh.
        var reset = graph.GetVisualTreeDescendants().OfType<Button>().Single();
        // Setting a lower x limit counts as zoomed and makes the single button on the graph, the
        // reset button, visible.
        await Host.RunOnMain(() => chart.XAxes.First().MinLimit = 1);
        Assert.True(reset.IsVisible);
        await Host.RunOnMain(() => reset.Command.Execute(null));
        Assert.False(reset.IsVisible);
        Assert.Null(chart.XAxes.First().MinLimit);
        // The second toolbar item reloads, emptying every series.
        await Host.RunOnMain(() => graph.ToolbarItems[1].Command.Execute(null));
        Assert.All(chart.Series, s => Assert.Empty(((LineSeries<double>)s).Values));

        var popup = await TapQrAndCopy(graph);
        // The query follows the path after "&" rather than "?"; monitoring lists each plotted
        // value as name?label, joined by "~".
        Assert.Equal("tciotcommunicator://v1/navigate&device=Press&monitoring=nCounter?Counter~fTemperature?Temperature", Host.Clipboard.Text);
        await Host.RunOnMain(popup.Close);

        // Back on the data page the graph takes no more values.
        var plotted = chart.Series.Cast<LineSeries<double>>().First().Values;
        lock (device.Received)
            device.Received.Clear();
        // Leaving the graph should make the app announce "active" again, which is awaited before
        // publishing 44.
        Host.Back();
        await Phone.Until(() => Phone.Top == data, "the data page is not back");
        await device.WaitFor(string.Format(communicator, Settings.DeviceId) + "active");
        await device.Publish($"{Phone.Topic}/Press/Main/Json/Tx/Data", "{\"Values\":{\"nCounter\":44}}");
        // Integer values arrive as long, so 44L is compared and not 44.
        await Phone.Until(() => Equals(Item(data, "nCounter").Value, 44L), "the data page is not updated");
        Assert.Empty(plotted);
    }

    [Fact]
    public async Task TheQrPreviewOfANestedDataPageSharesItsImageAndCopiesItsLink()
    {
        const string link = "tciotcommunicator://v1/navigate&device=Line%201&data=stMotor-stAxis";
        await using var device = await Device("Line 1", Nested);
        Phone.Start(broker.Port);
        var data = await OpenDataTab("Line 1");
        await Host.RunOnMain(() => ((DataViewModel)data.BindingContext).DataModelTappedCommand.ExecuteAsync(Item(data, "stMotor")));
        // The new page must differ from the first data page and contain stAxis, which only the
        // stMotor page has.
        await Phone.Until(() => Phone.Top is DataView d && d != data && Item(d, "stAxis") != null, "the nested page is not shown");
        await Host.RunOnMain(() => ((DataViewModel)Phone.Top.BindingContext).DataModelTappedCommand.ExecuteAsync(Item(Phone.Top, "stAxis")));
        // The stack names each data page by its dotted path, so the second nested page reads
        // stMotor.stAxis.
        await Phone.Until(() => Stack == "MainView Device Data:stMotor Data:stMotor.stAxis", "the nested page is not shown");

        // Swiping the QR button left and up moves it to the top left corner.
        var button = QrButton(Phone.Top);
        await Host.RunOnMain(() =>
        {
            // Each direction fires its own swipe recognizer on the button; left and then up should
            // pin it to the start of both axes.
            foreach (var direction in new[] { SwipeDirection.Left, SwipeDirection.Up })
                button.GestureRecognizers.OfType<SwipeGestureRecognizer>().Single(s => s.Direction == direction).SendSwiped(button, direction);
        });
        Assert.Equal((LayoutAlignment.Start, LayoutAlignment.Start), (button.HorizontalOptions.Alignment, button.VerticalOptions.Alignment));

        var popup = await TapQrAndCopy(Phone.Top);
        // After the link is copied, the preview's first button shares the QR image as qrcode.png
        // in the cache directory, which the host logs as a SHARE line.
        await Host.RunOnMain(() => popup.GetVisualTreeDescendants().OfType<Button>().First().SendClicked());
        string png = Path.Combine(Host.FileSystem.CacheDirectory, "qrcode.png");
        Assert.Contains($"SHARE \"{LocalizationV2.LOCQrCodeExportTitle}\": file {png}", Host.Lines);
        // The shared PNG must be byte-equal to a QRCoder image of the link made with the default
        // error correction and 20 pixels per module, so the image encodes exactly the link.
        Assert.Equal(new PngByteQRCode(new QRCodeGenerator().CreateQrCode(link, QRCodeGenerator.ECCLevel.Default)).GetGraphic(20), File.ReadAllBytes(png));
        Assert.Equal(link, Host.Clipboard.Text);
        await Phone.UntilToast(LocalizationV2.LOCQrCodeUrlCopied);
        await Host.RunOnMain(popup.Close);
    }

    /// <summary>
    /// The link is opened right after the launch, before the device is connected; each page should
    /// open once the device arrives. Monitoring with or without a "?label" both lead to the graph.
    /// </summary>
    [Theory]
    [InlineData("device=Line%201", "MainView Device")]
    [InlineData("device=Line%201&data=stMotor-stAxis", "MainView Device Data:stMotor Data:stMotor.stAxis")]
    [InlineData("device=Line%201&monitoring=nCount?Count", "MainView Device Graph")]
    [InlineData("device=Line%201&monitoring=nCount", "MainView Device Graph")]
    public async Task ALinkTheAppIsStartedWithOpensItsPageOnceConnected(string query, string stack)
    {
        await using var device = await Device("Line 1", Nested);
        Phone.Start(broker.Port);
        Host.OpenLink("tciotcommunicator://v1/navigate&" + query);

        await Phone.Until(() => Stack == stack, $"not opened: {stack}");
        // A graph link plots one series, and the 7 of nCount from the retained snapshot should be
        // its only point.
        if (Phone.Top is GraphView graph)
            await Phone.Until(() => graph.GetVisualTreeDescendants().OfType<CartesianChart>().Single().Series.Single().Values.Cast<double>().SequenceEqual([7d]), "the graph does not plot the value");
        else
            await Phone.Until(() => Phone.Top is DataView d && Item(d, stack.EndsWith("stAxis") ? "fPosition" : "nCount") != null, "the data is not shown");
    }

    /// <summary>
    /// A device link received after the device is already listed opens its page with the data tab
    /// on top.
    /// </summary>
    [Fact]
    public async Task ADeviceLinkWhileConnectedOpensTheListedDeviceAtOnce()
    {
        await using var device = await Device("Line 1", Nested);
        Phone.Start(broker.Port);
        await Phone.Until(() => List.ListTwincat.Any(d => d.Name == "Line 1"), "the device is not listed");

        Host.OpenLink("tciotcommunicator://v1/navigate&device=Line%201");

        await Phone.Until(() => Stack == "MainView Device" && Phone.Top is DataView, "the device page is not opened");
    }
}
