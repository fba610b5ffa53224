using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when the app should trigger a reconnection.
/// </summary>
public class ReconnectMessage : ValueChangedMessage<string>
{
    /// <summary>
    /// The string payload carries no meaning inside this class itself.
    /// </summary>
    public ReconnectMessage(string value) : base(value) {}
}
