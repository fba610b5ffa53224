using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when a notification has been clicked.
/// </summary>
public class NotificationClickedMessage : ValueChangedMessage<string[]>
{
    /// <summary>
    /// The array is passed through unchanged to whoever is registered for this message.
    /// </summary>
    public NotificationClickedMessage(string[] value) : base(value) { }
}
