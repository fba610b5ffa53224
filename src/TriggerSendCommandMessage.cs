using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when a SendCommand should be triggered.
/// </summary>
public class TriggerSendCommandMessage : ValueChangedMessage<KeyValuePair<string, object>>
{
    /// <summary>
    /// The pair holds a value name as key and the value to send with it.
    /// </summary>
    public TriggerSendCommandMessage(KeyValuePair<string, object> value) : base(value) {}
}
