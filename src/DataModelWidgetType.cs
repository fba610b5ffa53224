/*
 * Enumerates widget kinds for a data model entry; None means no widget.
 */
namespace TcIoTCommunicator;

public enum DataModelWidgetType
{
    None,
    Lighting,
    RGBW,
    LED,
    Blinds,
    SimpleBlinds,
    Plug,
    AC,
    Ventilation,
    TimeSwitch,
    Chart,
    ChargingStation,
    EnergyMonitoring,
    General
}
