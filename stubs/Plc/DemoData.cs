// Stand-in for a PLC device on the MQTT broker: the demo data the device holds. Values and MetaData
// have the shape of the app's DataModelJson (MetaData keyed by the full dotted path, iot.* keys);
// the widget structs follow the example payloads (shared/payloads p1..p6).

namespace Plc;

static class DemoData
{
    public const string GroupName = "Demo";

    public const string Icon = "Gear";

    public const string Json = """
    {
      "Values": {
        "bPumpOn": true,
        "nCounter": 42,
        "nSetpoint": 60,
        "fTemperature": 21.5,
        "sStatus": "Running",
        "aRecipes": ["Recipe A", "Recipe B", "Recipe C"],
        "stMotor": {
          "nSpeed": 1500,
          "bEnabled": true,
          "fCurrent": 3.25,
          "stAxis": { "fPosition": 12.5 }
        },
        "stLight": { "sDisplayName": "", "bLight": true, "nLight": 75, "sMode": "Automatic", "aModes": ["Manual", "Automatic"] },
        "stPlug": { "sDisplayName": "Coffee machine", "bOn": false, "sMode": "Manual", "aModes": ["Manual", "Automatic"] },
        "stShade": { "sDisplayName": "", "bPositionUp": false, "bPositionDown": false, "nPositionValue": 30 },
        "stBlinds": { "sDisplayName": "", "bActive": true, "bPositionUp": false, "bPositionDown": false, "bAngleUp": false, "bAngleDown": false, "nPositionValue": 50, "nAngleValue": 45, "sMode": "Auto", "aModes": ["Auto", "Manual"] },
        "stRgb": { "sDisplayName": "", "bLight": true, "nLight": 80, "nHueValue": 120, "nSaturation": 100, "nColorTemperature": 4000, "nWhite": 10, "sMode": "Auto", "aModes": ["Auto", "Manual"] },
        "stLed": { "sDisplayName": "", "bOn": true, "nRed": 32767, "nGreen": 16384, "nBlue": 0, "nWhite": 0, "sMode": "Auto", "aModes": ["Auto", "Manual"] },
        "stAc": { "sDisplayName": "", "nAcMode": 1, "nTemperature": 22.4, "nTemperatureRequest": 21.5, "sMode": "Cool", "aModes": ["Cool", "Heat"], "sMode_Strength": "Low", "aModes_Strength": ["Low", "High"], "sMode_Lamella": "Fixed", "aModes_Lamella": ["Fixed", "Swing"] },
        "stVent": { "sDisplayName": "", "bOn": true, "nValue": 40, "nValueRequest": 60, "sMode": "Auto", "aModes": ["Auto", "Manual"] },
        "stTimer": { "sDisplayName": "", "bOn": true, "tStartTime": 27000000, "tEndTime": 64800000, "dStartDate": 1715558400, "dEndDate": 1735603200, "bYearly": false, "bMonday": true, "bTuesday": true, "bWednesday": true, "bThursday": true, "bFriday": true, "bSaturday": false, "bSunday": false, "sMode": "Auto", "aModes": ["Auto", "Off"] },
        "stChart": { "aDataSeries": [10, 20, 30, 25, 15], "aComparismDataSeries": [12, 18, 33, 20, 17], "aDataSeriesIdentifier": ["Mon", "Tue", "Wed", "Thu", "Fri"], "aLegendLabels": ["This week", "Last week"] },
        "stCharger": { "sDisplayName": "", "sStatus": "Charging", "nBatteryLevel": 80, "nCurrentPower": 11000.0, "aThreePhaseMaxPower": [3700.0, 3700.0, 3700.0], "aThreePhaseCurrentPower": [3650.5, 3600.0, 3700.0], "aThreePhaseAmperage": [15.9, 15.7, 16.0], "aThreePhaseVoltage": [230.1, 229.8, 231.0], "nChargingTime": 3600, "nChargingEnergy": 12.5 },
        "stEnergy": { "sDisplayName": "", "sStatus": "OK", "aThreePhaseMaxPower": [5000.0, 5000.0, 5000.0], "aThreePhaseCurrentPower": [1200.0, 1100.0, 900.0], "aThreePhasePowerUnits": ["W", "W", "W"], "aThreePhaseAmperage": [5.2, 4.8, 3.9], "aThreePhaseAmperageUnits": ["A", "A", "A"], "aThreePhaseVoltage": [230.0, 231.0, 229.0], "aThreePhaseVoltageUnits": ["V", "V", "V"], "nPowerQualityFactor": 0.95, "nCurrentPower": 3200.0, "sPowerUnit": "W", "nEnergy": 1234.5, "sEnergyUnit": "kWh" },
        "stGeneral": { "sDisplayName": "", "bValue1": true, "nValue2": 5, "bValue2Up": false, "bValue2Down": false, "nValue3": 7, "bValue3Up": false, "bValue3Down": false, "sMode1": "A", "aModes1": ["A", "B"], "sMode2": "X", "aModes2": ["X", "Y"], "sMode3": "1", "aModes3": ["1", "2"] }
      },
      "MetaData": {
        "bPumpOn": { "iot.DisplayName": "Pump", "iot.ReadOnly": "false" },
        "nCounter": { "iot.DisplayName": "Counter", "iot.ReadOnly": "true" },
        "nSetpoint": { "iot.DisplayName": "Setpoint", "iot.Unit": "%", "iot.MinValue": "0", "iot.MaxValue": "100", "iot.ReadOnly": "false" },
        "fTemperature": { "iot.DisplayName": "Temperature", "iot.Unit": "°C", "iot.DecimalPrecision": "1", "iot.MinValue": "0", "iot.MaxValue": "50", "iot.ReadOnly": "false" },
        "sStatus": { "iot.DisplayName": "Status", "iot.ReadOnly": "false" },
        "aRecipes": { "iot.DisplayName": "Recipes", "iot.ReadOnly": "true" },
        "stMotor": { "iot.DisplayName": "Main motor", "iot.NestedStructIcon": "Gear" },
        "stMotor.nSpeed": { "iot.DisplayName": "Speed", "iot.Unit": "rpm", "iot.MinValue": "0", "iot.MaxValue": "3000", "iot.ReadOnly": "false" },
        "stMotor.bEnabled": { "iot.DisplayName": "Enabled", "iot.ReadOnly": "false" },
        "stMotor.fCurrent": { "iot.DisplayName": "Current", "iot.Unit": "A", "iot.DecimalPrecision": "2", "iot.ReadOnly": "true" },
        "stMotor.stAxis": { "iot.DisplayName": "Axis" },
        "stMotor.stAxis.fPosition": { "iot.DisplayName": "Position", "iot.Unit": "mm", "iot.ReadOnly": "false" },
        "stLight": { "iot.DisplayName": "Living room light", "iot.ReadOnly": "false", "iot.WidgetType": "Lighting", "iot.LightValueVisible": "true", "iot.LightSliderVisible": "true", "iot.LightModeVisible": "true", "iot.LightModeChangeable": "true" },
        "stLight.nLight": { "iot.Unit": "%", "iot.MinValue": "0", "iot.MaxValue": "100" },
        "stPlug": { "iot.DisplayName": "Plug", "iot.ReadOnly": "false", "iot.WidgetType": "Plug", "iot.PlugModeVisible": "true", "iot.PlugModeChangeable": "true" },
        "stShade": { "iot.DisplayName": "Shade", "iot.ReadOnly": "false", "iot.WidgetType": "SimpleBlinds", "iot.BlindsPositionSliderVisible": "true" },
        "stShade.nPositionValue": { "iot.MinValue": "0", "iot.MaxValue": "100" },
        "stBlinds": { "iot.DisplayName": "Blinds", "iot.ReadOnly": "false", "iot.WidgetType": "Blinds", "iot.BlindsPositionValueVisible": "true", "iot.BlindsPositionSliderVisible": "true", "iot.BlindsAngleValueVisible": "true", "iot.BlindsAngleSliderVisible": "true", "iot.BlindsModeVisible": "true", "iot.BlindsModeChangeable": "true" },
        "stBlinds.nPositionValue": { "iot.Unit": "%", "iot.MinValue": "0", "iot.MaxValue": "100" },
        "stBlinds.nAngleValue": { "iot.Unit": "°", "iot.MinValue": "0", "iot.MaxValue": "90" },
        "stRgb": { "iot.DisplayName": "RGB light", "iot.ReadOnly": "false", "iot.WidgetType": "RGBW", "iot.LightValueVisible": "true", "iot.LightSliderVisible": "true", "iot.LightColorPaletteVisible": "true", "iot.LightColorTemperatureSliderVisible": "true", "iot.LightWhiteSliderVisible": "true", "iot.LightModeVisible": "true", "iot.LightModeChangeable": "true" },
        "stRgb.nLight": { "iot.Unit": "%", "iot.MinValue": "0", "iot.MaxValue": "100" },
        "stRgb.nColorTemperature": { "iot.MinValue": "2700", "iot.MaxValue": "6500" },
        "stLed": { "iot.DisplayName": "LED strip", "iot.ReadOnly": "false", "iot.WidgetType": "RGBWEL2564", "iot.LedRedSliderVisible": "true", "iot.LedGreenSliderVisible": "true", "iot.LedBlueSliderVisible": "true", "iot.LedWhiteSliderVisible": "true", "iot.LedModeVisible": "true", "iot.LedModeChangeable": "true" },
        "stAc": { "iot.DisplayName": "Air conditioning", "iot.ReadOnly": "false", "iot.WidgetType": "AC", "iot.ACValueRequestVisible": "true", "iot.ACSliderVisible": "true", "iot.ACModeVisible": "true", "iot.ACModeChangeable": "true", "iot.ACModeStrengthVisible": "true", "iot.ACModeStrengthChangeable": "true", "iot.ACModeLamellaVisible": "true", "iot.ACModeLamellaChangeable": "true" },
        "stAc.nTemperature": { "iot.Unit": "°C", "iot.MinValue": "16", "iot.MaxValue": "30", "iot.DecimalPrecision": "1" },
        "stVent": { "iot.DisplayName": "Ventilation", "iot.ReadOnly": "false", "iot.WidgetType": "Ventilation", "iot.VentilationOnSwitchVisible": "true", "iot.VentilationValueRequestVisible": "true", "iot.VentilationSliderVisible": "true", "iot.VentilationModeVisible": "true", "iot.VentilationModeChangeable": "true" },
        "stVent.nValue": { "iot.Unit": "%", "iot.MinValue": "0", "iot.MaxValue": "100" },
        "stTimer": { "iot.DisplayName": "Timer", "iot.ReadOnly": "false", "iot.WidgetType": "TimeSwitch", "iot.TimeSwitchStartTimeVisible": "true", "iot.TimeSwitchEndTimeVisible": "true", "iot.TimeSwitchStartDateVisible": "true", "iot.TimeSwitchEndDateVisible": "true", "iot.TimeSwitchDateYearlyVisible": "true", "iot.TimeSwitchDaysVisible": "true", "iot.TimeSwitchModeVisible": "true", "iot.TimeSwitchModeChangeable": "true" },
        "stChart": { "iot.DisplayName": "Consumption", "iot.WidgetType": "BarChart", "iot.Unit": "kWh", "iot.MinValue": "0", "iot.MaxValue": "40", "iot.ChartLegendVisible": "true", "iot.ChartValuesVisible": "true", "iot.ChartXAxisLabel": "Energy", "iot.ChartYAxisLabel": "Day", "iot.ChartBarColor1": "#FF007FFF", "iot.ChartBarColor2": "#FFAEB3B8" },
        "stCharger": { "iot.DisplayName": "Wallbox", "iot.ReadOnly": "false", "iot.WidgetType": "ChargingStation", "iot.ChargingStationReserveVisible": "true", "iot.ChargingStationPhase2Visible": "true", "iot.ChargingStationPhase3Visible": "true" },
        "stEnergy": { "iot.DisplayName": "Energy meter", "iot.ReadOnly": "true", "iot.WidgetType": "EnergyMonitoring", "iot.EnergyMonitoringPhase2Visible": "true", "iot.EnergyMonitoringPhase3Visible": "true" },
        "stGeneral": { "iot.DisplayName": "General", "iot.ReadOnly": "false", "iot.WidgetType": "General", "iot.GeneralWidgetIcon": "Lightbulb", "iot.GeneralWidgetColor": "#FFE5E9EC", "iot.GeneralValue1SwitchVisible": "true", "iot.GeneralValue2Visible": "true", "iot.GeneralValue2SliderVisible": "true", "iot.GeneralValue2SliderValuesVisible": "true", "iot.GeneralValue2SliderButtonsVisible": "true", "iot.GeneralValue3Visible": "true", "iot.GeneralValue3SliderVisible": "true", "iot.GeneralValue3SliderValuesVisible": "true", "iot.GeneralValue3SliderButtonsVisible": "true", "iot.GeneralMode1Visible": "true", "iot.GeneralMode1Changeable": "true", "iot.GeneralMode2Visible": "true", "iot.GeneralMode2Changeable": "true", "iot.GeneralMode3Visible": "true", "iot.GeneralMode3Changeable": "true" },
        "stGeneral.nValue2": { "iot.Unit": "°C", "iot.MinValue": "0", "iot.MaxValue": "10" },
        "stGeneral.nValue3": { "iot.Unit": "%", "iot.MinValue": "0", "iot.MaxValue": "10" }
      }
    }
    """;

    // The app writes some widget settings to a request member; the device takes the request over
    // into the member the widget shows (what the PLC program would do).
    public static readonly Dictionary<string, string> RequestTargets = new()
    {
        { "nPositionRequest", "nPositionValue" },
        { "nAngleRequest", "nAngleValue" },
        { "nValue2Request", "nValue2" },
        { "nValue3Request", "nValue3" },
    };

    public const string MessageText = "Demo device started. This message was published by the device stand-in.";

    public const string MessageType = "Info";
}
