using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when the app enters the background.
/// </summary>
public class EnterBackgroundMessage : ValueChangedMessage<string>
{
    /// <summary>
    /// The string payload is passed on to recipients without any checks.
    /// </summary>
    public EnterBackgroundMessage(string value) : base(value) {}
}
