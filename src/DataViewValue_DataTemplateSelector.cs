namespace TcIoTCommunicator;

/// <summary>
/// Chooses the row template of a list item: a device of the device list gets
/// GeneralTwinCatDeviceTemplate; a value of the data page (DataModel) gets the template of its
/// ValueType and, for widgets, of its WidgetType. A kind with no template yet gets ValueTemplate.
/// </summary>
public class DataViewValue_DataTemplateSelector : DataTemplateSelector
{
    public DataTemplate GeneralTwinCatDeviceTemplate { get; set; }

    /// <summary>
    /// Plain values; also the fallback of every kind below that is not set.
    /// </summary>
    public DataTemplate ValueTemplate { get; set; }

    public DataTemplate LightingWidgetTemplate { get; set; }

    public DataTemplate SimpleBlindsWidgetTemplate { get; set; }

    public DataTemplate PlugWidgetTemplate { get; set; }

    public DataTemplate VentilationWidgetTemplate { get; set; }

    public DataTemplate ChargingStationWidgetTemplate { get; set; }

    public DataTemplate EnergyMonitoringWidgetTemplate { get; set; }

    public DataTemplate BoolSwitchTemplate { get; set; }

    public DataTemplate NestedStructTemplate { get; set; }

    public DataTemplate RgbwWidgetTemplate { get; set; }

    public DataTemplate LedWidgetTemplate { get; set; }

    public DataTemplate BlindsWidgetTemplate { get; set; }

    public DataTemplate AcWidgetTemplate { get; set; }

    public DataTemplate TimeSwitchWidgetTemplate { get; set; }

    public DataTemplate ChartWidgetTemplate { get; set; }

    public DataTemplate GeneralWidgetTemplate { get; set; }

    /// <summary>
    /// A widget whose type the app does not know (WidgetType.None).
    /// </summary>
    public DataTemplate UnknownWidgetTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is not DataModel dataModel)
            return GeneralTwinCatDeviceTemplate;

        if (dataModel.ValueType != DataModelValueType.Widget)
        {
            DataTemplate valueTemplate = dataModel.ValueType switch
            {
                DataModelValueType.Value_BoolSwitch => BoolSwitchTemplate,
                DataModelValueType.NestedStruct => NestedStructTemplate,
                _ => null
            };
            return valueTemplate ?? ValueTemplate;
        }

        DataTemplate widgetTemplate = dataModel.WidgetType switch
        {
            DataModelWidgetType.Lighting => LightingWidgetTemplate,
            DataModelWidgetType.SimpleBlinds => SimpleBlindsWidgetTemplate,
            DataModelWidgetType.Plug => PlugWidgetTemplate,
            DataModelWidgetType.Ventilation => VentilationWidgetTemplate,
            DataModelWidgetType.ChargingStation => ChargingStationWidgetTemplate,
            DataModelWidgetType.EnergyMonitoring => EnergyMonitoringWidgetTemplate,
            DataModelWidgetType.RGBW => RgbwWidgetTemplate,
            DataModelWidgetType.LED => LedWidgetTemplate,
            DataModelWidgetType.Blinds => BlindsWidgetTemplate,
            DataModelWidgetType.AC => AcWidgetTemplate,
            DataModelWidgetType.TimeSwitch => TimeSwitchWidgetTemplate,
            DataModelWidgetType.Chart => ChartWidgetTemplate,
            DataModelWidgetType.General => GeneralWidgetTemplate,
            DataModelWidgetType.None => UnknownWidgetTemplate,
            _ => null
        };

        return widgetTemplate ?? ValueTemplate;
    }
}
