/*
 * Tests the device-data parser on its own. Each test reads an example payload from the Payloads
 * folder beside the test assembly, passes it to DataModelSerializer.Serialize and checks the rows
 * that come back. Passing a nested name returns that struct's members instead of the top-level
 * rows. The out parameters report the force-update flag, the names to remove and the struct's
 * display name. The constructor starts the phone host first because the parser reads its settings
 * from the phone's preferences.
 */
namespace TcIoTCommunicator.Tests;

/// <summary>
/// The device data parser on the example payloads a device sends.
/// </summary>
[Collection("broker")]
public class DataModelSerializerTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this runs before every test. The Window check
    /// means only the first one starts the phone and later ones reuse the running host.
    /// </summary>
    public DataModelSerializerTests()
    {
        // Settings read by the parser come from the phone's preferences.
        if (PhoneHost.Host.Window == null)
            Phone.Start();
    }

    /// <summary>
    /// Reads the payload file by name from the Payloads folder next to the test assembly. An empty
    /// nested name asks for the top-level rows, and a struct name asks for that struct's members.
    /// </summary>
    private static List<DataModel> Parse(string payload, out bool forceUpdate, out string[] removable, out string nestedDisplayName, string nested = "")
    {
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Payloads", payload));
        // Discards the first out value of Serialize and passes the other three straight back to
        // the caller.
        return DataModelSerializer.Serialize(json, out _, out forceUpdate, out removable, out nestedDisplayName, nested);
    }

    /// <summary>
    /// Shorthand for tests that only need the rows; all three reported outputs are discarded.
    /// </summary>
    private static List<DataModel> Parse(string payload, string nested = "") => Parse(payload, out _, out _, out _, nested);

    [Fact]
    public void PlainValuesGetTheirTypesNamesUnitsRangesAndReadOnlyFlags()
    {
        // Keyed by Name so each assertion looks a value up directly; ToDictionary throws if the
        // payload repeats a name.
        var values = Parse("p1_plain.json").ToDictionary(v => v.Name);

        // Goes through Convert.ToInt64 so the check holds whichever integer type the parser boxes
        // the number as.
        Assert.Equal(42L, Convert.ToInt64(values["nCounter"].Value));
        Assert.Equal(("Counter", true), (values["nCounter"].DisplayName, values["nCounter"].ReadOnly));

        var temperature = values["fTemperature"];
        // The raw value keeps all its decimals. DecimalPrecision 1 only shapes display: the data
        // tab shows this value as 21.5.
        Assert.Equal(21.537, temperature.Value);
        Assert.Equal(("Temperature", "°C", 1, false), (temperature.DisplayName, temperature.Unit, temperature.DecimalPrecision, temperature.ReadOnly));
        Assert.Equal((0d, 50d), (temperature.DataMinimum, temperature.DataMaximum));

        Assert.Equal(true, values["bPumpOn"].Value);
        Assert.Equal("Running", values["sStatus"].Value);
        Assert.Equal(DataModelValueType.Value, values["sStatus"].ValueType);
    }

    [Fact]
    public void NestedStructIsOneRowAndItsMembersHaveFullPaths()
    {
        var top = Parse("p3_nested.json").ToDictionary(v => v.Name);
        // At the top level a struct is a single row of type NestedStruct rather than being
        // flattened into its members.
        Assert.Equal(DataModelValueType.NestedStruct, top["stMotor"].ValueType);
        Assert.Equal("Main motor", top["stMotor"].DisplayName);

        // Asking for stMotor returns its members. The struct's display name comes back in title,
        // and each member's FullyQualifiedName is prefixed with the struct path.
        var members = Parse("p3_nested.json", out _, out _, out string title, "stMotor").ToDictionary(v => v.Name);
        Assert.Equal("Main motor", title);
        Assert.Equal(("stMotor.nSpeed", "rpm", false), (members["nSpeed"].FullyQualifiedName, members["nSpeed"].Unit, members["nSpeed"].ReadOnly));
        Assert.True(members["fCurrent"].ReadOnly);
        // A struct inside the struct is again a single row, opened by a further nested call.
        Assert.Equal(DataModelValueType.NestedStruct, members["stAxis"].ValueType);

        // A struct whose metadata has no display name, only an icon, still opens.
        string iconOnly = "{\"Values\":{\"stAxis\":{\"fPosition\":1.5}},\"MetaData\":{\"stAxis\":{\"iot.NestedStructIcon\":\"Gear\"}}}";
        // Assert.Single fails on zero or several rows, so this checks that exactly the one member
        // of stAxis comes back even though there is no display name.
        Assert.Equal("fPosition", Assert.Single(DataModelSerializer.Serialize(iconOnly, out _, out _, out _, out title, "stAxis")).Name);
    }

    [Fact]
    public void ForceUpdateAndDeletedValuesAreReported()
    {
        // Only the reported outputs matter here; the returned rows are not used.
        Parse("p4_delete_force.json", out bool forceUpdate, out string[] removable, out _);

        Assert.True(forceUpdate);
        // removable lists the value names the payload marks as deleted; the data tab drops sStatus
        // from its list for this payload.
        Assert.Contains("sStatus", removable);
    }

    [Fact]
    public void WidgetsGetTheirTypeAndValueModel()
    {
        // Merges three payloads so every widget kind is checked in one loop; ToDictionary requires
        // the widget names to be distinct across the files.
        var widgets = Parse("p2_widgets.json").Concat(Parse("p5_more_widgets.json")).Concat(Parse("p6_all_other_widgets.json")).ToDictionary(v => v.Name);

        var expected = new Dictionary<string, (DataModelWidgetType, Type)>
        {
            ["stLight"] = (DataModelWidgetType.Lighting, typeof(LightingWidgetValueModel)),
            ["stPlug"] = (DataModelWidgetType.Plug, typeof(PlugWidgetValueModel)),
            ["stVent"] = (DataModelWidgetType.Ventilation, typeof(VentilationWidgetValueModel)),
            ["stShade"] = (DataModelWidgetType.SimpleBlinds, typeof(SimpleBlindsWidgetValueModel)),
            ["stCharger"] = (DataModelWidgetType.ChargingStation, typeof(ChargingStationWidgetValueModel)),
            ["stEnergy"] = (DataModelWidgetType.EnergyMonitoring, typeof(EnergyMonitoringWidgetValueModel)),
            ["stRgb"] = (DataModelWidgetType.RGBW, typeof(RGBWidgetValueModel)),
            ["stLed"] = (DataModelWidgetType.LED, typeof(Models.WidgetModels.LEDWidgetValueModel)),
            ["stBlinds"] = (DataModelWidgetType.Blinds, typeof(BlindsWidgetValueModel)),
            ["stAc"] = (DataModelWidgetType.AC, typeof(ACWidgetValueModel)),
            ["stTimer"] = (DataModelWidgetType.TimeSwitch, typeof(TimeSwitchWidgetValueModel)),
            ["stChart"] = (DataModelWidgetType.Chart, typeof(ChartWidgetValueModel)),
            ["stGeneral"] = (DataModelWidgetType.General, typeof(GeneralWidgetValueModel)),
        };
        // Each widget must be a Widget row with the expected WidgetType, and its Value must be
        // exactly that model class, since Assert.IsType rejects subclasses.
        foreach (var (name, (type, model)) in expected)
        {
            Assert.Equal((DataModelValueType.Widget, type), (widgets[name].ValueType, widgets[name].WidgetType));
            Assert.IsType(model, widgets[name].Value);
        }

        Assert.Equal("Living room light", widgets["stLight"].DisplayName);
        // Spot-checks that the models are filled from the payload and not just created empty.
        Assert.Equal(75, ((LightingWidgetValueModel)widgets["stLight"].Value).DimmedPercent);
        Assert.Equal(new[] { 10, 20, 30 }, ((ChartWidgetValueModel)widgets["stChart"].Value).FirstDataSeries);
    }

    [Fact]
    public void EnergyValuesAreRescaledToAtMostThreeDigits()
    {
        // Single throws if the payload holds no stEnergy row or more than one.
        var energy = (EnergyMonitoringWidgetValueModel)Parse("p5_more_widgets.json").Single(v => v.Name == "stEnergy").Value;

        // 1200 W of 5000 W maximum: both shown in kW.
        Assert.Equal(("kW", 1.2, 5d), (energy.ThreePhasePowerUnits[0], energy.ThreePhaseCurrentPower[0], energy.ThreePhaseMaxPower[0]));
        // The amperage comes through with unit A and value 5.2.
        Assert.Equal(("A", 5.2), (energy.ThreePhaseAmperageUnits[0], energy.ThreePhaseAmperage[0]));

        // A max-power array shorter than the phases: the other phases are still converted.
        string shortMax = "{\"Values\":{\"stEnergy\":{\"aThreePhaseMaxPower\":[5000.0],\"aThreePhaseCurrentPower\":[1200.0,1100.0],\"aThreePhasePowerUnits\":[\"W\",\"W\"]}},\"MetaData\":{\"stEnergy\":{\"iot.WidgetType\":\"EnergyMonitoring\"}}}";
        // Phase 1 has no maximum entry, yet its 1100 W still becomes 1.1 kW. The conversion of a
        // phase therefore does not depend on the length of the max-power array.
        energy = (EnergyMonitoringWidgetValueModel)Assert.Single(DataModelSerializer.Serialize(shortMax, out _, out _, out _, out _)).Value;
        Assert.Equal(("kW", 1.1), (energy.ThreePhasePowerUnits[1], energy.ThreePhaseCurrentPower[1]));
    }
}
