namespace TcIoTCommunicator;

/// <summary>
/// The page of one device: its messages in the first tab and its data in the second.
/// </summary>
public class TwincatView : TabbedPage
{
    public TwincatView(MqttService mqttService, DeviceModel device)
    {
        Title = device.Name;

        Children.Add(new MessagesView { BindingContext = new MessagesViewModel(mqttService, device, device.UnreadAlarms.ToString()) });
        Children.Add(new DataView { BindingContext = new DataViewModel(mqttService, device.Name, device.StreamName) });
    }
}
