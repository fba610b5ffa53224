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

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is not DataModel dataModel)
            return GeneralTwinCatDeviceTemplate;

        // Value_BoolSwitch and NestedStruct have no template of their own yet.
        if (dataModel.ValueType != DataModelValueType.Widget)
            return ValueTemplate;

        // RGBW, LED, Blinds, AC, TimeSwitch, Chart, General and None (unknown widget) have no
        // template of their own yet.
        DataTemplate widgetTemplate = dataModel.WidgetType switch
        {
            DataModelWidgetType.Lighting => LightingWidgetTemplate,
            DataModelWidgetType.SimpleBlinds => SimpleBlindsWidgetTemplate,
            DataModelWidgetType.Plug => PlugWidgetTemplate,
            DataModelWidgetType.Ventilation => VentilationWidgetTemplate,
            DataModelWidgetType.ChargingStation => ChargingStationWidgetTemplate,
            DataModelWidgetType.EnergyMonitoring => EnergyMonitoringWidgetTemplate,
            _ => null
        };

        return widgetTemplate ?? ValueTemplate;
    }
}
