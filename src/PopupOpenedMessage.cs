using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when a popup is opened.
/// </summary>
public class PopupOpenedMessage : ValueChangedMessage<bool>
{
    /// <summary>
    /// Only the bool payload travels with this message.
    /// </summary>
    public PopupOpenedMessage(bool value) : base(value) {}
}
