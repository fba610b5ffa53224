using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when a notification has been received.
/// </summary>
public class NotificationReceivedMessage : ValueChangedMessage<string[]>
{
    /// <summary>
    /// The string array payload is handed on as is to every recipient.
    /// </summary>
    public NotificationReceivedMessage(string[] value) : base(value) { }
}
