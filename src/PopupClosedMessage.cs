using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when a popup is closed.
/// </summary>
public class PopupClosedMessage : ValueChangedMessage<bool>
{
    /// <summary>
    /// The bool payload reaches recipients exactly as it was sent.
    /// </summary>
    public PopupClosedMessage(bool value) : base(value) {}
}
