/*
 * Lists the kinds a data model value can take, including widgets.
 */
namespace TcIoTCommunicator;

public enum DataModelValueType
{
    Value,
    Value_BoolSwitch,
    NestedStruct,
    Widget
}
