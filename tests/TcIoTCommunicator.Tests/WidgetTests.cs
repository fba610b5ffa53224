/*
 * Drives the app end to end against a test broker. A simulated device publishes a payload file
 * under its own topic, the app starts and opens that device's data tab, and the test takes the
 * view built for one value. Row.Do performs a user action on the UI thread and waits for the exact
 * JSON commands the app publishes on the device's Rx topic. It then writes the device's answer
 * into the kept payload, republishes it whole, and polls until the row's visual tree shows the
 * expected state. Tap, Drag, Pick and Mode find controls by the command they run, and the Shows,
 * Switched, Colored and Icon predicates read the tree.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows.Input;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core.Primitives;
using LiveChartsCore.SkiaSharpView.Maui;
using PhoneHost;
using TcIoTCommunicator.Resources.Localization;
using TcIoTCommunicator.Views;

using static TcIoTCommunicator.Tests.Phone;

namespace TcIoTCommunicator.Tests;

/// <summary>
/// The rows of the data page, from the app's start: a device publishes the example payload, the
/// user opens its data page; the row of each kind shows the device's values, each of its controls
/// publishes what DataModel sends for it, and the row shows the device's answer.
/// </summary>
[Collection("broker")]
public class WidgetTests(Broker broker)
{

    /// <summary>
    /// The device (its own name per test) publishes the payload, with metaData merged into its
    /// MetaData and values into its Values; the app starts, the user opens the device and its data
    /// tab, and the row of the value is made from the list's template as the list would.
    /// </summary>
    private async Task<Row> Open(string payload, string name, string metaData = "{}", string values = "{}")
    {
        // The payload file is read from the Payloads folder next to the test assembly; AsObject
        // requires the root to be a JSON object.
        var json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Payloads", payload))).AsObject();
        // The merges happen before anything is published, so the app only ever sees the adjusted
        // payload.
        Merge(json, "MetaData", metaData);
        Merge(json, "Values", values);
        // The topic contains the value's name, so tests that use different names never share
        // retained messages.
        string topic = $"{Phone.Topic}/Dev{name}/Main";
        // The device peer is connected with the Rx data topic, which is the topic Do later waits
        // on for the app's commands.
        var row = new Row { Device = await broker.Connect($"{topic}/Json/Rx/Data"), Payload = json, Topic = topic };
        // Both the description and the data are retained, so the app, started afterwards, still
        // receives them when it subscribes.
        await row.Device.Publish($"{topic}/Desc", Desc, retain: true);
        await row.Device.Publish($"{topic}/Json/Tx/Data", json.ToJsonString(), retain: true);

        var page = await DevicePage.Open(broker.Port, $"Dev{name}");
        row.Tabs = page;
        row.Page = await DevicePage.DataTab(page);
        // Data arrives asynchronously after the tab opens, so the page's list is polled rather
        // than read once.
        await Phone.Until(() => row.Page.Data.Any(d => d.Name == name), "the value is not on the data page");
        // Single throws if the payload yields more than one value with this name, so each test
        // must pick a unique value.
        row.Item = row.Page.Data.Single(d => d.Name == name);
        // Children[1] is the data tab; Reopen switches back to the same index, and the row view is
        // built from that page's template for this item.
        row.View = DevicePage.Row(page.Children[1], row.Item);
        return row;
    }

    /// <summary>Merges changes ('key':{'member':value}) into a part (MetaData, Values) of the payload.</summary>
    private static void Merge(JsonObject json, string part, string changes)
    {
        // Single quotes become double quotes so JSON can be written inside C# strings. For
        // example, "{'stRgb':{'iot.LightModeChangeable':'true'}}" sets
        // json[part]["stRgb"]["iot.LightModeChangeable"] to "true". The key's object is created if
        // absent, and existing members are overwritten. Each value is deep-cloned because a
        // JsonNode can belong to only one parent.
        foreach (var (key, entry) in JsonNode.Parse(changes.Replace('\'', '"')).AsObject())
            foreach (var (member, value) in entry.AsObject())
                (json[part][key] ??= new JsonObject())[member] = value.DeepClone();
    }

    /// <summary>
    /// Holds one test's device peer, the payload as the device currently has it, and the app
    /// objects the steps act on; disposal removes the retained messages.
    /// </summary>
    private sealed class Row : IAsyncDisposable
    {
        public Broker.Peer Device;
        /// <summary>
        /// The device's current state; Do and Reopen mutate it in place and always republish it
        /// whole, so earlier answers stay in later messages.
        /// </summary>
        public JsonObject Payload;
        public string Topic;
        /// <summary>
        /// The device's tabbed page, whose first two children Reopen switches between.
        /// </summary>
        public TwincatView Tabs;
        public DataViewModel Page;
        public DataModel Item;
        public View View;

        /// <summary>
        /// Does what the user does on the row, waits for each command the app publishes ('path':value),
        /// answers as the device does (the values, or answer, written into its data and the whole
        /// data published again) and waits until the row shows it.
        /// </summary>
        public async Task Do(Action<View> user, Func<View, bool> shows, string[] sent, string answer = null)
        {
            // Clearing under the lock drops messages from earlier steps, so an old identical
            // command cannot satisfy this step's wait.
            lock (Device.Received)
                Device.Received.Clear();
            // The gesture touches UI controls, so it runs on the main thread.
            await Host.RunOnMain(() => user(View));
            // Each command must arrive as its own message and match character for character, so
            // member order and number form matter; for example, 23.0 is not 23.
            foreach (string command in sent)
                await Device.WaitFor($"{Topic}/Json/Rx/Data", p => p == "{\"Values\":{" + command.Replace('\'', '"') + "}}");
            // Without an answer, the device echoes the commands. For example,
            // "'stLight.nLight':40" becomes {"stLight.nLight":40}, and that value is written back.
            foreach (var (path, value) in JsonNode.Parse("{" + (answer ?? string.Join(",", sent)).Replace('\'', '"') + "}").AsObject())
            {
                // A dotted path walks down Values: "stLight.nLight" reaches
                // Payload["Values"]["stLight"] and sets its "nLight" member to 40; every node but
                // the last must already exist.
                var names = path.Split('.');
                names[..^1].Aggregate(Payload["Values"], (node, n) => node[n])[names[^1]] = value.DeepClone();
            }
            // Publishing the whole retained payload is how the device answers; the app sees the
            // change only through this message.
            await Device.Publish($"{Topic}/Json/Tx/Data", Payload.ToJsonString(), retain: true);
            // The UI updates asynchronously after the message, so the predicate is polled; the
            // failure text names the expected change.
            await Phone.Until(() => shows(View), $"the row does not show {answer ?? string.Join(",", sent)}");
        }

        /// <summary>
        /// The device publishes its data with the metadata changed ('key':{'member':value}); the
        /// user leaves the data tab and comes back, so the app takes the retained data whole
        /// again, and the row shows it.
        /// </summary>
        public async Task Reopen(string metaData, Func<View, bool> shows)
        {
            // The metadata change goes into the kept payload, so later steps and disposal
            // republish it too.
            Merge(Payload, "MetaData", metaData);
            await Device.Publish($"{Topic}/Json/Tx/Data", Payload.ToJsonString(), retain: true);
            // The two switches run as separate main-thread calls, leaving for the first tab and
            // returning to the data tab that Open used.
            await Host.RunOnMain(() => Tabs.CurrentPage = Tabs.Children[0]);
            await Host.RunOnMain(() => Tabs.CurrentPage = Tabs.Children[1]);
            await Phone.Until(() => shows(View), $"the row does not show {metaData}");
        }

        /// <summary>
        /// Empty retained payloads replace the retained description and data, so a later test on
        /// the same topic does not start from this test's state; the peer is disposed only after
        /// both are sent.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await Device.Publish($"{Topic}/Desc", "", retain: true);
            await Device.Publish($"{Topic}/Json/Tx/Data", "", retain: true);
            await Device.DisposeAsync();
        }
    }

    /// <summary>
    /// Searches the whole subtree, nested layouts included, for views of the type.
    /// </summary>
    private static IEnumerable<T> All<T>(View view) => view.GetVisualTreeDescendants().OfType<T>();

    /// <summary>
    /// Each text must be on at least one label; order and the number of matching labels do not
    /// matter.
    /// </summary>
    private static Func<View, bool> Shows(params string[] texts) => v => texts.All(t => All<Label>(v).Any(l => l.Text == t));

    /// <summary>The text on this many labels (e.g. the slider's own value label and the device's value).</summary>
    private static Func<View, bool> Shows(int labels, string text) => v => All<Label>(v).Count(l => l.Text == text) == labels;

    /// <summary>
    /// Reads only the first switch in the tree, which is the row's on/off control in these tests.
    /// </summary>
    private static Func<View, bool> Switched(bool on) => v => All<Switch>(v).First().IsToggled == on;

    /// <summary>
    /// Requires exactly one BoxView and compares its colour as hex with the alpha first, for
    /// example "#FFFF0000".
    /// </summary>
    private static Func<View, bool> Colored(string argb) => v => All<BoxView>(v).Single().Color.ToArgbHex(true) == argb;

    /// <summary>
    /// Compares the image's file with the file the constants map the icon name to.
    /// </summary>
    private static Func<View, bool> Icon(string name) => v => All<Image>(v).First().Source is FileImageSource f && f.File == Constants.SupportedDeviceIcons[name];

    /// <summary>Taps the view whose touch runs the command (its tap recognizer, with its parameter).</summary>
    private static void Tap(View row, ICommand command)
    {
        // The recognizer is chosen by command identity, so layout order does not matter; its
        // CommandParameter is passed as a real tap would pass it.
        var tap = All<View>(row).SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>()).First(g => g.Command == command);
        tap.Command.Execute(tap.CommandParameter);
    }

    /// <summary>Drags the slider whose drag end runs the command to the value.</summary>
    private static void Drag(View row, ICommand dragCompleted, double value)
    {
        // The slider is chosen by the behaviour bound to the drag-end command. The start, value
        // change and end run in the order a real drag raises them, so the command sees the new
        // value.
        var slider = All<Slider>(row).First(s => s.Behaviors.OfType<EventToCommandBehavior>().Any(b => b.Command == dragCompleted));
        ((ISlider)slider).DragStarted();
        slider.Value = value;
        ((ISlider)slider).DragCompleted();
    }

    /// <summary>Focuses the picker whose focus loss runs the command, picks and leaves it.</summary>
    private static void Pick<T>(View row, ICommand unfocused, Action<T> pick) where T : View
    {
        // Setting focus true and then false raises the unfocus that the behaviour turns into the
        // command, after the pick has changed the value.
        var picker = All<T>(row).First(p => p.Behaviors.OfType<EventToCommandBehavior>().Any(b => b.Command == unfocused));
        ((IView)picker).IsFocused = true;
        pick(picker);
        ((IView)picker).IsFocused = false;
    }

    /// <summary>Taps the mode line running the command and chooses the mode in the action sheet.</summary>
    private static Action<View> Mode(ICommand command, string mode) => v =>
    {
        // The answer is queued before the tap, so the action sheet the command opens takes this
        // mode from Host.Answers.
        Host.Answers.Enqueue(mode);
        Tap(v, command);
    };

    /// <summary>Opens the colour picker through the command and picks the colour (red unless given) there.</summary>
    private static async Task PickRed(Row row, ICommand openPicker, string[] sent, string answer = null, Color color = null)
    {
        // Opening the picker is not one of the Do steps: the popup must be open before the pick,
        // and this tap publishes nothing.
        await Host.RunOnMain(() => Tap(row.View, openPicker));
        await Phone.Until(() => OpenPopups.All.OfType<ColorPickerPopup>().Any(), "the colour picker is not open");
        await row.Do(_ =>
        {
            var popup = OpenPopups.All.OfType<ColorPickerPopup>().Single();
            // The palette colour is set directly, and the popup's only button confirms it. The row
            // is then expected to show the red box whichever colour was given.
            popup.FindByName<Maui.ColorPicker.ColorPicker>("ColorPalette").PickedColor = color ?? Colors.Red;
            ((IButton)popup.GetVisualTreeDescendants().OfType<Button>().Single()).Clicked();
        }, Colored("#FFFF0000"), sent, answer);
    }

    [Fact]
    public async Task LightingWidget()
    {
        // Each widget test first checks the values from the payload, then runs one Do per control;
        // the steps share the row, so each one starts from the state the previous one left.
        await using var row = await Open("p2_widgets.json", "stLight");
        var light = row.Item;
        Assert.True(Shows("Living room light", "75", "%", "Automatic")(row.View) && Switched(true)(row.View));

        // Two labels must show 40: the slider's own value label and the device's value.
        await row.Do(v => Drag(v, light.LightsWidgetSliderDragCompleteCommand, 40), Shows(2, "40"), ["'stLight.nLight':40"]);
        await row.Do(Mode(light.LightsWidgetModeClickedCommand, "Manual"), Shows("Manual"), ["'stLight.sMode':'Manual'"]);
        // Tapping the row itself, through the page's command, toggles the widget's on state.
        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(false), ["'stLight.bLight':false"]);
    }

    [Fact]
    public async Task PlugWidget()
    {
        await using var row = await Open("p2_widgets.json", "stPlug");
        var plug = row.Item;
        Assert.True(Shows("Coffee machine", "Manual")(row.View) && Switched(false)(row.View));

        await row.Do(Mode(plug.PlugWidgetModeClickedCommand, "Automatic"), Shows("Automatic"), ["'stPlug.sMode':'Automatic'"]);
        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(true), ["'stPlug.bOn':true"]);
    }

    [Fact]
    public async Task VentilationWidget()
    {
        await using var row = await Open("p5_more_widgets.json", "stVent");
        var vent = row.Item;
        Assert.True(Shows("Ventilation", "40", "60", "Auto")(row.View) && Switched(true)(row.View));

        await row.Do(v => Drag(v, vent.VentilationWidgetSliderDragCompleteCommand, 80), Shows(2, "80"), ["'stVent.nValueRequest':80"]);
        await row.Do(Mode(vent.VentilationWidgetModeClickedCommand, "Manual"), Shows("Manual"), ["'stVent.sMode':'Manual'"]);
        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(false), ["'stVent.bOn':false"]);
    }

    [Fact]
    public async Task SimpleBlindsWidget()
    {
        await using var row = await Open("p5_more_widgets.json", "stShade");
        var shade = row.Item;
        // The progress bar is compared with a tolerance of 0.001 because the fractions come from
        // arithmetic on the device's values.
        Func<View, bool> at(double progress) => v => Math.Abs(All<ProgressBar>(v).Single().Progress - progress) < 0.001;
        Assert.True(Shows("Shade")(row.View) && at(0.25)(row.View));

        // Up sends two messages, down cleared first and then up set. The answer, not an echo,
        // supplies the new position that the bar must reflect.
        await row.Do(v => Tap(v, shade.BlindsWidgetPositionUpClickedCommand), at(0.1), ["'stShade.bPositionDown':false", "'stShade.bPositionUp':true"], "'stShade.bPositionUp':true,'stShade.nPositionValue':12");
        await row.Do(v => Tap(v, shade.BlindsWidgetPositionDownClickedCommand), at(0.5), ["'stShade.bPositionUp':false", "'stShade.bPositionDown':true"], "'stShade.bPositionUp':false,'stShade.nPositionValue':60");
    }

    [Fact]
    public async Task ChargingStationWidget()
    {
        await using var row = await Open("p5_more_widgets.json", "stCharger");
        var charger = row.Item;
        Assert.True(Shows("Wallbox", "Charging")(row.View));

        // The commands only set flags; the status text the row shows comes from the device's
        // answer.
        await row.Do(v => Tap(v, charger.ChargingStationWidgetStopCommand), Shows("Stopped"), ["'stCharger.bStopCharging':true"], "'stCharger.sStatus':'Stopped'");
        await row.Do(v => Tap(v, charger.ChargingStationWidgetStartCommand), Shows("Charging"), ["'stCharger.bStartCharging':true"], "'stCharger.sStatus':'Charging'");
        await row.Do(v => Tap(v, charger.ChargingStationWidgetReserveCommand), Shows("Reserved"), ["'stCharger.bReserveCharging':true"], "'stCharger.sStatus':'Reserved'");
    }

    [Fact]
    public async Task EnergyMonitoringWidgetShowsTheMeter()
    {
        await using var row = await Open("p5_more_widgets.json", "stEnergy");
        Assert.True(Shows("Energy meter", "OK")(row.View));

        // Nothing is done and nothing is sent; only the device's change of status must reach the
        // row.
        await row.Do(_ => { }, Shows("Overload"), [], "'stEnergy.sStatus':'Overload'");
    }

    [Fact]
    public async Task RgbwWidget()
    {
        // The metadata makes the mode changeable, so the mode line reacts to the tap.
        await using var row = await Open("p6_all_other_widgets.json", "stRgb", "{'stRgb':{'iot.LightModeChangeable':'true'}}");
        var rgb = row.Item;
        Assert.True(Shows("RGB", "80", "%", "4000", "10", "Auto")(row.View));

        await row.Do(v => Drag(v, rgb.RGBWidgetSliderDragCompleteCommand, 40), Shows("40"), ["'stRgb.nLight':40"]);
        await row.Do(v => Drag(v, rgb.RGBWidgetColorTemperatureSliderDragCompleteCommand, 3000), Shows("3000"), ["'stRgb.nColorTemperature':3000"]);
        await row.Do(v => Drag(v, rgb.RGBWidgetWhiteSliderDragCompleteCommand, 20), Shows("20"), ["'stRgb.nWhite':20"]);
        await row.Do(Mode(rgb.RGBWidgetModeClickedCommand, "Manual"), Shows("Manual"), ["'stRgb.sMode':'Manual'"]);
        // Each channel value is a separate message, so hue and saturation are waited on in turn.
        await PickRed(row, rgb.RGBWidgetOpenColorPickerCommand, ["'stRgb.nHueValue':360", "'stRgb.nSaturation':100"]);
        // A dark red is sent as the full red, not past 100.
        await PickRed(row, rgb.RGBWidgetOpenColorPickerCommand, ["'stRgb.nHueValue':360", "'stRgb.nSaturation':100"], color: Colors.DarkRed);
        // The on-state name differs per widget: bLight here, bOn, bActive or bValue1 elsewhere.
        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(false), ["'stRgb.bLight':false"]);
        // A message with the on state alone: the box shows the colour again.
        await row.Device.Publish($"{row.Topic}/Json/Tx/Data", "{\"Values\":{\"stRgb\":{\"bLight\":true}},\"MetaData\":{\"stRgb\":{\"iot.WidgetType\":\"RGBW\"}}}");
        await Phone.Until(() => Switched(true)(row.View) && Colored("#FFFF0000")(row.View), "the box does not show the colour again");
    }

    [Fact]
    public async Task LedWidget()
    {
        await using var row = await Open("p6_all_other_widgets.json", "stLed", "{'stLed':{'iot.LedModeChangeable':'true'}}");
        var led = row.Item;
        Assert.True(Shows("LED", "32767", "16384", "Auto")(row.View));

        // Each channel pairs a member suffix with its slider's drag-end command.
        var channels = new (string Name, ICommand DragCompleted)[] { ("Red", led.LedWidgetSliderRedDragCompleteCommand), ("Green", led.LedWidgetSliderGreenDragCompleteCommand), ("Blue", led.LedWidgetSliderBlueDragCompleteCommand), ("White", led.LedWidgetSliderWhiteDragCompleteCommand) };
        for (int i = 0; i < channels.Length; i++)
        {
            // After each drag, one more label shows 1000; for example, after Green, two labels do.
            // The loop index is copied because the lambda runs later.
            int shown = i + 1;
            await row.Do(v => Drag(v, channels[shown - 1].DragCompleted, 1000), v => All<Label>(v).Count(l => l.Text == "1000") == shown, [$"'stLed.n{channels[i].Name}':1000"]);
        }
        await row.Do(Mode(led.LedWidgetModeClickedCommand, "Manual"), Shows("Manual"), ["'stLed.sMode':'Manual'"]);
        // A full red gives 32767 on red and 0 on the other channels, sent in that order.
        await PickRed(row, led.LedWidgetOpenColorPickerCommand, ["'stLed.nRed':32767", "'stLed.nGreen':0", "'stLed.nBlue':0", "'stLed.nWhite':0"]);
        // Red, green and blue off, then white on: the box turns black, then white.
        await row.Do(_ => { }, Colored("#FF000000"), [], "'stLed.nRed':0");
        await row.Do(_ => { }, Colored("#FFFFFFFF"), [], "'stLed.nWhite':1000");
        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(false), ["'stLed.bOn':false"]);
    }

    [Fact]
    public async Task BlindsWidget()
    {
        // The limits in the metadata bound the two sliders and give the units the row shows.
        await using var row = await Open("p6_all_other_widgets.json", "stBlinds",
            "{'stBlinds':{'iot.BlindsModeChangeable':'true'},'stBlinds.nPositionValue':{'iot.Unit':'%','iot.MinValue':'0','iot.MaxValue':'100'},'stBlinds.nAngleValue':{'iot.Unit':'°','iot.MinValue':'0','iot.MaxValue':'90'}}");
        var blinds = row.Item;
        Assert.True(Shows("Blinds", "50", "%", "45", "°", "Auto")(row.View));

        await row.Do(v => Drag(v, blinds.BlindsWidgetPositionSliderDragCompleteCommand, 20), Shows("20"), ["'stBlinds.nPositionRequest':20"], "'stBlinds.nPositionValue':20");
        await row.Do(v => Drag(v, blinds.BlindsWidgetAngleSliderDragCompleteCommand, 30), Shows("30"), ["'stBlinds.nAngleRequest':30"], "'stBlinds.nAngleValue':30");
        // Up first clears down; the device's answer moves the blinds.
        await row.Do(v => Tap(v, blinds.BlindsWidgetPositionUpClickedCommand), Shows("10"), ["'stBlinds.bPositionDown':false", "'stBlinds.bPositionUp':true"], "'stBlinds.bPositionUp':true,'stBlinds.nPositionValue':10");
        await row.Do(v => Tap(v, blinds.BlindsWidgetPositionDownClickedCommand), Shows("15"), ["'stBlinds.bPositionUp':false", "'stBlinds.bPositionDown':true"], "'stBlinds.bPositionUp':false,'stBlinds.nPositionValue':15");
        await row.Do(v => Tap(v, blinds.BlindsWidgetAngleUpClickedCommand), Shows("40"), ["'stBlinds.bAngleDown':false", "'stBlinds.bAngleUp':true"], "'stBlinds.bAngleUp':true,'stBlinds.nAngleValue':40");
        await row.Do(v => Tap(v, blinds.BlindsWidgetAngleDownClickedCommand), Shows("35"), ["'stBlinds.bAngleUp':false", "'stBlinds.bAngleDown':true"], "'stBlinds.bAngleUp':false,'stBlinds.nAngleValue':35");
        await row.Do(Mode(blinds.BlindsWidgetModeClickedCommand, "Manual"), Shows("Manual"), ["'stBlinds.sMode':'Manual'"]);
        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(false), ["'stBlinds.bActive':false"]);
        // New position limits: 15 of 0..20 shows the half-closed icon.
        await row.Reopen("{'stBlinds.nPositionValue':{'iot.MaxValue':'20'}}", Icon("Blinds_50"));
    }

    [Fact]
    public async Task AcWidget()
    {
        // All three AC mode lines are made changeable so each Mode step can open its action sheet.
        await using var row = await Open("p6_all_other_widgets.json", "stAc", "{'stAc':{'iot.ACModeChangeable':'true','iot.ACModeStrengthChangeable':'true','iot.ACModeLamellaChangeable':'true'}}");
        var ac = row.Item;
        Assert.True(Shows("AC", "22.4", "°C", "21.5", "Cool", "Low", "Fixed")(row.View));

        // The slider runs in tenths of a degree.
        await row.Do(v => Drag(v, ac.AcWidgetSliderDragCompleteCommand, 230), Shows("23"), ["'stAc.nTemperatureRequest':23.0"]);
        await row.Do(Mode(ac.AcWidgetModeClickedCommand, "Heat"), Shows("Heat"), ["'stAc.sMode':'Heat'"]);
        await row.Do(Mode(ac.AcWidgetModeStrengthClickedCommand, "High"), Shows("High"), ["'stAc.sMode_Strength':'High'"]);
        await row.Do(Mode(ac.AcWidgetModeLamellaClickedCommand, "Swing"), Shows("Swing"), ["'stAc.sMode_Lamella':'Swing'"]);
        // A new precision: 22.4 shows as 22.
        await row.Reopen("{'stAc.nTemperature':{'iot.DecimalPrecision':'0'}}", Shows("22"));
    }

    [Fact]
    public async Task OnlyChangeableModesShowTheirArrow()
    {
        await using var row = await Open("p6_all_other_widgets.json", "stAc", "{'stAc':{'iot.ACModeChangeable':'true'}}");

        // Only the mode line made changeable shows a visible arrow, so exactly one is counted.
        Assert.Equal(1, All<Label>(row.View).Count(l => l.Text == "▾" && l.IsVisible));
    }

    [Fact]
    public async Task TimeSwitchWidget()
    {
        await using var row = await Open("p6_all_other_widgets.json", "stTimer", "{'stTimer':{'iot.TimeSwitchModeChangeable':'true'}}");
        var timer = row.Item;
        Assert.True(Shows("Timer", "Auto")(row.View));
        // TimePicker.Time is nullable, hence the TimeSpan? array.
        Assert.Equal(new TimeSpan?[] { new TimeSpan(7, 30, 0), new TimeSpan(18, 0, 0) }, All<TimePicker>(row.View).Select(p => p.Time));
        // Skip(1) leaves out the first check box, matching Yearly at index 0 of the flag list
        // below; the seven that remain run from Monday to Sunday.
        Assert.Equal(new[] { true, true, true, true, true, false, false }, All<CheckBox>(row.View).Skip(1).Select(c => c.IsChecked));

        // The app sends the time as an ISO instant on 1970-01-01 UTC. The device answers in
        // milliseconds: 8 h × 3600 × 1000 = 28800000, and the picker must still show 8:00.
        await row.Do(v => Pick<TimePicker>(v, timer.TimeSwitchWidgetTimePickerStartUnfocusedCommand, p => p.Time = new TimeSpan(8, 0, 0)),
            v => All<TimePicker>(v).First().Time == new TimeSpan(8, 0, 0), ["'stTimer.tStartTime':'1970-01-01T08:00:00Z'"], "'stTimer.tStartTime':28800000");
        await row.Do(v => Pick<TimePicker>(v, timer.TimeSwitchWidgetTimePickerEndUnfocusedCommand, p => p.Time = new TimeSpan(19, 0, 0)),
            v => All<TimePicker>(v).Last().Time == new TimeSpan(19, 0, 0), ["'stTimer.tEndTime':'1970-01-01T19:00:00Z'"], "'stTimer.tEndTime':68400000");
        // Dates are sent as ISO text without a zone, while the device answers with a number; the
        // picker must show the chosen date again afterwards.
        await row.Do(v => Pick<DatePicker>(v, timer.TimeSwitchWidgetDatePickerStartUnfocusedCommand, p => p.Date = new DateTime(2024, 6, 1)),
            v => All<DatePicker>(v).First().Date == new DateTime(2024, 6, 1), ["'stTimer.dStartDate':'2024-06-01T00:00:00'"], "'stTimer.dStartDate':1717200000");
        await row.Do(v => Pick<DatePicker>(v, timer.TimeSwitchWidgetDatePickerEndUnfocusedCommand, p => p.Date = new DateTime(2024, 12, 1)),
            v => All<DatePicker>(v).Last().Date == new DateTime(2024, 12, 1), ["'stTimer.dEndDate':'2024-12-01T00:00:00'"], "'stTimer.dEndDate':1733011200");

        var flags = new (string Flag, ICommand Command)[] { ("Yearly", timer.TimeSwitchWidgetYearlyCommand), ("Monday", timer.TimeSwitchWidgetMondayCommand), ("Tuesday", timer.TimeSwitchWidgetTuesdayCommand), ("Wednesday", timer.TimeSwitchWidgetWednesdayCommand), ("Thursday", timer.TimeSwitchWidgetThursdayCommand), ("Friday", timer.TimeSwitchWidgetFridayCommand), ("Saturday", timer.TimeSwitchWidgetSaturdayCommand), ("Sunday", timer.TimeSwitchWidgetSundayCommand) };
        for (int i = 0; i < flags.Length; i++)
        {
            // The state is read before the tap, so the expected command is its negation; the index
            // is copied for the lambdas.
            bool was = All<CheckBox>(row.View).ElementAt(i).IsChecked;
            int index = i;
            // bool.ToString gives "True", so it is lowered to match the JSON literal.
            await row.Do(v => Tap(v, flags[index].Command), v => All<CheckBox>(v).ElementAt(index).IsChecked != was, [$"'stTimer.b{flags[i].Flag}':{(!was).ToString().ToLower()}"]);
        }
        await row.Do(Mode(timer.TimeSwitchWidgetModeClickedCommand, "Off"), Shows("Off"), ["'stTimer.sMode':'Off'"]);
        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(false), ["'stTimer.bOn':false"]);
    }

    [Fact]
    public async Task GeneralWidget()
    {
        await using var row = await Open("p6_all_other_widgets.json", "stGeneral",
            "{'stGeneral':{'iot.GeneralMode1Changeable':'true','iot.GeneralMode2Changeable':'true','iot.GeneralMode3Changeable':'true'},'stGeneral.nValue2':{'iot.MinValue':'0','iot.MaxValue':'10'},'stGeneral.nValue3':{'iot.MinValue':'0','iot.MaxValue':'10'}}");
        var general = row.Item;
        Assert.True(Shows("General", "5", "7", "A", "X", "1")(row.View));

        await row.Do(v => Drag(v, general.GeneralWidgetValue2SliderDragCompleteCommand, 8), Shows("8"), ["'stGeneral.nValue2Request':8"], "'stGeneral.nValue2':8");
        await row.Do(v => Drag(v, general.GeneralWidgetValue3SliderDragCompleteCommand, 2), Shows("2"), ["'stGeneral.nValue3Request':2"], "'stGeneral.nValue3':2");
        await row.Do(v => Tap(v, general.GeneralWidgetValue2UpClickedCommand), Shows("9"), ["'stGeneral.bValue2Down':false", "'stGeneral.bValue2Up':true"], "'stGeneral.bValue2Up':true,'stGeneral.nValue2':9");
        await row.Do(v => Tap(v, general.GeneralWidgetValue2DownClickedCommand), Shows("6"), ["'stGeneral.bValue2Up':false", "'stGeneral.bValue2Down':true"], "'stGeneral.bValue2Up':false,'stGeneral.nValue2':6");
        await row.Do(v => Tap(v, general.GeneralWidgetValue3UpClickedCommand), Shows("3"), ["'stGeneral.bValue3Down':false", "'stGeneral.bValue3Up':true"], "'stGeneral.bValue3Up':true,'stGeneral.nValue3':3");
        await row.Do(v => Tap(v, general.GeneralWidgetValue3DownClickedCommand), Shows("4"), ["'stGeneral.bValue3Up':false", "'stGeneral.bValue3Down':true"], "'stGeneral.bValue3Up':false,'stGeneral.nValue3':4");
        await row.Do(Mode(general.GeneralWidgetMode1ClickedCommand, "B"), Shows("B"), ["'stGeneral.sMode1':'B'"]);
        await row.Do(Mode(general.GeneralWidgetMode2ClickedCommand, "Y"), Shows("Y"), ["'stGeneral.sMode2':'Y'"]);
        await row.Do(Mode(general.GeneralWidgetMode3ClickedCommand, "2"), Shows("2"), ["'stGeneral.sMode3':'2'"]);
        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(false), ["'stGeneral.bValue1':false"]);
    }

    [Fact]
    public async Task BarChartShowsTheDeviceSeries()
    {
        await using var row = await Open("p6_all_other_widgets.json", "stChart");
        var chart = await Host.RunOnMain(() => All<CartesianChart>(row.View).Single());
        // Chart values may come as any numeric type, so they are converted to int before
        // comparing.
        Func<View, bool> bars(params int[] values) => _ => chart.Series.First().Values.Cast<object>().Select(Convert.ToInt32).SequenceEqual(values);
        Assert.True(Shows("Consumption")(row.View) && bars(10, 20, 30)(row.View));
        // The chart must use the model's own X axis list instance, not a copy.
        Assert.Same(((ChartWidgetValueModel)row.Item.Value).XAxisList, chart.XAxes);

        await row.Do(_ => { }, bars(5, 25, 35), [], "'stChart.aDataSeries':[5,25,35]");
    }

    /// <summary>The chart shown with the comparison bars alone keeps them when the first series comes.</summary>
    [Fact]
    public async Task BarChartKeepsTheComparisonWhenTheFirstSeriesComes()
    {
        // An empty data series leaves only the comparison bars, 12,18,33, on the chart.
        await using var row = await Open("p6_all_other_widgets.json", "stChart", values: "{'stChart':{'aDataSeries':[]}}");
        var chart = await Host.RunOnMain(() => All<CartesianChart>(row.View).Single());
        Func<View, bool> bars(params string[] series) => _ => chart.Series.Select(s => string.Join(",", s.Values.Cast<object>())).SequenceEqual(series);
        Assert.True(bars("12,18,33")(row.View));

        // Once the first series arrives, it comes first and the comparison stays second.
        await row.Do(_ => { }, bars("5,25,35", "12,18,33"), [], "'stChart.aDataSeries':[5,25,35]");
    }

    /// <summary>
    /// The page compares a widget of new data with the one it shows; a device that sends no mode
    /// and no metadata for the widget's members gives widgets that compare equal.
    /// </summary>
    [Theory]
    [InlineData("p5_more_widgets.json", "stVent")]
    [InlineData("p5_more_widgets.json", "stShade")]
    [InlineData("p6_all_other_widgets.json", "stTimer")]
    public void WidgetsWithoutModeOrMemberMetadataCompareEqual(string payload, string name)
    {
        // This test builds no device or page, but it still needs the app to have been started
        // once.
        if (Host.Window == null)
            Phone.Start();
        var json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Payloads", payload))).AsObject();
        // Removing the mode and every member metadata key leaves only what the widget is built
        // from without them.
        json["Values"][name].AsObject().Remove("sMode");
        foreach (string key in json["MetaData"].AsObject().Select(m => m.Key).Where(k => k.StartsWith(name + ".")).ToList())
            json["MetaData"].AsObject().Remove(key);
        // Each call serializes independently, so the Assert.Equal below compares two distinct
        // objects through their equality.
        object widget() => DataModelSerializer.Serialize(json.ToJsonString(), out _, out _, out _, out _).Single(d => d.Name == name).Value;

        Assert.Equal(widget(), widget());
    }

    [Fact]
    public async Task AnUnknownWidgetTypeIsNamedSo()
    {
        // An unknown widget type still shows the value's name, next to the localized unknown-type
        // text.
        await using var row = await Open("p6_all_other_widgets.json", "stChart", "{'stChart':{'iot.WidgetType':'Gauge'}}");

        Assert.True(Shows("Consumption", LocalizationV2.LOCDataListWidgetTypeUnknown)(row.View));
    }

    [Fact]
    public async Task ABoolIsASwitchThatTheTapTurns()
    {
        // A plain value that is not a widget, from a payload with no widgets.
        await using var row = await Open("p1_plain.json", "bPumpOn");
        Assert.True(Shows("Pump")(row.View) && Switched(true)(row.View));

        await row.Do(v => Tap(v, row.Page.DataModelTappedCommand), Switched(false), ["'bPumpOn':false"]);
    }

    /// <summary>Models and notice pages listen to the theme; one nothing else holds is freed.</summary>
    [Fact]
    public async Task ThemeListenersDoNotKeepModelsAlive()
    {
        Phone.Start(broker.Port);
        // The objects are created in a separate method on the main thread, so the test keeps them
        // only through weak references.
        var created = await Host.RunOnMain(() => ThemeListeners());
        // Collecting, running finalizers and collecting again also frees objects that are
        // reachable only from finalizers.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        // Survivors are reported by type name, so a failure names each model or page still held.
        Assert.Empty(created.Where(w => w.IsAlive).Select(w => w.Target.GetType().Name));
    }

    /// <summary>
    /// NoInlining keeps the array and its objects out of this test's frame, where a local could
    /// keep them reachable during collection.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static WeakReference[] ThemeListeners() => new object[]
    {
        new DataModel("n", 1, "n", "n"), new ACWidgetValueModel(), new BlindsWidgetValueModel(), new ChargingStationWidgetValueModel(),
        new ChartWidgetValueModel(), new EnergyMonitoringWidgetValueModel(), new GeneralWidgetValueModel(), new LightingWidgetValueModel(),
        new PlugWidgetValueModel(), new RGBWidgetValueModel(), new SimpleBlindsWidgetValueModel(), new TimeSwitchWidgetValueModel(),
        new VentilationWidgetValueModel(), new LegalNoticeView(), new PrivacyNoticeView(),
    }.Select(o => new WeakReference(o)).ToArray();
}
